/*
 * Opens the native iOS share sheet through a function linked into the app, passing the title as
 * subject and the text as body in a struct whose sequential field order must match the native
 * side.
 */
using System.Runtime.InteropServices;
using MideRel.ShareGame;

namespace MideRel.ShareGame
{
    public class IOSShareGameManager : BaseShareGameManager
    {
        [DllImport("__Internal")]
        private static extern void showSocialSharing(ref SocialSharingStruct conf);

        [StructLayout(LayoutKind.Sequential)]
        private struct SocialSharingStruct
        {
            public string text;
            public string url; //NOT USED
            public string image; //NOT USED
            public string subject;
        }


        protected override bool ShareGameInternal(string title, string text)
        {
			SocialSharingStruct conf = new SocialSharingStruct
			{
				text = text ,
				subject = title ,
				url = string.Empty,
				image = string.Empty
			};

			showSocialSharing(ref conf);
			// Success means only that the native call returned; nothing is read back from the
			// share sheet.
			return true;
        }
    }
}
