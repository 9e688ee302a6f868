// Stand-in for Windows DPAPI (System.Security.Cryptography.ProtectedData), which only throws on Linux.
// It hands the work on to ASP.NET Core Data Protection, with its default per-user key store.
using Microsoft.AspNetCore.DataProtection;

namespace System.Security.Cryptography
{
    public enum DataProtectionScope
    {
        CurrentUser,
        LocalMachine
    }

    public static class ProtectedData
    {
        private static readonly IDataProtectionProvider Provider = DataProtectionProvider.Create("ProtectedData");

        private static IDataProtector GetProtector(byte[] optionalEntropy, DataProtectionScope scope)
        {
            string entropy = (optionalEntropy == null) ? "" : Convert.ToBase64String(optionalEntropy);
            return Provider.CreateProtector(scope.ToString(), entropy);
        }

        public static byte[] Protect(byte[] userData, byte[] optionalEntropy, DataProtectionScope scope)
        {
            return GetProtector(optionalEntropy, scope).Protect(userData);
        }

        public static byte[] Unprotect(byte[] encryptedData, byte[] optionalEntropy, DataProtectionScope scope)
        {
            return GetProtector(optionalEntropy, scope).Unprotect(encryptedData);
        }
    }
}
