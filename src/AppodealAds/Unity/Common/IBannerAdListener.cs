/*
 * Declares callbacks for a banner loading, failing to load, being shown and being clicked.
 */
namespace AppodealAds.Unity.Common
{
	public interface IBannerAdListener
	{
		void onBannerLoaded();

		void onBannerFailedToLoad();

		void onBannerShown();

		void onBannerClicked();
	}
}
