// Stand-in for legacy Unity Ads (UnityEngine.Advertisements): no ad network here, so no placement is
// ever ready and Show answers Failed. Only a test's own call (Advertisement.FinishNextVideo) makes
// one placement ready, and the next Show of it then plays to the end and answers Finished.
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
        static int s_ReadyVideos;

        public static bool IsReady() { return s_ReadyVideos > 0; }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            var result = ShowResult.Failed;
            if (s_ReadyVideos > 0)
            {
                s_ReadyVideos--;
                result = ShowResult.Finished;
            }
            if (showOptions != null && showOptions.resultCallback != null) showOptions.resultCallback(result);
        }

        // Test hook: one video becomes ready and the next Show plays it to the end.
        public static void FinishNextVideo() { s_ReadyVideos++; }

        internal static void Reset() { s_ReadyVideos = 0; }
    }
}
