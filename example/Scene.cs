/*
 * Builds every object of the game in code. Each GameObject is made with its components, then a
 * chain of Set calls fills a component's serialized fields, named as strings, with objects made
 * before it. NewButton and NewText make child UI objects under a canvas, and every button carries
 * its own Text as its label. Objects are made in an order where anything a field names already
 * exists, which is why MainMenu is filled only after the tutorial, credits, game and shop objects.
 * The tile arrays share one index with Board's tile ids, and one ShopIAP, one Board and one
 * XOManager are handed to several components, so they all work on the same store and the same
 * board.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;

/// <summary>
/// Builds the game's scene in code, as the scene file would: every component of the game, the
/// canvases, buttons, texts and images that their serialized fields name, with those fields set
/// before Awake. The tutorial's sprites are blank placeholders.
/// </summary>
public static class Scene
{
    public static void Build()
    {
        // NetworkHelper, ShopIAP and GameData sit on one object, so the GetComponent calls below
        // find the very instances that GameData's fields point to.
        GameObject gameDataObject = new GameObject("GameData", typeof(NetworkHelper), typeof(ShopIAP), typeof(GameData));
        gameDataObject.GetComponent<GameData>()
            .Set("_networkHelper", gameDataObject.GetComponent<NetworkHelper>())
            .Set("_shopIAP", gameDataObject.GetComponent<ShopIAP>());
        // Only the tutorial's _adsManager field refers to this ads manager.
        GoogleAdsManager adsManager = new GameObject("GoogleAdsManager", typeof(GoogleAdsManager)).GetComponent<GoogleAdsManager>();

        GameObject mainCanvas = new GameObject("MainMenu", typeof(Canvas), typeof(MainMenu));
        // The version text starts empty.
        Text versionText = NewText("Version", mainCanvas, string.Empty);
        Button playButton = NewButton("Play", mainCanvas);
        Button tutorialButton = NewButton("Tutorial", mainCanvas);
        Button creditsButton = NewButton("Credits", mainCanvas);

        // The ShopIAP given to the shop is the one on the GameData object, so the shop buttons and
        // GameData use a single store listener.
        GameObject shopCanvas = new GameObject("Shop", typeof(Canvas), typeof(GraphicRaycaster), typeof(ShopUI));
        shopCanvas.GetComponent<ShopUI>()
            .Set("_shopIAP", gameDataObject.GetComponent<ShopIAP>())
            .Set("_canvas", shopCanvas.GetComponent<Canvas>())
            .Set("_graphicRaycaster", shopCanvas.GetComponent<GraphicRaycaster>())
            .Set("_removeAdsBtn", NewButton("RemoveAds", shopCanvas))
            .Set("_restorePurchasesBtn", NewButton("RestorePurchases", shopCanvas));

        GameObject tutorialCanvas = new GameObject("Tutorial", typeof(Canvas), typeof(Tutorial));
        // The slide image is parented under the tutorial canvas, and the Tutorial gets it through
        // _tutorialImage.
        Image tutorialImage = new GameObject("Slide", typeof(Image)).GetComponent<Image>();
        tutorialImage.transform.SetParent(tutorialCanvas.transform);
        tutorialCanvas.GetComponent<Tutorial>()
            .Set("_tutorialCanvas", tutorialCanvas.GetComponent<Canvas>())
            .Set("_tutorialImages", new Sprite[] { new Sprite("slide 1 (blank placeholder)"), new Sprite("slide 2 (blank placeholder)"), new Sprite("slide 3 (blank placeholder)") })
            .Set("_prevBtn", NewButton("Prev", tutorialCanvas))
            .Set("_nextBtn", NewButton("Next", tutorialCanvas))
            .Set("_tutorialImage", tutorialImage)
            .Set("_adsManager", adsManager);

        // The credits canvas has no script of its own; MainMenu reaches it only through
        // _creditsCanvas, _creditsBtn and _creditsBackBtn.
        GameObject creditsCanvas = new GameObject("Credits", typeof(Canvas));
        NewText("CreditsText", creditsCanvas, "Credits: thanks for playing!");
        Button creditsBackButton = NewButton("Back", creditsCanvas);

        // XOManager and XOLocalManager share the game canvas, while the tiles live on a separate
        // board canvas that XOManager gets as _boardCanvasPanel.
        GameObject gameCanvas = new GameObject("Game", typeof(Canvas), typeof(XOManager), typeof(XOLocalManager));
        Button backButton = NewButton("Back", gameCanvas);
        GameObject boardCanvas = new GameObject("Board", typeof(Canvas), typeof(Board), typeof(BoardUIManager));
        Text currentPlayerText = NewText("CurrentPlayer", boardCanvas, string.Empty);
        // Each array holds SIZE * SIZE entries, 9 for SIZE 3, and index i is Board's tile id y *
        // SIZE + x; for example, Tile5 is x = 2, y = 1.
        Button[] tileButtons = new Button[Board.SIZE * Board.SIZE];
        Text[] tileTexts = new Text[tileButtons.Length];
        Image[] tileImages = new Image[tileButtons.Length];
        for (int i = 0; i < tileButtons.Length; i++)
        {
            tileButtons[i] = NewButton("Tile" + i, boardCanvas);
            // The tile's label is the Text that NewButton put on the button's own object, so Board
            // writes each tile's mark onto its button.
            tileTexts[i] = tileButtons[i].GetComponent<Text>();
            // The image goes on the same button object, and these images are handed to
            // XOLocalManager as _xoUIObjects in tile order.
            tileImages[i] = tileButtons[i].gameObject.AddComponent<Image>();
        }
        Text resultText = NewText("Result", boardCanvas, string.Empty);

        // XOManager is fetched once because Board, MainMenu and the back button's listener all
        // need this same instance.
        XOManager xoManager = gameCanvas.GetComponent<XOManager>();
        gameCanvas.GetComponent<XOLocalManager>()
            .Set("_replayButton", NewButton("Replay", gameCanvas))
            .Set("_refreshButton", NewButton("Refresh", gameCanvas))
            .Set("_boardUIManager", boardCanvas.GetComponent<BoardUIManager>())
            .Set("_board", boardCanvas.GetComponent<Board>())
            .Set("_xoUIObjects", tileImages);
        // XOManager gets the Board that the board canvas carries, the same one given to
        // XOLocalManager and BoardUIManager.
        xoManager
            .Set("_gameCanvas", gameCanvas.GetComponent<Canvas>())
            .Set("_boardCanvasPanel", boardCanvas.GetComponent<Canvas>())
            .Set("_board", boardCanvas.GetComponent<Board>())
            .Set("_xoLocalManager", gameCanvas.GetComponent<XOLocalManager>())
            .Set("_mainMenu", mainCanvas.GetComponent<MainMenu>());
        // The back button's inspector event.
        backButton.onClick.AddListener(xoManager.ExitBoard);
        // Board.Awake indexes _tileButtons and _tileTexts with every tile id, so both arrays must
        // hold SIZE * SIZE entries.
        boardCanvas.GetComponent<Board>()
            .Set("_xoManager", xoManager)
            .Set("_tileButtons", tileButtons)
            .Set("_tileTexts", tileTexts);
        // BoardUIManager gets the same Board, so its stalemate step clears the mark on the board
        // that the game plays on.
        boardCanvas.GetComponent<BoardUIManager>()
            .Set("_board", boardCanvas.GetComponent<Board>())
            .Set("_currentPlayerText", currentPlayerText)
            .Set("_resultText", resultText);

        // MainMenu is filled last among the game's canvases because it names the tutorial, the
        // credits canvas, XOManager and the shop, all of which must already exist.
        mainCanvas.GetComponent<MainMenu>()
            .Set("_mainCanvas", mainCanvas.GetComponent<Canvas>())
            .Set("_playLocalButton", playButton)
            .Set("_versionText", versionText)
            .Set("_tutorialBtn", tutorialButton)
            .Set("_tutorial", tutorialCanvas.GetComponent<Tutorial>())
            .Set("_creditsCanvas", creditsCanvas.GetComponent<Canvas>())
            .Set("_creditsBtn", creditsButton)
            .Set("_creditsBackBtn", creditsBackButton)
            .Set("_xoManager", xoManager)
            .Set("_shopUI", shopCanvas.GetComponent<ShopUI>());

        GameObject gateCanvas = new GameObject("LoadingGate", typeof(Canvas), typeof(LoadingGate));
        NewText("LoadingText", gateCanvas, "Loading...");
        RectTransform loadingBarFill = new GameObject("LoadingBarFill", typeof(RectTransform), typeof(Image)).GetComponent<RectTransform>();
        loadingBarFill.SetParent(gateCanvas.transform);
        // The retry and version-outdated panels are separate canvases whose only link is the
        // LoadingGate fields set below.
        GameObject retryCanvas = new GameObject("RetryPanel", typeof(Canvas));
        NewText("RetryText", retryCanvas, "The game's data could not be loaded.");
        GameObject versionOutdatedCanvas = new GameObject("VersionOutdatedPanel", typeof(Canvas));
        NewText("VersionOutdatedText", versionOutdatedCanvas, "This version is outdated. Please update the game.");
        gateCanvas.GetComponent<LoadingGate>()
            .Set("_canvas", gateCanvas.GetComponent<Canvas>())
            .Set("_loadingBarFill", loadingBarFill)
            .Set("_retryCanvas", retryCanvas.GetComponent<Canvas>())
            .Set("_retryBtn", NewButton("Retry", retryCanvas))
            .Set("_versionOutdatedPanel", versionOutdatedCanvas.GetComponent<Canvas>())
            .Set("_updateVersionBtn", NewButton("Update", versionOutdatedCanvas));

        GameObject indicatorCanvas = new GameObject("LoadingIndicator", typeof(Canvas), typeof(GraphicRaycaster), typeof(LoadingIndicator));
        // The spinner object's transform becomes LoadingIndicator's _pivot.
        GameObject pivot = new GameObject("Spinner", typeof(Image));
        pivot.GetComponent<Image>().sprite = new Sprite("spinner (blank placeholder)");
        pivot.transform.SetParent(indicatorCanvas.transform);
        indicatorCanvas.GetComponent<LoadingIndicator>()
            .Set("_loadingIndicatorCanvas", indicatorCanvas.GetComponent<Canvas>())
            .Set("_loadingIndicatorRaycaster", indicatorCanvas.GetComponent<GraphicRaycaster>())
            .Set("_pivot", pivot.transform);

        // The scene file keeps both popup canvases disabled: GeneralPopup never hides them itself.
        GameObject popupCanvas = new GameObject("Popup", typeof(Canvas), typeof(GraphicRaycaster), typeof(GeneralPopup));
        popupCanvas.GetComponent<Canvas>().enabled = false;
        Text popupText = NewText("PopupText", popupCanvas, string.Empty);
        Button dismissButton = NewButton("Dismiss", popupCanvas);
        // The double popup has no GeneralPopup of its own; the one on the Popup canvas drives both
        // canvases through its _gdp fields.
        GameObject doublePopupCanvas = new GameObject("DoublePopup", typeof(Canvas), typeof(GraphicRaycaster));
        doublePopupCanvas.GetComponent<Canvas>().enabled = false;
        Text doublePopupText = NewText("DoublePopupText", doublePopupCanvas, string.Empty);
        Button leftButton = NewButton("Left", doublePopupCanvas);
        Button rightButton = NewButton("Right", doublePopupCanvas);
        // The dismiss, left and right label fields take each button's own Text, the one NewButton
        // put on the button's object.
        popupCanvas.GetComponent<GeneralPopup>()
            .Set("_generalPopupCanvas", popupCanvas.GetComponent<Canvas>())
            .Set("_generalPopupRaycaster", popupCanvas.GetComponent<GraphicRaycaster>())
            .Set("_generalPopupText", popupText)
            .Set("_generalPopupDismissBtn", dismissButton)
            .Set("_generalPopupDismissText", dismissButton.GetComponent<Text>())
            .Set("_gdpCanvas", doublePopupCanvas.GetComponent<Canvas>())
            .Set("_gdpRaycaster", doublePopupCanvas.GetComponent<GraphicRaycaster>())
            .Set("_gdpText", doublePopupText)
            .Set("_gdpLeftBtnText", leftButton.GetComponent<Text>())
            .Set("_gdpRightBtnText", rightButton.GetComponent<Text>())
            .Set("_gdpLeftBtn", leftButton)
            .Set("_gdpRightBtn", rightButton);
    }

    /// <summary>
    /// A button with its label on the same object; the label starts empty.
    /// </summary>
    private static Button NewButton(string inName, GameObject inParent)
    {
        // Button and Text share one object, so GetComponent<Text>() on a button's object returns
        // its label.
        GameObject button = new GameObject(inName, typeof(Button), typeof(Text));
        button.transform.SetParent(inParent.transform);
        return button.GetComponent<Button>();
    }

    private static Text NewText(string inName, GameObject inParent, string inText)
    {
        // The text is set before the object is parented; NewButton, by contrast, leaves its label
        // empty.
        Text text = new GameObject(inName, typeof(Text)).GetComponent<Text>();
        text.text = inText;
        text.transform.SetParent(inParent.transform);
        return text;
    }
}
