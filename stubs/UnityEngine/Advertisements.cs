// Stand-in for UnityEngine.Advertisements (Unity Ads): initialises, never has an ad ready, Show answers Failed.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool isInitialized { get; private set; }
        public static bool isSupported { get { return true; } }

        public static void Initialize(string gameId, bool testMode = false) { isInitialized = true; }

        public static bool IsReady(string placementId = null) { return false; }

        public static void Show(string placementId = null, ShowOptions showOptions = null)
        {
            if (showOptions != null && showOptions.resultCallback != null)
                showOptions.resultCallback(ShowResult.Failed);
        }
    }
}
