// Stand-in for Google Mobile Ads (GoogleMobileAds.Api), an ad service: a plain stand-in that serves
// no ads. Each call is logged with its ids, so a run shows the banner's life.
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string inAppId)
        {
            Debug.Log("MobileAds.Initialize: app " + inAppId);
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();

        public override string ToString()
        {
            return "SmartBanner";
        }
    }

    public enum AdPosition
    {
        Bottom
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class BannerView
    {
        private readonly string _adUnitId;

        public BannerView(string inAdUnitId, AdSize inAdSize, AdPosition inPosition)
        {
            _adUnitId = inAdUnitId;
            Debug.Log("BannerView created: unit " + inAdUnitId + ", " + inAdSize + ", " + inPosition);
        }

        public void LoadAd(AdRequest inRequest)
        {
            Debug.Log("BannerView.LoadAd: unit " + _adUnitId);
        }

        public void Show()
        {
            Debug.Log("BannerView.Show: unit " + _adUnitId);
        }

        public void Hide()
        {
            Debug.Log("BannerView.Hide: unit " + _adUnitId);
        }

        public void Destroy()
        {
            Debug.Log("BannerView.Destroy: unit " + _adUnitId);
        }
    }
}
