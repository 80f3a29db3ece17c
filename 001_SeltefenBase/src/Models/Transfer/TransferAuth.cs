/*
 * Authentication messages: a token with a status map, a local-user login request carrying
 * credentials, push token data and an int geofence state, the answer with AuthOK and claims, and a
 * cloud reply whose DoCommand may ask for the connection to close.
 */
using System.Collections.Generic;

namespace Seltefen.Base.Models.Transfer
{
    public class TransferAuth
    {
        public string AuthToken = "";
        public Dictionary<string, string> StatusInformations = new Dictionary<string, string>();
    }

    public class TransferAuthLocalUserRequest
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string PushTokenEncrypted { get; set; }
        public string PushTokenDevice { get; set; }
        public int GeofenceState { get; set; }
    }

    public class TransferAuthLocalUserResponse
    {
        public bool AuthOK;
        public Dictionary<string, string> Claims { get; set; } = new Dictionary<string, string>();
    }

    public class TransferAuthResponse
    {
        /// <summary>
        /// Holds a CommandsFromCloud value as a plain int, so values outside the enum can still
        /// arrive.
        /// </summary>
        public int DoCommand;
        public string ShowMessage = "";

        /// <summary>
        /// Values of DoCommand; 0 asks for nothing.
        /// </summary>
        public enum CommandsFromCloud
        {
            ShutdownConnection = 1
        }
    }
}
