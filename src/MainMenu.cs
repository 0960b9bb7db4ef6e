/*
 * Drives the main menu canvas and its credits page. Awake shows the main canvas and shop UI, hides
 * credits, and wires the tutorial, local-play and credits buttons. Entering play mode hides the
 * main canvas and hands over to XOManager. Opening credits hides the main menu and shop, and its
 * back button restores them.
 */
using UnityEngine;
using UnityEngine.UI;

using DaburuTools.Utils;

public class MainMenu : MonoBehaviour {
	[SerializeField] private Canvas _mainCanvas = null;

	[Header("Main menu")]
	[SerializeField] private Button _playLocalButton = null;
	[SerializeField] private Text _versionText = null;

	[SerializeField] private Button _tutorialBtn = null;
	[SerializeField] private Tutorial _tutorial = null;

	[SerializeField] private Canvas _creditsCanvas = null;
	[SerializeField] private Button _creditsBtn = null;
	[SerializeField] private Button _creditsBackBtn = null;

	[Space(5), Header("Misc")]
	[SerializeField] private XOManager _xoManager = null;
	[SerializeField] private ShopUI _shopUI = null;

	private void Awake() {
		_mainCanvas.enabled = true;
		_creditsCanvas.enabled = false;

		_tutorialBtn.onClick.AddListener(_tutorial.StartTutorial);
		_playLocalButton.onClick.AddListener(EnterPlayMode);
		_creditsBtn.onClick.AddListener(EnterCreditsPage);
		_creditsBackBtn.onClick.AddListener(ExitCreditsPage);

		_shopUI.SetShopUIVisible(true);
		_versionText.text = VersionClass.FullVersionStr;
	}

	private void Update() {
		// Opening credits disables the main canvas, so Escape does nothing while credits are
		// showing.
		if (Input.GetKeyDown(KeyCode.Escape) && _mainCanvas.enabled) {
			Application.Quit();
		}
	}

	private void GeneralPopupTest() {
		GeneralPopup.DoublePopup("This is a test", "Cancel", "Right", null, DoublePopupRightBtn);
	}

	private void DoublePopupRightBtn() {
		Debug.Log("Main Menu DoublePopupRightBtn called");
	}

	public void EnterMainMenu() {
		_mainCanvas.enabled = true;

		_shopUI.SetShopUIVisible(true);
	}

	public void DisableAllMenus() {
		_mainCanvas.enabled = false;

		_shopUI.SetShopUIVisible(false);
	}

	/* Private Fnctions */
	private void EnterPlayMode() {
		_mainCanvas.enabled = false;
		_xoManager.StartLocalPlayMode();
	}

	private void EnterCreditsPage() {
		_creditsCanvas.enabled = true;

		// DisableAllMenus touches only the main canvas and shop UI, so the credits canvas enabled
		// just above stays visible.
		DisableAllMenus();
	}

	private void ExitCreditsPage() {
		_creditsCanvas.enabled = false;
		// EnterMainMenu re-enables both the main canvas and the shop UI that DisableAllMenus
		// turned off.
		EnterMainMenu();
	}
}
