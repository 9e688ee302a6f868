/*
 * Holds the identifiers of one sent event, with value equality over all four fields and a check
 * that the three string identifiers are present.
 */
using System;
using System.Security.Cryptography;
using System.ComponentModel.DataAnnotations;

namespace Peldelia.Models
{
    [Serializable()]
    public class EventSent
    {
        [Key]
        public int Id { get; set; }
        public string ClientId { get; set; }
        public string PelralinId { get; set; }
        public string PartnerClientId { get; set; }

        public override bool Equals(Object obj)
        {
            EventSent l = obj as EventSent;
            if (l == null)
            {
                return false;
            }

            if (this.Id != l.Id)
            {
                return false;
            }

            if (this.ClientId != l.ClientId)
            {
                return false;
            }

            if (this.PelralinId != l.PelralinId)
            {
                return false;
            }

            if (this.PartnerClientId != l.PartnerClientId)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            // Sums the field hashes, counting null strings as 0, so objects that are equal under
            // Equals get equal hashes; the additions wrap in C#'s default unchecked context
            // instead of overflowing.
            return this.Id.GetHashCode() + (this.ClientId?.GetHashCode() ?? 0) + (this.PelralinId?.GetHashCode() ?? 0) + (PartnerClientId?.GetHashCode() ?? 0);
        }


        /// <summary>
        /// Checks ClientId, PelralinId and PartnerClientId in that order and stops at the first
        /// null or empty one, writing its message to errMsg; Id is not checked, and errMsg is left
        /// untouched on success.
        /// </summary>
        public bool VerifyFields(ref string errMsg)
        {
            if (String.IsNullOrEmpty(ClientId))
            {
                errMsg = "Error ClientId field is missing";
                return false;
            }

            if (String.IsNullOrEmpty(PelralinId))
            {
                errMsg = "Error PelralinId field is missing";
                return false;
            }

            if (String.IsNullOrEmpty(PartnerClientId))
            {
                errMsg = "Error PartnerClientId field is missing";
                return false;
            }

            return true;
        }
    }
}
