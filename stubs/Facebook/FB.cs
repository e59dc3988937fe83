// Stand-in for the Facebook SDK: FB.Init succeeds at once; the deferred app link comes from the
// environment variable FB_DEFERRED_APP_LINK, none when it is unset.
using System;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result);

    public interface IAppLinkResult
    {
        string TargetUrl { get; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Calls onInitComplete at once and ignores onHideUnity; the real Init finishes
        /// asynchronously.
        /// </summary>
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        /// <summary>
        /// Empty; the real call logs app activation.
        /// </summary>
        public static void ActivateApp()
        {
        }

        internal static void Reset()
        {
            IsInitialized = false;
        }

        public static class Mobile
        {
            public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback)
            {
                callback(new AppLinkResult(Environment.GetEnvironmentVariable("FB_DEFERRED_APP_LINK")));
            }
        }

        private class AppLinkResult : IAppLinkResult
        {
            public AppLinkResult(string targetUrl)
            {
                TargetUrl = targetUrl;
            }

            public string TargetUrl { get; private set; }
        }
    }
}
