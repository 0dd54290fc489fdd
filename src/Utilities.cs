using UnityEngine;

namespace _SmashCube
{
    /// <summary>
    /// Opens the store and social page addresses.
    /// </summary>
    public static class Utilities
    {
        public const string RateAppUrl = "https://play.google.com/store";
        public const string TwitterUrl = "https://twitter.com/";
        public const string FacebookUrl = "https://www.facebook.com/";

        public static void RateApp()
        {
            Application.OpenURL(RateAppUrl);
        }

        public static void OpenTwitterPage()
        {
            Application.OpenURL(TwitterUrl);
        }

        public static void OpenFacebookPage()
        {
            Application.OpenURL(FacebookUrl);
        }
    }
}
