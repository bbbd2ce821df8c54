// Stand-in for Unity Ads (UnityEngine.Advertisements): no ad network here; the host or a test sets the answer.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool Ready = true;
        public static ShowResult NextResult = ShowResult.Failed;

        public static bool IsReady(string placementId)
        {
            return Ready;
        }

        public static void Show(string placementId, ShowOptions options)
        {
            options.resultCallback(NextResult);
        }
    }
}
