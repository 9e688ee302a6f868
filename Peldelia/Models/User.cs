/*
 * Plain stored record linking a client to a partner, with no encrypted fields. The constructor
 * sets Id to 0 and both dates to the same local time. Equals and GetHashCode cover every property
 * including Id, and VerifyFields requires ClientId, PartnerClientId and PartnerName.
 */
using System;

using System.ComponentModel.DataAnnotations;

namespace Peldelia.Models
{
    [Serializable]
    public class User
    {
        [Key]
        public int Id { get; set; }
        public string ClientId { get; set; }
        public string PartnerClientId { get; set; }
        public string PartnerName { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime ModifiedDate { get; set; }


        public User()
        {
            this.Id = 0;
            this.CreatedDate = DateTime.Now;
            this.ModifiedDate = this.CreatedDate;
        }


        public override bool Equals(Object obj)
        {
            if (obj is User p)
            {
                if (Id != p.Id) return false;
                if (ClientId != p.ClientId) return false;
                if (PartnerClientId != p.PartnerClientId) return false;
                if (PartnerName != p.PartnerName) return false;
                if (CreatedDate != p.CreatedDate) return false;
                if (ModifiedDate != p.ModifiedDate) return false;
                return true;
            }
            else
            {
                return false;
            }
        }

        public override int GetHashCode()
        {
            // Sums member hashes, counting null strings as 0. Because it covers the same fields as
            // Equals, equal users always hash alike.
            return Id.GetHashCode() + (ClientId?.GetHashCode() ?? 0) + (PartnerClientId?.GetHashCode() ?? 0) + (PartnerName?.GetHashCode() ?? 0)
                + CreatedDate.GetHashCode() + ModifiedDate.GetHashCode();
        }




        /// <summary>
        /// Checks ClientId, PartnerClientId and PartnerName in that order and stops at the first
        /// empty one, setting errMsg. errMsg is left unchanged when all are present.
        /// </summary>
        public bool VerifyFields(ref string errMsg)
        {
            if (String.IsNullOrEmpty(this.ClientId))
            {
                errMsg = "Error ClientId field is missing";
                return false;
            }

            if (String.IsNullOrEmpty(this.PartnerClientId))
            {
                errMsg = "Error PartnerClientId field is missing";
                return false;
            }

            if (String.IsNullOrEmpty(this.PartnerName))
            {
                errMsg = "Error PartnerName field is missing";
                return false;
            }
            return true;
        }
    }
}
