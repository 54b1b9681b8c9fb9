/*
 * Platform checks for web and desktop builds; both properties return false unconditionally.
 */
namespace PirateKings.Managers.Helpers
{

    public static class RuntimePlatformHelper
    {

        public static bool IsWeb
        {

            get
            {

                return false;

            }

        }


        public static bool IsDesktop
        {

            get
            {

                return false;

            }

        }

    }
}
