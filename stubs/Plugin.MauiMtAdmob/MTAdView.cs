// Stand-in for the Plugin.MauiMtAdmob banner view (an ad service, not served here): it loads nothing.
namespace Plugin.MauiMTAdmob.Controls
{
    public class MTAdView : ContentView
    {
        public string AdSize { get; set; } = "Standard";
        public string AdsId { get; set; } = "";

        public void LoadAd()
        {
        }
    }
}
