using System.Security.Cryptography;
using System.ComponentModel.DataAnnotations;


namespace Peldelia
{
    public class Defines
    {
        public static string SWDB_DB_MUTEX = "A0A5D2D3-E62B-486F-9F9D-9818E630CE59";
        public static int DELAY_SEND_NEXT_EVENT = 1000; // milliseconds to wait between sending events to partner
        public static int DELAY_NO_EVENT_FOUND = 30000; // milliseconds to wait when there is no events to send
        public static int DELAY_SERVER_ERROR = 30000; // milliseconds to wait if there is error connecting to server
        public static int MAX_RETRIES = 5; // maximum times to retry to send and event
        /// <summary>
        /// UNKNOWN is the first member (value 0), so it is what an unset ServerResult field holds.
        /// </summary>
        public enum ServerResult
        {
            UNKNOWN,
            SUCCESS,
            TOKEN_ERROR, // not retrying
            SERVER_ERROR, // retrying
            INVALID_DATA_ERROR // not retrying
        };
    }
}
