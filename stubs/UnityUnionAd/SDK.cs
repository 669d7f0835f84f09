// 广告 SDK（FenvaDex.Union）的替身：没有广告网络，每次加载立即给出空白的占位广告
using System.Collections.Generic;

namespace FenvaDex.Union {
    public static class SDK {
        public static AdNative CreateAdNative() => new AdNative();
        public static void RequestPermissionIfNecessary() { }
    }

    public sealed class Pangle : PangleBase {
        public static new void InitializeSDK(PangleInitializeCallBack callback, CustomConfiguration configuration) {
            // Calls back with success at once and ignores the configuration, where the real SDK
            // initializes first.
            callback(true, "initialized");
        }
    }

    public sealed class CustomConfiguration {
        public bool CanUseWifiState;
        public string MacAddress;
    }

    public sealed class AdNative {
        public static readonly List<FullScreenVideoAd> served = new List<FullScreenVideoAd>(); // 给出过的全屏视频广告

        public void LoadSplashAd(AdSlot adSlot, ISplashAdListener listener, int timeOut) {
            listener.OnSplashAdLoad(new BUSplashAd());
        }

        /// <summary>
        /// Ignores the slot and fires load, then cached, before returning, where the real SDK
        /// fetches the ad over the network first.
        /// </summary>
        public void LoadFullScreenVideoAd(AdSlot adSlot, IFullScreenVideoAdListener listener) {
            FullScreenVideoAd ad = new FullScreenVideoAd();
            served.Add(ad);
            listener.OnFullScreenVideoAdLoad(ad);
            listener.OnFullScreenVideoCached(ad);
        }
    }

    public enum SplashButtonType {
        FullScreen
    }

    public enum DownloadType {
        DownloadTypeNoPopup, DownloadTypePopup
    }

    public enum AdOrientation {
        Horizontal
    }

    public sealed class AdSlot {
        public string codeId { get; private set; }
        public bool supportDeepLink { get; private set; }
        public int imageWidth { get; private set; }
        public int imageHeight { get; private set; }
        public SplashButtonType splashButtonType { get; private set; }
        public DownloadType downloadType { get; private set; }
        public AdOrientation orientation { get; private set; }

        public sealed class Builder {
            private readonly AdSlot slot = new AdSlot();

            public Builder SetCodeId(string codeId) { slot.codeId = codeId; return this; }
            public Builder SetSupportDeepLink(bool support) { slot.supportDeepLink = support; return this; }
            public Builder SetImageAcceptedSize(int width, int height) { slot.imageWidth = width; slot.imageHeight = height; return this; }
            public Builder SetSplashButtonType(SplashButtonType type) { slot.splashButtonType = type; return this; }
            public Builder SetDownloadType(DownloadType type) { slot.downloadType = type; return this; }
            public Builder SetOrientation(AdOrientation orientation) { slot.orientation = orientation; return this; }
            public AdSlot Build() => slot;
        }
    }
}
