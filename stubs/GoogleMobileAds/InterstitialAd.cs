// Stand-in for the Google Mobile Ads Unity plugin, which can't be had here: the game only names
// the interstitial ad type (AdMobPluginDemoScript's field) and shows no ad.
namespace GoogleMobileAds.Api
{
	public class InterstitialAd
	{
	}
}
