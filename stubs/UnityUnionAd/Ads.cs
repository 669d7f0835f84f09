// 广告 SDK（FenvaDex.Union）的替身：空白的占位广告，不连广告网络
using System.Collections.Generic;
using UnityEngine;

namespace FenvaDex.Union {
    public sealed class BUSplashAd {
        public bool isDisposed { get; private set; }

        // 占位广告没有互动，也没有下载
        public void SetSplashInteractionListener(ISplashAdInteractionListener listener) { }
        public void SetDownloadListener(IAppDownloadListener listener) { }
        public int GetInteractionType() => 0;
        public AndroidJavaObject getCurrentSplshAd() => null; // 没有 Java 端的广告对象
        public void Dispose() { isDisposed = true; }
    }

    public sealed class FullScreenVideoAd {
        private IFullScreenVideoAdInteractionListener interactionListener;
        public bool isShown { get; private set; }
        public bool isDisposed { get; private set; }

        public Dictionary<string, object> GetMediaExtraInfo() => new Dictionary<string, object>();
        public void SetFullScreenVideoAdInteractionListener(IFullScreenVideoAdInteractionListener listener) { interactionListener = listener; }
        public void SetDownloadListener(IAppDownloadListener listener) { }

        // 播放占位视频：展示、播完、关闭
        public void ShowFullScreenVideoAd() {
            // All three callbacks run at once inside this call, in this fixed order, whereas a
            // real full-screen video reports them while it plays.
            interactionListener.OnAdShow();
            interactionListener.OnVideoComplete();
            interactionListener.OnAdClose();
            isShown = true;
        }

        public void Dispose() { isDisposed = true; }
    }

    public sealed class ExpressFullScreenVideoAd { }

    public sealed class DislikeInteractionCallback {
        public DislikeInteractionCallback(IDislikeInteractionListener listener) { }
    }
}
