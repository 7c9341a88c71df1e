// Stand-in for the Appodeal ads SDK (AppodealAds.Unity.Common listener interfaces): the interfaces the code implements.
// IBannerAdListener is the project's own (src/AppodealAds).
namespace AppodealAds.Unity.Common
{
	public interface IInterstitialAdListener
	{
		void onInterstitialLoaded();
		void onInterstitialShown();
		void onInterstitialClosed();
	}

	public interface IVideoAdListener
	{
		void onVideoLoaded();
		void onVideoShown();
		void onVideoFinished();
		void onVideoClosed();
	}
}
