using UnityEngine;

namespace OsDetector
{
    public static class OsDetector
    {
        public static bool IsFeatureEnabledForCurrentPlatform(bool android, bool ios, bool web)
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    return android;
                case RuntimePlatform.IPhonePlayer:
                    return ios;
                case RuntimePlatform.OSXWebPlayer:
                case RuntimePlatform.WindowsWebPlayer:
                case RuntimePlatform.WebGLPlayer:
                case RuntimePlatform.WindowsPlayer:
                    return web;
                default:
                    return false;
            }
        }
    }
}
