/*
 * Login payload built without BasePlayerRequest: it holds its own device, account, platform and
 * token fields, and its ToString builds a multi-line log dump that masks the two tokens. The full
 * constructor also records the operating system; the empty one leaves every field at its default.
 */
using System.Text;
using MideRel.Extensions;
using UnityEngine;

namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    public class LoginRequest
    {
        /// <summary>
        /// Byte-backed platform codes: Unknown is declared first but has the value 100, and
        /// IPhonePlayer is 0, so a default PlatformType is IPhonePlayer, not Unknown.
        /// </summary>
        public enum PlatformType : byte
        {
            Unknown = 100,
            IPhonePlayer = 0,
            Android = 1,
            Facebook = 2
        }

        public string DeviceToken;
        public string Email;
        public string FBID;
        public string FBName;
        public string[] FriendFBIDs;
        public string GCID;
        public int GameVersion;
        public PlatformType Platform;
        public string UDID;
        public string BusinessToken;
        public string AccessToken;
        public string Language;
        public string OS;

        /// <summary>
        /// Leaves every field unset, including OS, which only the other constructor fills.
        /// </summary>
        public LoginRequest()
        {
        }

        /// <summary>
        /// The parameters end with language, businessToken, accessToken, while the assignments
        /// below run in another order, so match arguments by name rather than by position in the
        /// body.
        /// </summary>
        public LoginRequest(string udid, string gcid, string fbid, string deviceToken, string fbName, int gameVersion, PlatformType platform, string[] friendFbiDs, string email, string language, string businessToken, string accessToken)
        {
            this.UDID = udid;
            this.GCID = gcid;
            this.FBID = fbid;
            this.DeviceToken = deviceToken;
            this.FBName = fbName;
            this.GameVersion = gameVersion;
            this.Platform = platform;
            this.FriendFBIDs = friendFbiDs;
            this.Email = email;
            this.BusinessToken = businessToken;
            this.AccessToken = accessToken;
            this.Language = language;
            // OS comes from Unity's SystemInfo rather than from a parameter.
            this.OS = SystemInfo.operatingSystem;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("[LoginRequest]");
            sb.AppendLine("UDID: " + UDID);
            sb.AppendLine("GCID: " + GCID);
            sb.AppendLine("FBID: " + FBID);
            sb.AppendLine("DeviceToken: " + DeviceToken);
            sb.AppendLine("FBName: " + FBName);
            sb.AppendLine("GameVersion: " + GameVersion);
            sb.AppendLine("Platform: " + Platform);
            sb.AppendLine("Email: " + Email);
            // Masks non-empty tokens: null or "" prints as is ("BusinessToken: "), while "abc"
            // prints "BusinessToken: ***".
            sb.AppendLine("BusinessToken: " + (string.IsNullOrEmpty(BusinessToken) ? BusinessToken : "***"));
            sb.AppendLine("AccessToken: " + (string.IsNullOrEmpty(AccessToken) ? AccessToken : "***"));

            if (!FriendFBIDs.IsNullOrEmpty())
            {
                sb.AppendLine("[FriendFBIDs]");

                foreach (string friendFbId in FriendFBIDs)
                {
                    sb.AppendLine(friendFbId);
                }
            }

            return sb.ToString();
        }
    }
}
