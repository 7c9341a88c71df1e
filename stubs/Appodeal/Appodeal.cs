// Stand-in for the Appodeal ads SDK (AppodealAds.Unity.Api.Appodeal): ads are always ready; nothing is shown or contacted.
// cache answers "loaded" and show answers shown, finished (videos) and closed, through the registered listeners.
using AppodealAds.Unity.Common;

namespace AppodealAds.Unity.Api
{
	public static class Appodeal
	{
		public const int INTERSTITIAL = 1;
		public const int REWARDED_VIDEO = 128;

		static IInterstitialAdListener interstitialListener;
		static IVideoAdListener videoListener;

		public static void initialize(string appKey)
		{
		}

		public static void setAutoCache(int adTypes, bool autoCache)
		{
		}

		public static void setInterstitialCallbacks(IInterstitialAdListener listener)
		{
			interstitialListener = listener;
		}

		public static void setVideoCallbacks(IVideoAdListener listener)
		{
			videoListener = listener;
		}

		public static void cache(int adTypes)
		{
			if ((adTypes & INTERSTITIAL) != 0 && interstitialListener != null)
			{
				interstitialListener.onInterstitialLoaded();
			}
			if ((adTypes & REWARDED_VIDEO) != 0 && videoListener != null)
			{
				videoListener.onVideoLoaded();
			}
		}

		public static void show(int adTypes)
		{
			if ((adTypes & INTERSTITIAL) != 0 && interstitialListener != null)
			{
				interstitialListener.onInterstitialShown();
				interstitialListener.onInterstitialClosed();
			}
			if ((adTypes & REWARDED_VIDEO) != 0 && videoListener != null)
			{
				videoListener.onVideoShown();
				videoListener.onVideoFinished();
				videoListener.onVideoClosed();
			}
		}
	}
}
