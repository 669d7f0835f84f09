// 广告 SDK（FenvaDex.Union）的替身：回调接口，只声明项目里实现的回调
namespace FenvaDex.Union {
    public interface ISplashAdListener {
        void OnError(int code, string message);
        void OnSplashAdLoad(BUSplashAd ad);
        void OnTimeout();
    }

    public interface ISplashAdInteractionListener {
        void OnAdClicked(int type);
        void OnAdShow(int type);
        void OnAdSkip();
        void OnAdTimeOver();
        void OnAdClose();
    }

    public interface IAppDownloadListener {
        void OnIdle();
        void OnDownloadActive(long totalBytes, long currBytes, string fileName, string appName);
        void OnDownloadPaused(long totalBytes, long currBytes, string fileName, string appName);
        void OnDownloadFailed(long totalBytes, long currBytes, string fileName, string appName);
        void OnDownloadFinished(long totalBytes, string fileName, string appName);
        void OnInstalled(string fileName, string appName);
    }

    public interface IFullScreenVideoAdListener {
        void OnError(int code, string message);
        void OnFullScreenVideoAdLoad(FullScreenVideoAd ad);
        void OnExpressFullScreenVideoAdLoad(ExpressFullScreenVideoAd ad);
        void OnFullScreenVideoCached();
        void OnFullScreenVideoCached(FullScreenVideoAd ad);
    }

    public interface IFullScreenVideoAdInteractionListener {
        void OnAdShow();
        void OnAdVideoBarClick();
        void OnAdClose();
        void OnVideoComplete();
        void OnVideoError();
        void OnSkippedVideo();
    }

    public interface IDislikeInteractionListener { }
}
