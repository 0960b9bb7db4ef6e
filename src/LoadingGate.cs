/*
 * Shows a loading canvas at startup, fills its bar, and hides it half a second later through a
 * DaburuTools DelayAction. It also listens for GameData's load-failure and outdated-version events
 * to show a retry panel or an update panel. The retry button hides its panel and raises
 * GameData.OnRetryDataLoad.
 */
using UnityEngine;
using UnityEngine.UI;

using DaburuTools;

public class LoadingGate : MonoBehaviour {
	#region Inspector Fields
	[SerializeField] private Canvas _canvas = null;
	[SerializeField] private RectTransform _loadingBarFill = null;
	[Header("Retry Canvas")]
	[SerializeField] private Canvas _retryCanvas = null;
	[SerializeField] private Button _retryBtn = null;
	[Header("Version Outdated Canvas")]
	[SerializeField] private Canvas _versionOutdatedPanel = null;
	[SerializeField] private Button _updateVersionBtn = null;
	#endregion //Inspector Fields

	private void Awake() {
		SetVisible(true);
		SetLoadingBarFill(0);
		SetRetryPanelVisible(false);
		SetVersionOutdatedPanelVisible(false);

		GameData.OnDataLoadFailed += OnDataLoadFailed;
		GameData.OnOutdatedVersionDetected += OnOutdatedVersionDetected;
		_retryBtn.onClick.AddListener(OnRetryBtnClicked);
		_updateVersionBtn.onClick.AddListener(OpenUpdateStoreLink);

		CompleteLoad();
	}

	private void SetVisible(bool inIsVisible) {
		_canvas.enabled = inIsVisible;
	}

	private void SetRetryPanelVisible(bool inIsVisible) {
		_retryCanvas.enabled = inIsVisible;
	}

	private void SetVersionOutdatedPanelVisible(bool inIsVisible) {
		_versionOutdatedPanel.enabled = inIsVisible;
	}

	/// <summary>
	/// Sets anchorMax.x, so the fill spans from its anchorMin.x to that fraction of the parent. For
	/// example, 0.5 puts the right edge at the parent's midpoint, and 1.7 is clamped to 1.
	/// </summary>
	private void SetLoadingBarFill(float inPercentage) {
		inPercentage = Mathf.Clamp01(inPercentage);
		Vector2 fillMax = _loadingBarFill.anchorMax;
		fillMax.x = inPercentage;
		_loadingBarFill.anchorMax = fillMax;
	}

	private void CompleteLoad() {
		SetLoadingBarFill(1);
		DelayAction completeAction = new DelayAction(0.5f);
		// Hiding is deferred so the full bar stays on screen for 0.5 seconds before the canvas
		// disappears.
		completeAction.OnActionFinish += delegate { SetVisible(false); };
		ActionHandler.RunAction(completeAction);
	}

	private void OnDataLoadFailed() {
		SetRetryPanelVisible(true);
	}

	private void OnOutdatedVersionDetected() {
		SetVersionOutdatedPanelVisible(true);
	}

	private void OnRetryBtnClicked() {
		SetRetryPanelVisible(false);
		// The null check avoids invoking a delegate with no handlers, which would throw.
		if (GameData.OnRetryDataLoad != null) GameData.OnRetryDataLoad();
	}

	private void OpenUpdateStoreLink() {
		Debug.Log("Open store link.");
	}
}
