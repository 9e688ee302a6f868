/*
 * Holds one partner user's login data. Tokens and OAuth client credentials are stored as
 * DPAPI-encrypted byte arrays with current-user scope, and string properties excluded from mapping
 * encrypt on set and decrypt on get. An unset blob reads as an empty string, and setting null or
 * empty clears it. Equals and GetHashCode work on the decrypted values and leave Id out,
 * VerifyFields reports the first missing required value, and DeepClone copies a token through its
 * string properties.
 */
using System;
using System.Text;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using System.Security.Cryptography;

namespace Peldelia.Models
{
    public class Token
    {
        [Key]
        public int Id { get; set; }
        public string ClientId { get; set; }
        public string PartnerUserId { get; set; }
        

        public DateTime CreatedDate { get; set; }
        public DateTime ModifiedDate { get; set; }
        public string StoreTid { get; set; }
        
        /// <summary>
        /// Encrypted UTF-8 bytes of the user token, persisted in place of UserToken. Only the same
        /// Windows account can decrypt them, and reads under any other account throw a
        /// CryptographicException.
        /// </summary>
        public byte[] UserTokenData { get; set; }

        [NotMapped]
        public string UserToken
        {
            get
            {
                // Unset data reads as an empty string, so callers and GetHashCode never get null
                // from UserToken. RefreshToken, OAuthClientId and OAuthClientSecret follow the
                // same rule.
                if (this.UserTokenData == null)
                {
                    return "";
                }
                byte[] bytes = ProtectedData.Unprotect(this.UserTokenData, null, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(bytes);
            }
            set
            {
                // Null and empty both store null, so an empty value round-trips as "".
                if (String.IsNullOrEmpty(value))
                {
                    this.UserTokenData = null;
                    return;
                }
                byte[] bytes = Encoding.UTF8.GetBytes(value);
                this.UserTokenData = ProtectedData.Protect(bytes, null, DataProtectionScope.CurrentUser);
            }
        }


        public byte[] RefreshTokenData { get; set; }

        [NotMapped]
        public string RefreshToken
        {
            get
            {
                if (this.RefreshTokenData == null)
                {
                    return "";
                }
                byte[] bytes = ProtectedData.Unprotect(this.RefreshTokenData, null, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(bytes);
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    this.RefreshTokenData = null;
                    return;
                }
                byte[] bytes = Encoding.UTF8.GetBytes(value);
                this.RefreshTokenData = ProtectedData.Protect(bytes, null, DataProtectionScope.CurrentUser);
            }
        }


        public string DeviceId { get; set; }


        public byte[] OAuthClientIdData { get; set; }

        [NotMapped]
        public string OAuthClientId
        {
            get
            {
                if (this.OAuthClientIdData == null)
                {
                    return "";
                }
                byte[] bytes = ProtectedData.Unprotect(this.OAuthClientIdData, null, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(bytes);
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    this.OAuthClientIdData = null;
                    return;
                }
                byte[] bytes = Encoding.UTF8.GetBytes(value);
                this.OAuthClientIdData = ProtectedData.Protect(bytes, null, DataProtectionScope.CurrentUser);
            }
        }



        public byte[] OAuthClientSecretData { get; set; }

        [NotMapped]
        public string OAuthClientSecret
        {
            get
            {
                if (this.OAuthClientSecretData == null)
                {
                    return "";
                }
                byte[] bytes = ProtectedData.Unprotect(this.OAuthClientSecretData, null, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(bytes);
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    this.OAuthClientSecretData = null;
                    return;
                }
                byte[] bytes = Encoding.UTF8.GetBytes(value);
                this.OAuthClientSecretData = ProtectedData.Protect(bytes, null, DataProtectionScope.CurrentUser);
            }
        }


        public Token()
        {
            this.Id = 0;
            // Local time, and ModifiedDate takes the same value. Id 0 lets the database assign the
            // key on insert.
            this.CreatedDate = DateTime.Now;
            this.ModifiedDate = this.CreatedDate;
        }




        /// <summary>
        /// Id is not compared, so a loaded token and an unsaved one with the same contents are
        /// equal. Each comparison of the four encrypted properties decrypts both sides.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (obj is Token p)
            {
                if (this.PartnerUserId != p.PartnerUserId) return false;
                if (this.ClientId != p.ClientId) return false;
                if (this.CreatedDate != p.CreatedDate) return false;
                if (this.ModifiedDate != p.ModifiedDate) return false;
                if (this.StoreTid != p.StoreTid) return false;
                if (this.UserToken != p.UserToken) return false;
                if (this.RefreshToken != p.RefreshToken) return false;
                if (this.DeviceId != p.DeviceId) return false;
                if (this.OAuthClientId != p.OAuthClientId) return false;
                if (this.OAuthClientSecret != p.OAuthClientSecret) return false;
                return true;
            }
            else
            {
                return false;
            }
        }

        public override int GetHashCode()
        {
            // Leaves out Id to stay consistent with Equals. Null plain strings add 0, and the
            // decrypted properties need no null check because their getters return "".
            return (PartnerUserId?.GetHashCode() ?? 0) + (ClientId?.GetHashCode() ?? 0) + CreatedDate.GetHashCode()
            + ModifiedDate.GetHashCode() + (StoreTid?.GetHashCode() ?? 0) + UserToken.GetHashCode() + RefreshToken.GetHashCode()
            + (DeviceId?.GetHashCode() ?? 0) + OAuthClientId.GetHashCode() + OAuthClientSecret.GetHashCode();
        }




        /// <summary>
        /// Requires PartnerUserId, ClientId, OAuthClientId and OAuthClientSecret, checked in that
        /// order. The first empty one sets errMsg and returns false, and errMsg is unchanged on
        /// success. UserToken, RefreshToken, StoreTid and DeviceId may be empty.
        /// </summary>
        public bool VerifyFields(ref string errMsg)
        {
            if (String.IsNullOrEmpty(this.PartnerUserId))
            {
                errMsg = "Error PartnerClientId field is missing";
                return false;
            }

            if (String.IsNullOrEmpty(this.ClientId))
            {
                errMsg = "Error ClientId field is missing";
                return false;
            }

            if (String.IsNullOrEmpty(this.OAuthClientId))
            {
                errMsg = "Error OAuthClientId field is missing";
                return false;
            }

            if (String.IsNullOrEmpty(this.OAuthClientSecret))
            {
                errMsg = "Error OAuthClientSecret field is missing";
                return false;
            }
            return true;
        }


        /// <summary>
        /// Copies through the string properties, so each encrypted field is decrypted and encrypted
        /// again into new byte arrays, and the clone shares no array with the source. The
        /// initializer overwrites the dates set by the constructor. A null token throws
        /// NullReferenceException.
        /// </summary>
        public static Token DeepClone(Token token)
        {
            return new Token()
            {
                Id = token.Id,
                ClientId = token.ClientId,
                PartnerUserId = token.PartnerUserId,
                CreatedDate = token.CreatedDate,
                ModifiedDate = token.ModifiedDate,
                StoreTid = token.StoreTid,
                UserToken = token.UserToken,
                RefreshToken = token.RefreshToken,
                DeviceId = token.DeviceId,
                OAuthClientId = token.OAuthClientId,
                OAuthClientSecret = token.OAuthClientSecret
            };
        }
    }
}
