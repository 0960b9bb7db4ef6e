/*
 * Shows message popups through static calls on one scene instance. There are two kinds, a
 * one-button popup and a separate two-button popup, and each has its own canvas and raycaster.
 * Each show call sets the text, enables the canvas and raycaster, and rebinds the buttons. A click
 * then first hides that popup and then runs the caller's optional callback. An instance must have
 * run Awake before any static call.
 */
using DaburuTools.Utils;
using UnityEngine;
using UnityEngine.UI;

public class GeneralPopup : MonoBehaviour
{
    #region CONSTS and DEFAULTS

    /// <summary>
    /// Going over this limit only logs a warning, and the text is still set on the label, so a
    /// 130-character message warns but is not cut.
    /// </summary>
    private const int TEXT_LIMIT = 124;
    
    #endregion

    #region Singleton

    private static GeneralPopup _instance = null;

    /// <summary>
    /// The newest instance wins: an earlier one has its whole game object destroyed and this one
    /// takes its place.
    /// </summary>
    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        else if(_instance != this)
        {
            Destroy(_instance.gameObject);
            _instance = this;
        }
    }

    /// <summary>
    /// The check keeps a replaced instance from clearing the reference, since by the time its
    /// OnDestroy runs _instance already points to the newer one.
    /// </summary>
    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    #endregion
    
    #region Vars

    [SerializeField] private Canvas _generalPopupCanvas;
    [SerializeField] private GraphicRaycaster _generalPopupRaycaster;
    [SerializeField] private Text _generalPopupText;
    [SerializeField] private Button _generalPopupDismissBtn;
    [SerializeField] private Text _generalPopupDismissText;
    
    [SerializeField] private Canvas _gdpCanvas;
    [SerializeField] private GraphicRaycaster _gdpRaycaster;
    [SerializeField] private Text _gdpText;
    
    [SerializeField] private Text _gdpLeftBtnText;
    [SerializeField] private Text _gdpRightBtnText;
    
    [SerializeField] private Button _gdpLeftBtn;
    [SerializeField] private Button _gdpRightBtn;
    
    #endregion
    
    #region Public Methods
    
    public static void Popup(string inText, string inDismissBtnText, GenericVoidDelegate inOnDismiss = null)
    {
        // A call made while this popup is visible is dropped with a warning, keeping the first
        // text and callback.
        if (_instance._generalPopupCanvas.enabled)
        {
            Debug.LogWarning($"There is already a popup active: {_instance._generalPopupText.text}\nFailed to set text: {inText}");
            return;
        }

        if (inText.Length > TEXT_LIMIT)
        {
            Debug.LogWarning("Popup text size is over the limit");
        }

        _instance._generalPopupText.text = inText;
        _instance._generalPopupDismissText.text = inDismissBtnText;

        _instance._generalPopupCanvas.enabled = true;
        _instance._generalPopupRaycaster.enabled = true;
        
        // Clears listeners left from any earlier binding, so a click runs only this call's close
        // and callback.
        _instance._generalPopupDismissBtn.onClick.RemoveAllListeners();
        // Close is registered before the caller's action, so the popup is already hidden when that
        // action runs and the action can open a new popup.
        _instance._generalPopupDismissBtn.onClick.AddListener(_instance.ClosePopup);
        
        if (inOnDismiss != null)
        {
            _instance._generalPopupDismissBtn.onClick.AddListener(delegate { inOnDismiss(); });
        }
    }

    /// <summary>
    /// Only the message text is cleared, and the dismiss label keeps its last value. With its
    /// listeners removed, the button does nothing until the next Popup call binds it.
    /// </summary>
    private void ClosePopup()
    {
        Debug.Log("Closing popup");
        _instance._generalPopupText.text = string.Empty;

        _instance._generalPopupCanvas.enabled = false;
        _instance._generalPopupRaycaster.enabled = false;
        
        _instance._generalPopupDismissBtn.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Runs independently of Popup, so both popups can be visible at once. Only another DoublePopup
    /// call is refused while this one shows.
    /// </summary>
    public static void DoublePopup(string inText, string inLeftButtonText, string inRightButtonText, GenericVoidDelegate inOnLeftDismiss = null, GenericVoidDelegate inOnRightDismiss = null)
    {
        if (_instance._gdpCanvas.enabled)
        {
            Debug.LogWarning($"There is already a double popup active{_instance._gdpText.text}\nFailed to set text: {inText}");
            return;
        }

        if (inText.Length > TEXT_LIMIT)
        {
            Debug.LogWarning("Popup text size is over the limit");
        }

        _instance._gdpText.text = inText;
        _instance._gdpCanvas.enabled = true;
        _instance._gdpRaycaster.enabled = true;

        _instance._gdpLeftBtnText.text = inLeftButtonText;
        
        _instance._gdpLeftBtn.onClick.RemoveAllListeners();
        // Either button hides the popup before its own callback runs, matching the single popup.
        _instance._gdpLeftBtn.onClick.AddListener(_instance.CloseDoublePopup);

        if (inOnLeftDismiss != null)
        {
            _instance._gdpLeftBtn.onClick.AddListener(delegate { inOnLeftDismiss(); });
        }
        
        _instance._gdpRightBtnText.text = inRightButtonText;
        _instance._gdpRightBtn.onClick.RemoveAllListeners();
        _instance._gdpRightBtn.onClick.AddListener(_instance.CloseDoublePopup);

        if (inOnRightDismiss != null)
        {
            _instance._gdpRightBtn.onClick.AddListener(delegate { inOnRightDismiss(); });
        }
    }

    private void CloseDoublePopup()
    {
        Debug.Log("Closing double popup");
        _instance._gdpText.text = string.Empty;

        _instance._gdpCanvas.enabled = false;
        _instance._gdpRaycaster.enabled = false;
        
        // Both buttons are cleared, whichever one was clicked, so the other side's callback cannot
        // fire later.
        _instance._gdpLeftBtn.onClick.RemoveAllListeners();
        _instance._gdpRightBtn.onClick.RemoveAllListeners();
    }
    
    #endregion
}
