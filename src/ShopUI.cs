/*
 * Connects the shop screen's two buttons to the in-app purchase component and keeps their
 * visibility in line with saved game data. Awake wires the click handlers and subscribes to the
 * all-data-loaded event. It also refreshes at once, so the buttons are right whether or not the
 * data has already loaded.
 */
using UnityEngine;
using UnityEngine.UI;
using DaburuTools.Utils;

public class ShopUI : MonoBehaviour
{
    [SerializeField] private ShopIAP _shopIAP;
    [Header("UI")]
    [SerializeField] private Canvas _canvas;
    [SerializeField] private GraphicRaycaster _graphicRaycaster;
    [SerializeField] private Button _removeAdsBtn;
    [SerializeField] private Button _restorePurchasesBtn;

    private void Awake()
    {
        _removeAdsBtn.onClick.AddListener(OnRemoveAdsBtnClicked);
        _restorePurchasesBtn.onClick.AddListener(OnRestorePurchasesBtnClicked);

        GameData.OnAllDataLoaded += UpdateUI;
        UpdateUI();
    }

    public void SetShopUIVisible(bool inIsVisible)
    {
        // Canvas and raycaster are toggled together, so a hidden shop neither draws nor receives
        // clicks.
        _canvas.enabled = inIsVisible;
        _graphicRaycaster.enabled = inIsVisible;
    }

    private void UpdateUI()
    {
        _restorePurchasesBtn.gameObject.SetActive(false);

        if (GameData.IsAdsRemoved)
        {
            _removeAdsBtn.gameObject.SetActive(false);
        }
    }

    private void OnRemoveAdsBtnClicked()
    {
        Debug.Log("Remove Ads Btn Clicked.");
        if (GameData.IsAdsRemoved)
        {
            Debug.Log("Product No Ads already purchased.");
            return;
        }

        _shopIAP.BuyProductNoAds();
    }

    private void OnRestorePurchasesBtnClicked()
    {
        Debug.Log("Restore Purchases Btn Clicked.");
        _shopIAP.RestorePurchases();
    }
}
