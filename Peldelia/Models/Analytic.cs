/*
 * Represents one stored analytics record whose event JSON is kept only in encrypted form. The
 * EventJson property encrypts on set and decrypts on get through Windows DPAPI with current-user
 * scope. It is excluded from mapping, so the database holds only the EventJsonData bytes. Equals
 * and GetHashCode compare the decrypted text, and VerifyFields reports the first missing required
 * value.
 */
using System;
using System.Text;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using System.Security.Cryptography;

namespace Peldelia.Models
{
    [Serializable]
    public class Analytic
    {
        [Key]
        public int Id { get; set; }
        public string ClientId { get; set; }
        public string PokkiId { get; set; }
        public string PartnerId { get; set; }
        public int UserId { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime ModifiedDate { get; set; }

        /// <summary>
        /// Encrypted UTF-8 bytes of the event JSON, where null means no event. Only the Windows
        /// account that wrote them can decrypt them; for any other account, EventJson reads throw a
        /// CryptographicException.
        /// </summary>
        public byte[] EventJsonData { get; set; }

        [NotMapped]
        public string EventJson
        {
            get
            {
                if (this.EventJsonData == null)
                {
                    return "";
                }
                byte[] bytes = ProtectedData.Unprotect(this.EventJsonData, null, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(bytes);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    EventJsonData = null;
                    return;
                }
                byte[] bytes = Encoding.UTF8.GetBytes(value);
                this.EventJsonData = ProtectedData.Protect(bytes, null, DataProtectionScope.CurrentUser);
            }
        }


        public int RetryCount { get; set; }



        public Analytic()
        {
            this.Id = 0;
            this.CreatedDate = DateTime.Now;
            this.ModifiedDate = this.CreatedDate;
            this.RetryCount = 0;
        }




        public override bool Equals(Object obj)
        {
            if (obj is Analytic p)
            {
                if (Id != p.Id) return false;
                if (ClientId != p.ClientId) return false;
                if (PokkiId != p.PokkiId) return false;
                if (PartnerId != p.PartnerId) return false;
                if (UserId != p.UserId) return false;
                if (CreatedDate != p.CreatedDate) return false;
                if (ModifiedDate != p.ModifiedDate) return false;
                if (EventJson != p.EventJson) return false;
                if (RetryCount != p.RetryCount) return false;
                return true;
            }
            else
            {
                return false;
            }
        }

        public override int GetHashCode()
        {
            // Sums the hashes of the same fields Equals compares, so equal records give equal
            // sums. Null strings count as 0. EventJson needs no null check because its getter
            // returns "" for null data.
            return Id.GetHashCode() + (ClientId?.GetHashCode() ?? 0) + (PokkiId?.GetHashCode() ?? 0) + (PartnerId?.GetHashCode() ?? 0) + UserId.GetHashCode()
                + CreatedDate.GetHashCode() + ModifiedDate.GetHashCode() + EventJson.GetHashCode() + RetryCount.GetHashCode();
        }



        /// <summary>
        /// Checks ClientId, PokkiId, UserId and EventJson in that order and stops at the first
        /// failure, writing its message to errMsg. On success errMsg is left as passed in, and
        /// PartnerId is never checked.
        /// </summary>
        public bool VerifyFields(ref string errMsg)
        {
            if (String.IsNullOrEmpty(this.ClientId))
            {
                errMsg = "Error ClientId field is missing";
                return false;
            }

            if (String.IsNullOrEmpty(this.PokkiId))
            {
                errMsg = "Error PokkiId field is missing";
                return false;
            }

            // UserId must be positive, so the constructor's default of 0 fails here.
            if (this.UserId <= 0)
            {
                errMsg = "Error PartnerClientId field is missing";
                return false;
            }

            if (String.IsNullOrEmpty(this.EventJson))
            {
                errMsg = "Error EventJson field is missing";
                return false;
            }

            return true;
        }
    }
}
