/*
 * Shows a splash ad at startup and can load a full-screen video ad through the ad SDK, using small
 * listener classes that each hold a back-reference to this component. Awake starts SDK
 * initialization, and Start then requests the splash ad. When that ad loads, its listener attaches
 * interaction and download listeners and passes the native splash object to a Java SplashAdManager
 * over JNI for display. The startMask object is hidden on load, error and timeout, and again when
 * the splash view is destroyed. The splashAd and fullScreenVideoAd fields are the shared state:
 * listeners set them on load and dispose and clear them on error or close.
 */
using FenvaDex.Union;
using UnityEngine;
using UnityEngine.UI;

public abstract class PangleBase
{
    public const string PangleSdkVersion = "4.1.0.2";
    public const string PangleSdkVersionNumber = "4102";

    public delegate void InitializeSDK(PangleInitializeCallBack callback);

    public delegate void PangleInitializeCallBack(bool success, string message);
}

public class Ad : MonoBehaviour
{
    /// <summary>
    /// Passed unchanged as the timeout argument of AdNative.LoadSplashAd; expiry is reported
    /// through SplashAdListener.OnTimeout.
    /// </summary>
    public const int SPLASH_TIME_OUT = 3000;

    [SerializeField] private Text information;

    /// <summary>
    /// Covering object that each splash outcome deactivates, whether the ad loads, fails, times out
    /// or is dismissed.
    /// </summary>
    public GameObject startMask;

    /// <summary>
    /// Current splash ad, set by OnSplashAdLoad and disposed and cleared by OnError.
    /// </summary>
    private BUSplashAd splashAd;

    private AndroidJavaObject activity;
    private AndroidJavaObject mSplashAdManager;

    private AdNative adNative;

    private FullScreenVideoAd fullScreenVideoAd;

    /// <summary>
    /// Creates the native ad object once and reuses it, but calls RequestPermissionIfNecessary on
    /// every access, so each load request passes through the permission check.
    /// </summary>
    private AdNative AdNative
    {
        get
        {
            if (this.adNative == null)
            {
                this.adNative = SDK.CreateAdNative();
            }
            SDK.RequestPermissionIfNecessary();
            return this.adNative;
        }
    }

    /// <summary>
    /// Receives splash load results. The one-argument constructor leaves activity and
    /// splashAdManager null, which skips the JNI display step in OnSplashAdLoad so only the mask is
    /// hidden.
    /// </summary>
    private class SplashAdListener : ISplashAdListener
    {
        private Ad ad;
        private AndroidJavaObject activity;
        private AndroidJavaObject splashAdManager;
        
        public SplashAdListener(Ad ad)
        {
            this.ad = ad;
        }

        public SplashAdListener(Ad ad, AndroidJavaObject activity, AndroidJavaObject splashAdManager)
        {
            this.ad = ad;
            this.activity = activity;
            this.splashAdManager = splashAdManager;
        }

        /// <summary>
        /// Interaction type of ads that lead to an app download; compared with GetInteractionType
        /// here and with the click type in SplashAdInteractionListener.
        /// </summary>
        const int INTERACTION_TYPE_DOWNLOAD = 4;

        public void OnError(int code, string message)
        {
            // Releases any splash ad still held so a failed request leaves no earlier object in
            // the field.
            if (ad.splashAd != null)
            {
                ad.splashAd.Dispose();
                ad.splashAd = null;
            }
            ad.startMask.SetActive(false);
        }

        public void OnSplashAdLoad(BUSplashAd splashAd)
        {
            ad.splashAd = splashAd;
            splashAd.SetSplashInteractionListener(new SplashAdInteractionListener(ad, activity, splashAdManager));
            // Only download-type ads get an AppDownloadListener.
            if (splashAd.GetInteractionType() == INTERACTION_TYPE_DOWNLOAD)
            {
                splashAd.SetDownloadListener(new AppDownloadListener(ad));
            }
            // Display happens in Java: showSplashAd receives the Android Context and the native
            // splash object, and the signature string must match that Java method's parameter and
            // return types for CallJavaMethod to find it.
            if (splashAd != null && splashAdManager != null && activity != null)
            {
                object[] args = { activity, splashAd.getCurrentSplshAd() };
                string methodSignature = "(Landroid/content/Context;Lcom/fenvadex/sdk/openadsdk/TTSplashAd;)V";
                CallJavaMethod(splashAdManager, "showSplashAd", methodSignature, args);
            }
            // The mask is dropped right after the show request, whether or not display was
            // attempted.
            ad.startMask.SetActive(false);
        }

        public void OnTimeout()
        {
            ad.startMask.SetActive(false);
        }

        /// <summary>
        /// Handles events of a shown splash ad; skip, time-over, close and non-download clicks all
        /// end in DestroySplash.
        /// </summary>
        private class SplashAdInteractionListener : ISplashAdInteractionListener
        {
            private Ad ad;
            private AndroidJavaObject activity;
            private AndroidJavaObject splashAdManager;
            
            public SplashAdInteractionListener(Ad ad)
            {
                this.ad = ad;
            }

            public SplashAdInteractionListener(Ad ad, AndroidJavaObject activity, AndroidJavaObject splashAdManager)
            {
                this.ad = ad;
                this.activity = activity;
                this.splashAdManager = splashAdManager;
            }

            /// <summary>
            /// Asks the Java manager to remove the splash view when both Java objects are known,
            /// and hides the mask in every case.
            /// </summary>
            private void DestroySplash()
            {
                if (splashAdManager != null && activity != null)
                {
                    splashAdManager.Call("destorySplashView", activity);
                }
                ad.startMask.SetActive(false);
            }

            /// <summary>
            /// A click on a download-type ad leaves the splash view in place; any other click
            /// closes it.
            /// </summary>
            public void OnAdClicked(int type)
            {
                if (type != INTERACTION_TYPE_DOWNLOAD)
                {
                    DestroySplash();
                }
            }

            public void OnAdShow(int type) { }
            public void OnAdSkip()
            {
                DestroySplash();
            }

            public void OnAdTimeOver()
            {
                DestroySplash();
            }

            public void OnAdClose()
            {
                DestroySplash();
            }
        }
    }

    /// <summary>
    /// Every callback is empty; the listener is attached to splash and full-screen ads but reacts
    /// to no download event.
    /// </summary>
    private class AppDownloadListener : IAppDownloadListener
    {
        private Ad ad;

        public AppDownloadListener(Ad ad)
        {
            this.ad = ad;
        }

        public void OnIdle() { }
        public void OnDownloadActive(long totalBytes, long currBytes, string fileName, string appName) { }
        public void OnDownloadPaused(long totalBytes, long currBytes, string fileName, string appName) { }
        public void OnDownloadFailed(long totalBytes, long currBytes, string fileName, string appName) { }
        public void OnDownloadFinished(long totalBytes, string fileName, string appName) { }
        public void OnInstalled(string fileName, string appName) { }
    }

    /// <summary>
    /// Reads UnityPlayer.currentActivity on the first call and returns the cached object
    /// afterwards.
    /// </summary>
    public AndroidJavaObject GetActivity()
    {
        if (activity == null)
        {
            AndroidJavaClass jCls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            activity = jCls.GetStatic<AndroidJavaObject>("currentActivity");
        }
        return activity;
    }

    /// <summary>
    /// Resolves the method ID from the object's raw class using the explicit JNI signature, builds
    /// a JNI argument array from obs and invokes the void method; the finally block frees the
    /// argument array even when the call throws.
    /// </summary>
    private static void CallJavaMethod(AndroidJavaObject javaObject, string methodName, string signature, object[] obs)
    {
        var methodId = AndroidJNIHelper.GetMethodID(javaObject.GetRawClass(), methodName, signature);
        var args = AndroidJNIHelper.CreateJNIArgArray(obs);
        try
        {
            AndroidJNI.CallVoidMethod(javaObject.GetRawObject(), methodId, args);
        }
        finally
        {
            AndroidJNIHelper.DeleteJNIArgArray(obs, args);
        }
    }

    /// <summary>
    /// Ignores the result, so loading in Start neither waits for nor depends on successful
    /// initialization.
    /// </summary>
    private static void OnSdkInitialized(bool success, string message)
    {
    }

    /// <summary>
    /// Unity runs Awake before Start, so initialization is requested before the first splash load.
    /// </summary>
    private void Awake()
    {
        Pangle.InitializeSDK(OnSdkInitialized, new CustomConfiguration
        {
            CanUseWifiState = false,
            MacAddress = "fake mac address"
        });
    }

    private void Start()
    {
        LoadSplashAd();
    }

    /// <summary>
    /// Requests a portrait 1080x1920 splash with a full-screen button and a popup before downloads,
    /// giving the listener the activity and Java manager so it can display the ad.
    /// </summary>
    public void LoadSplashAd()
    {
        string codeId = "YOUR_SPLASH_AD_CODE_ID";
        AdSlot adSlot = new AdSlot.Builder().
            SetCodeId(codeId).
            SetImageAcceptedSize(1080, 1920).
            SetSplashButtonType(SplashButtonType.FullScreen).
            SetDownloadType(DownloadType.DownloadTypePopup).
            Build();
        this.AdNative.LoadSplashAd(adSlot, new SplashAdListener(this, GetActivity(), GetSplashAdManager()), SPLASH_TIME_OUT);
    }

    /// <summary>
    /// Fetches the manager from the Java static getSplashAdManager on first use and caches it for
    /// later calls.
    /// </summary>
    public AndroidJavaObject GetSplashAdManager()
    {
        if (mSplashAdManager != null)
        {
            return mSplashAdManager;
        }
        AndroidJavaClass jcls = new AndroidJavaClass("com.fenvadex.android.SplashAdManager");
        mSplashAdManager = jcls.CallStatic<AndroidJavaObject>("getSplashAdManager");
        return mSplashAdManager;
    }

    /// <summary>
    /// Disposes any held video ad before requesting a new one, so at most one is kept in
    /// fullScreenVideoAd.
    /// </summary>
    public void LoadFullScreenVideoAd()
    {
        if (fullScreenVideoAd != null)
        {
            fullScreenVideoAd.Dispose();
            fullScreenVideoAd = null;
        }
        string codeId = "YOUR_FULL_SCREEN_VIDEO_AD_CODE_ID";
        AdSlot adSlot = new AdSlot.Builder().
            SetCodeId(codeId).
            SetSupportDeepLink(true).
            SetImageAcceptedSize(1080, 1920).
            SetOrientation(AdOrientation.Horizontal).
            SetDownloadType(DownloadType.DownloadTypeNoPopup).
            Build();
        this.AdNative.LoadFullScreenVideoAd(adSlot, new FullScreenVideoAdListener(this));
    }

    /// <summary>
    /// Stores and wires a loaded video ad; the overload that receives the cached ad shows it at
    /// once, so a load leads straight to display, while the parameterless overload and the express
    /// callback do nothing.
    /// </summary>
    class FullScreenVideoAdListener : IFullScreenVideoAdListener
    {
        private Ad ad;

        public FullScreenVideoAdListener(Ad ad)
        {
            this.ad = ad;
        }

        public void OnError(int code, string message) { }
        public void OnFullScreenVideoAdLoad(FullScreenVideoAd fullScreenVideoAd)
        {
            fullScreenVideoAd.GetMediaExtraInfo();
            fullScreenVideoAd.SetFullScreenVideoAdInteractionListener(new FullScreenAdInteractionListener(this.ad));
            fullScreenVideoAd.SetDownloadListener(new AppDownloadListener(this.ad));
            ad.fullScreenVideoAd = fullScreenVideoAd;
        }
        public void OnExpressFullScreenVideoAdLoad(ExpressFullScreenVideoAd ad) { }
        public void OnFullScreenVideoCached() { }
        public void OnFullScreenVideoCached(FullScreenVideoAd fullScreenVideoAd)
        {
            fullScreenVideoAd.ShowFullScreenVideoAd();
        }
    }

    /// <summary>
    /// On close, disposes and clears the stored video ad so the next LoadFullScreenVideoAd starts
    /// from an empty field.
    /// </summary>
    class FullScreenAdInteractionListener : IFullScreenVideoAdInteractionListener
    {
        private Ad ad;

        public FullScreenAdInteractionListener(Ad ad)
        {
            this.ad = ad;
        }

        public void OnAdShow() { }
        public void OnAdVideoBarClick() { }
        public void OnAdClose()
        {
            if (ad.fullScreenVideoAd != null)
            {
                ad.fullScreenVideoAd.Dispose();
                ad.fullScreenVideoAd = null;
            }
        }
        public void OnVideoComplete() { }
        public void OnVideoError() { }
        public void OnSkippedVideo() { }
    }
}
