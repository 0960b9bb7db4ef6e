/*
 * Keeps one banner-ad manager alive across scene loads. The first instance subscribes to
 * GameData's all-data-loaded and no-ads events, and any later copy destroys itself. Once data has
 * loaded, ads start and a bottom banner is shown, unless ads were removed. A no-ads change or the
 * instance's destruction tears the banner down.
 */
using UnityEngine;

using GoogleMobileAds.Api;

public class GoogleAdsManager : MonoBehaviour {
	private static GoogleAdsManager _instance = null;

	private const string GOOGLE_TEST_BANNER = "ca-app-pub-3940256099942544/6300978111";

	private BannerView _bannerView = null;

	//Server data
	private string _serverAdAppID = string.Empty;
	private string _serverAdUnitMainBanner = string.Empty;

	private void Awake() {
		if (_instance == null) {
			_instance = this;
			DontDestroyOnLoad(gameObject);

			GameData.OnAllDataLoaded += Initialize;
			GameData.OnNoAdsValChanged += OnNoAdsValChanged;
		} else {
			if (_instance != this) {
				Destroy(gameObject);
			}
		}
	}

	private void OnDestroy() {
		// Only the registered instance unsubscribes, so destroying a duplicate leaves the live
		// instance's handlers attached.
		if (_instance == this) {
			_instance = null;
			GameData.OnAllDataLoaded -= Initialize;
			GameData.OnNoAdsValChanged -= OnNoAdsValChanged;

			DestroyBanner();
		}
	}

	private void Initialize() {
		// With ads removed, nothing is initialized and _bannerView stays null, so SetBannerVisible
		// does nothing.
		if (!GameData.IsAdsRemoved) {
			_serverAdAppID = GameData.AdAppID;
			_serverAdUnitMainBanner = GameData.AdMainBannerID;

			Debug.Log("Initializing mobile ads ");
			MobileAds.Initialize(_serverAdAppID);
			Debug.Log("Requesting banner");
			RequestBanner();
			Debug.Log("Initialized");
		}
	}

	private void RequestBanner() {
		_bannerView = new BannerView(_serverAdUnitMainBanner, AdSize.SmartBanner, AdPosition.Bottom);
		AdRequest adRequest = new AdRequest.Builder().Build();

		_bannerView.LoadAd(adRequest);
		_bannerView.Show();
	}

	private void DestroyBanner() {
		if (_bannerView != null) {
			_bannerView.Hide();
			_bannerView.Destroy();
			// Clearing the field makes later DestroyBanner and SetBannerVisible calls no-ops.
			_bannerView = null;
		}
	}

	private void OnNoAdsValChanged() {
		DestroyBanner();
	}

	public void SetBannerVisible(bool inIsVisible) {
		if (_bannerView == null) {
			return;
		}

		if (inIsVisible) {
			_bannerView.Show();
		} else {
			_bannerView.Hide();
		}
	}
}
