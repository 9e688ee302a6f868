using System;
using System.Management; // NOTE: reference needed to System.Management.dll
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;

namespace Peldelia
{
    public class Helpers
    {
        public static string GetHash(string value)
        {
            SHA256Managed crypt = new SHA256Managed();
            StringBuilder hash = new StringBuilder();
            foreach (byte theByte in crypt.ComputeHash(Encoding.UTF8.GetBytes(value), 0,
                Encoding.UTF8.GetByteCount(value)))
            {
                // "x2" gives two lowercase hex digits per byte, so the 32-byte digest becomes a
                // 64-character string.
                hash.Append(theByte.ToString("x2"));
            }
            
            return hash.ToString();
        }

        public static string EscapeNonAscii(string input)
        {
            string retVal = "";
            try
            {
                retVal = Regex.Replace(
                input, "[^0-9A-Za-z\\s_.-]",
                m => string.Format("\\u{0:x4}", (int)m.Value[0]));
            }
            catch (Exception ex)
            {
                Logger.Instance.ErrorMessage(String.Format("EscapeNonAscii error, {0}", ex.Message));
            }
            
            return retVal;
        }

    } // Helpers
} // namespace
