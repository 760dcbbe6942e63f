// Stand-in for the ad service: an ad is always ready and "shown" at once, ending with the result
// it holds (Finished unless a test sets another).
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
        public static ShowResult result = ShowResult.Finished;
        public static bool IsReady(string placementId) => true;
        public static void Show(string placementId, ShowOptions options) => options?.resultCallback?.Invoke(result);
    }
}
