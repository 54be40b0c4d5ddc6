// Stand-in for UnityEngine.Advertisements (Unity Ads): initialises, never has an ad ready, Show answers Failed.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId) { isInitialized = true; }

        public static bool IsReady() { return false; }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            showOptions.resultCallback(ShowResult.Failed);
        }
    }
}
