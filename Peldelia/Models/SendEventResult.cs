/*
 * Records the outcome of sending one event to a partner: the identifiers, whether the server
 * accepted it, its status code and reply text, timestamps and an online flag. The event JSON is
 * kept only as DPAPI-encrypted bytes bound to the current Windows user, and the unmapped EventJson
 * property encrypts on set and decrypts on every get. Equality and hashing cover the identifiers,
 * the send outcome and the decrypted JSON, but not the timestamps or IsOnline.
 */
using System;
using System.Security.Cryptography;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text;
using System.Net;
using Newtonsoft.Json;

namespace Peldelia.Models
{
    public class SendEventResult
    {
        [Key]
        public int Id { get; set; }
        public string ClientId { get; set; }
        public string PelralinId { get; set; }
        public string PartnerClientId { get; set; }
        public bool SentOK { get; set; }
        public HttpStatusCode ServerReplyCode { get; set; }
        public string ErrorText { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime ModifiedDate { get; set; }
        public bool IsOnline { get; set; }

        //NOTE: to view db content for debugging use EventJson field, this field is here mainly for storing data as bytes
        [JsonIgnore]
        public Byte[] EventJsonData { get; set; }

        /// <summary>
        /// NotMapped keeps this computed text out of the database mapping, so only the encrypted
        /// bytes are stored; reading it under another Windows account fails, because data protected
        /// with CurrentUser scope can only be unprotected by that user.
        /// </summary>
        [NotMapped]
        public string EventJson
        {
            get
            {
                //make empty strings for null data
                if (EventJsonData == null)
                    return "";
                //----
                //Obtain the decrypted event json data.
                byte[] decryptedData = ProtectedData.Unprotect(EventJsonData, null, DataProtectionScope.CurrentUser);

                return Encoding.UTF8.GetString(decryptedData);
            }
            set
            {
                // Null and empty both clear the bytes, and the getter turns null bytes back into
                // an empty string, so a stored null reads back as "".
                if (string.IsNullOrEmpty(value))
                {
                    EventJsonData = null;
                    return;
                }
                //----
                //Create the protected data object, and encrypt the data.
                byte[] clearData = Encoding.UTF8.GetBytes(value);
                EventJsonData = ProtectedData.Protect(clearData, null, DataProtectionScope.CurrentUser);
            }
        }

        public SendEventResult()
        {
            Id = 0;
            CreatedDate = DateTime.Now;
            ModifiedDate = CreatedDate;
            // default(HttpStatusCode) is the numeric value 0, which no HTTP reply carries, so it
            // marks that no server answer has been recorded yet.
            this.ServerReplyCode = default(HttpStatusCode);
            this.SentOK = false;
            this.IsOnline = false;
        }

        /// <summary>
        /// Copies the analytic's identifiers, mapping PokkiId to PelralinId and PartnerId to
        /// PartnerClientId, and re-encrypts its EventJson through the setter.
        /// </summary>
        public SendEventResult(Analytic analytic)
        {
            Id = 0;
            CreatedDate = DateTime.Now;
            ModifiedDate = CreatedDate;
            this.ServerReplyCode = default(HttpStatusCode);
            this.SentOK = false;
            this.IsOnline = false;

            this.ClientId = analytic.ClientId;
            this.PelralinId = analytic.PokkiId;
            this.PartnerClientId = analytic.PartnerId;
            this.EventJson = analytic.EventJson;
        }

        public override bool Equals(Object obj)
        {
            SendEventResult l = obj as SendEventResult;
            if (l == null)
            {
                return false;
            }

            if (this.Id != l.Id) {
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

            if (this.SentOK != l.SentOK)
            {
                return false;
            }

            if (this.ServerReplyCode != l.ServerReplyCode)
            {
                return false;
            }

            if (this.ErrorText != l.ErrorText)
            {
                return false;
            }

            // Compares the decrypted text rather than EventJsonData, so two results that hold the
            // same JSON match regardless of their stored bytes.
            if (this.EventJson != l.EventJson)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            // EventJson never returns null, so unlike the nullable strings it needs no ?? 0 guard;
            // each call decrypts the stored bytes.
            return this.Id.GetHashCode() + (this.ClientId?.GetHashCode() ?? 0) + (this.PelralinId?.GetHashCode() ?? 0) + (PartnerClientId?.GetHashCode() ?? 0) 
                + this.SentOK.GetHashCode() + this.ServerReplyCode.GetHashCode() + (this.ErrorText?.GetHashCode() ?? 0)
                + this.EventJson.GetHashCode();
        }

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
