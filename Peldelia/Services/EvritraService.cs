/*
 * Implements the partner side for one analytics server. It turns a login reply into a Token,
 * refreshes that token's access and refresh values, builds an app-update event from app details
 * plus hardware information read through WMI, and posts the event with the token's bearer
 * credential. Results come back as tuples of success flag, error text and payload, or as a
 * SendEventResult, and failures are caught, logged and reported in those values instead of being
 * thrown. The refresh and analytic URLs are built when an instance is created, from the
 * EVRITRA_SERVER_URL environment variable or a fixed fallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Management; // NOTE: reference needed to System.Management.dll
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Peldelia.Models;

namespace Peldelia.Services
{
    public class EvritraService : IPartnerService
    {
        /// <summary>
        /// Both URLs read the environment variable once per instance, so a change to it affects
        /// only services created afterwards.
        /// </summary>
        private string EvritraRefreshTokenAPIUrl = (Environment.GetEnvironmentVariable("EVRITRA_SERVER_URL") ?? "https://analytics-partner.example") + "/lce/api/v1/login/oauth2/token";
        private string EvritraAnalyticAPIUrl = (Environment.GetEnvironmentVariable("EVRITRA_SERVER_URL") ?? "https://analytics-partner.example") + "/lce/lae/applications";

        /// <summary>
        /// Maps the login reply's keys onto a new Token for clientId; missing keys yield null
        /// fields, and the Token's own VerifyFields decides success.
        /// </summary>
        public Tuple<bool, string, Token> HandleUserLogin(string clientId, string json)
        {
            bool retVal = true;
            string error = "";
            Token token = null;
            try
            {
                JObject o = JObject.Parse(json);
                token = new Token();
                token.ClientId = clientId;
                token.UserToken = (string)o.SelectToken("access_token");
                token.RefreshToken = (string)o.SelectToken("refresh_token");
                token.PartnerUserId = (string)o.SelectToken("userId");
                token.DeviceId = (string)o.SelectToken("deviceId");
                token.OAuthClientId = (string)o.SelectToken("client_id");
                token.OAuthClientSecret = (string)o.SelectToken("client_secret");
                token.StoreTid = (string)o.SelectToken("tid");

                retVal = token.VerifyFields(ref error);

                // An empty tid is only logged and does not change the result; CreateAnalyticAsync
                // then simply leaves the store out of the event.
                if (String.IsNullOrEmpty(token.StoreTid))
                {
                    Logger.Instance.ErrorMessage("HandleUserLogin error, store is empty.");
                }

            }
            catch (Exception ex)
            {
                // JObject.Parse throws on malformed or non-object JSON, and token then stays null;
                // a failure while reading a field instead returns the partly filled token together
                // with false.
                retVal = false;
                error = String.Format("ParseReplyTokens error, {0}", ex.Message);
                Logger.Instance.ErrorMessage(error);
            }
            
            return Tuple.Create(retVal, error, token);
        }

        public async Task<Tuple<bool, string, Defines.ServerResult>> HandleUserLogOut(Token token, bool  deleteUserHistory)
        {
            bool retVal = true;
            string error = "";
            Defines.ServerResult serverResult = Defines.ServerResult.SUCCESS;
        
            return Tuple.Create(retVal, error, serverResult);
        }

        /// <summary>
        /// Posts an OAuth refresh_token grant with the token's client credentials and returns
        /// (success, error, refreshed token, online). A non-success status leaves success true with
        /// a null token, so callers recognise a refused refresh by the null third item; a thrown
        /// error, for example when there is no network, gives false with isOnline still false.
        /// </summary>
        public async Task<Tuple<bool, string, Token, bool>> IsUserTokenValid(Token token)
        {
            bool retVal = true;
            string error = "";
            Token tokenResult = null;
            bool isOnline = false;

            try
            {
                using (var client = new HttpClient())
                {
                    // FormUrlEncodedContent sends these pairs as an
                    // application/x-www-form-urlencoded body.
                    var values = new Dictionary<string, string> {
                        { "client_id",  token.OAuthClientId },
                        { "client_secret",  token.OAuthClientSecret },
                        { "grant_type", "refresh_token" },
                        { "refresh_token", token.RefreshToken }
                    };
                    var content = new FormUrlEncodedContent(values);

                    var response = await client.PostAsync(EvritraRefreshTokenAPIUrl, content);

                    var responseString = await response.Content.ReadAsStringAsync();

                    // If the response is null, it means there was a connection error, which means we actually have no clue whether the token is valid or not.
                    isOnline = !string.IsNullOrEmpty(responseString);

                    Logger.Instance.DebugMessage("IsUserTokenValid");
                    Logger.Instance.DebugMessage(String.Format("Response length {0}", responseString == null ? 0 : responseString.Length));
                    // an error status from the partner gives no refreshed token
                    if (response.IsSuccessStatusCode)
                    {
                        Tuple<bool, string, Token> refreshResult = RefreshTokenData(responseString, token);
                        retVal = refreshResult.Item1;
                        error = refreshResult.Item2;
                        tokenResult = refreshResult.Item3;
                    }
                }
            }
            catch (Exception ex)
            {
                error = String.Format("IsUserTokenValid error, {0}", ex.Message);
                Logger.Instance.ErrorMessage(error);
                retVal = false;
            }
            return Tuple.Create(retVal, error, tokenResult, isOnline);
        }

        /// <summary>
        /// Works on a deep clone, so the caller's token stays unchanged even if parsing fails
        /// partway; the access and refresh values are replaced outright, so a reply without
        /// refresh_token leaves the clone's RefreshToken null.
        /// </summary>
        private Tuple<bool, string, Token> RefreshTokenData(string json, Token token)
        {
            bool retVal = true;
            string error = "";
            Token newToken = null;
            try
            {
                //make a  clone of the token
                newToken = Token.DeepClone(token);

                //parse the json
                JObject o = JObject.Parse(json);
                newToken.UserToken = (string)o.SelectToken("access_token");
                newToken.RefreshToken = (string)o.SelectToken("refresh_token");
                newToken.ModifiedDate = System.DateTime.Now;
            }
            catch (Exception ex)
            {
                error = String.Format("RefreshTokenData error, {0}", ex.Message);
                Logger.Instance.ErrorMessage(error);
                retVal = false;
            }

            return Tuple.Create(retVal, error, newToken);
        }

        /// <summary>
        /// Reads app details from json, fills missing machine values from WMI, and assembles an
        /// event shaped {"AppUpdate": {..., "Applications": [ {...} ]}}, which is wrapped in a new
        /// Analytic whose VerifyFields sets the result. WMI failures are logged and only drop those
        /// values; they do not fail the call by themselves.
        /// </summary>
        public async Task<Tuple<bool, string, Analytic>> CreateAnalyticAsync(Token token, User user, string json)
        {
            bool retVal = true;
            string error = "";
            Analytic analytic = null;

            try
            {
                //get data from json string
                JObject o = JObject.Parse(json);
                string name = (string)o.SelectToken("name");
                string pelralinId = (string)o.SelectToken("pelralinId");
                string packageId = (string)o.SelectToken("packageId");
                string architecture = (string)o.SelectToken("architecture");
                string category = (string)o.SelectToken("category");
                string engineVersion = (string)o.SelectToken("engineVersion");
                string os = (string)o.SelectToken("os");
                string osVersion = (string)o.SelectToken("osVersion");
                string locale = (string)o.SelectToken("locale");
                string country = (string)o.SelectToken("country");
                string installdate = (string)o.SelectToken("installdate");
                string familyName = (string)o.SelectToken("familyName");
                string mtm = (string)o.SelectToken("MTM");
                // The store comes from the token's tid, not from json.
                string store = token.StoreTid;
                
                // query when missing data
                if (String.IsNullOrEmpty(store))
                {
                    Logger.Instance.ErrorMessage("CreateAnalyticAsync error, store is empty. " + name);
                }
                // When the caller gave no MTM, the machine's product Name from WMI is used
                // instead; searcher.Get runs on Task.Run so that the WMI query does not block the
                // awaiting thread.
                if (String.IsNullOrEmpty(mtm))
                {
                    try
                    {
                        using (var searcher = new ManagementObjectSearcher("SELECT Name FROM Win32_ComputerSystemProduct"))
                        using (var collection = await Task.Run(() => searcher.Get()))                        
                        foreach (var device in collection)
                        {
                            foreach (var property in device.Properties)
                            {
                                // The break leaves only the property loop, so if WMI returned
                                // several rows, the last row's Name wins.
                                if (String.Compare(property.Name, "Name", true) == 0)
                                {
                                    mtm = property.Value as string;
                                    break;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        error = String.Format("CreateAnalytic error, SELECT Name FROM Win32_ComputerSystemProduct result was, {0}", ex.Message);
                        Logger.Instance.ErrorMessage(error);
                    }
                }
                // The same fallback applies to familyName, using the product Version property.
                if (String.IsNullOrEmpty(familyName))
                {
                    try
                    {
                        using (var searcher = new ManagementObjectSearcher("SELECT Version FROM Win32_ComputerSystemProduct"))
                        using (var collection = await Task.Run(() => searcher.Get()))
                        foreach (var device in collection)
                        {
                            foreach (var property in device.Properties)
                            {
                                if (String.Compare(property.Name, "Version", true) == 0)
                                {
                                    familyName = property.Value as string;
                                    break;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        error = String.Format("CreateAnalytic error, SELECT Version FROM Win32_ComputerSystemProduct result was, {0}", ex.Message);
                        Logger.Instance.ErrorMessage(error);
                    }
                }

                // Majority of the object parameters are strings
                JObject application = new JObject();
                application["appNameSystem"] = Helpers.EscapeNonAscii(name);
                application["app_id"] = pelralinId;
                application["architecture"] = architecture;
                // category and package_id are written only when non-empty, so absent values do not
                // appear as keys at all.
                if (!String.IsNullOrEmpty(category))
                {
                    application["category"] = category;
                }
                if (!String.IsNullOrEmpty(packageId))
                {
                    application["package_id"] = packageId;
                }

                JObject appUpdate = new JObject();
                appUpdate["clientid"] = token.PartnerUserId;
                // Values over the length limit are dropped, not truncated: a 41-character family
                // name, or an 11-character MTM such as ABCDEFGHIJK, is left out entirely. The
                // length >= 1 test is already implied by IsNullOrEmpty.
                if (!String.IsNullOrEmpty(familyName) 
                    && familyName.Length >= 1 
                    && familyName.Length <= 40) // server enforces maxLength=40
                {
                    appUpdate["familyName"] = familyName;
                }
                if (!String.IsNullOrEmpty(mtm) 
                    && mtm.Length >= 1 
                    && mtm.Length <= 10) // server enforces maxLength=10
                {
                    appUpdate["MTM"] = mtm;
                }
                appUpdate["OS"] = os;
                appUpdate["OSVersion"] = osVersion;
                // An empty store from the token is left out instead of being sent as an empty
                // string.
                if (!String.IsNullOrEmpty(store))
                {
                    appUpdate["store"] = store;
                }
                appUpdate["engineVersion"] = engineVersion;
                appUpdate["locale"] = locale;
                appUpdate["country"] = country;
                appUpdate["installdate"] = installdate; 
                appUpdate["Applications"] = new JArray(application);
                
                JObject appUpdateEvent = new JObject(
                        new JProperty("AppUpdate", appUpdate));

                // construct the escaped json event
                string eventJson = appUpdateEvent.ToString();
                Logger.Instance.DebugMessage("Escaped event json");
                // ToString() indents the JSON across several lines, so the line breaks are
                // replaced to keep the debug entry on one line.
                Logger.Instance.DebugMessage(eventJson.Replace("\r\n", " "));

                // create the analytic
                analytic = new Analytic();
                // ClientId comes from the user, PartnerId from the token's partner user id, and
                // PokkiId from the event's pelralinId.
                analytic.UserId = user.Id;
                analytic.PokkiId = pelralinId;
                analytic.ClientId = user.ClientId;
                analytic.PartnerId = token.PartnerUserId;
                analytic.EventJson = eventJson;

                // verify the final analytic
                retVal = analytic.VerifyFields(ref error);
            }
            catch (Exception ex)
            {
                error = String.Format("CreateAnalytic error, {0}", ex.Message);
                Logger.Instance.ErrorMessage(error);
                retVal = false;
            }

            return Tuple.Create(retVal, error, analytic);
        }

        /// <summary>
        /// Posts the analytic's JSON with the token's access value as a bearer credential and
        /// always returns a SendEventResult, never null. The reply body is stored in ErrorText even
        /// on success, and IsOnline is true when the server accepted the event or sent any body
        /// back, so an error status with an empty body counts as offline.
        /// </summary>
        public async Task<SendEventResult> SendAnalytic(Token token, Analytic analytic)
        {
            SendEventResult result = null;
            try
            {
                result = new SendEventResult(analytic);
                using (var client = new HttpClient())
                using (var request = new HttpRequestMessage())
                {
                    request.RequestUri = new Uri(EvritraAnalyticAPIUrl);
                    request.Method = HttpMethod.Post;
                    request.Headers.Add("Authorization", "Bearer " + token.UserToken);
                    request.Content = new StringContent(analytic.EventJson, Encoding.UTF8, "application/json");
                    var response = await client.SendAsync(request); // this can fail for internet connection, VPN connection
                    result.SentOK = response.IsSuccessStatusCode;
                    result.ServerReplyCode = response.StatusCode;
                    // An empty response body reads as an empty string, which is exactly what the
                    // IsOnline test checks for.
                    result.ErrorText = await response.Content.ReadAsStringAsync();

                    result.IsOnline = (result.SentOK || !String.IsNullOrEmpty(result.ErrorText));
                }
            }
            catch (Exception ex)
            {
                // result is still null here only when the SendEventResult constructor itself
                // threw, for example because analytic was null.
                if (result == null)
                {
                    result = new SendEventResult();
                }
                // Connection failures usually arrive as an HttpRequestException that wraps the
                // underlying socket or web error, whose message is more specific, so the inner
                // message is preferred. IsOnline keeps its false constructor value on this path.
                if (ex.InnerException != null)
                {
                    result.ErrorText = String.Format("SendAnalytic error, {0}", ex.InnerException.Message);
                } else
                {
                    result.ErrorText = String.Format("SendAnalytic error, {0}", ex.Message);
                }
                Logger.Instance.ErrorMessage(result.ErrorText);
                result.SentOK = false;
            }

            return result;
        }

        /// <summary>
        /// Reads the baseboard and BIOS serial numbers through WMI and returns them only as SHA-256
        /// hex digests, nested under the partner name as {"&lt;partner&gt;": {"serialNumber": ...,
        /// "smBIOSData": ...}}. Both queries run synchronously on the calling thread.
        /// </summary>
        public Tuple<bool, string, string> GetHardwareInfo(string partner)
        {
            bool retVal = true;
            string error = "";
            string hardwareInfo = "";
            try
            {
                //Get the motherboard serial on the machine.
                string serialString = "";

                using (var searcher = new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_BaseBoard"))
                using (var collection = searcher.Get())
                foreach (var device in collection)
                {
                    foreach (var property in device.Properties)
                    {
                        if (String.Compare(property.Name, "SerialNumber", true) == 0)
                        {
                            // If no row has the property, the empty string is hashed; a null Value
                            // makes "as string" return null, GetHash then throws, and the method
                            // returns false with an empty hardwareInfo.
                            serialString = property.Value as string;
                            break;
                        }
                    }
                }

                //Get the bios serial on the machine.
                string biosSerialString = "";

                using (var searcher = new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_BIOS"))
                using (var collection = searcher.Get())
                foreach (var device in collection)
                {
                    foreach (var property in device.Properties)
                    {
                        if (String.Compare(property.Name, "SerialNumber", true) == 0) {
                            biosSerialString = property.Value as string;
                            break;
                        }
                    }
                }

                JObject o = new JObject();
                JObject p = new JObject();
                p["serialNumber"] = Helpers.GetHash(serialString);
                p["smBIOSData"] = Helpers.GetHash(biosSerialString);
                // The partner argument becomes the top-level key, so "evritra" yields {"evritra":
                // {...}}.
                o[partner] = p;
                hardwareInfo = o.ToString();
            }
            catch (Exception ex)
            {
                error = String.Format("GetHardwareInfo error, {0}", ex.Message);
                Logger.Instance.ErrorMessage(error);
                retVal = false;
            }
            
            return Tuple.Create(retVal, error, hardwareInfo);
        }

    } //EvritraService
}
