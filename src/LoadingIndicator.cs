/*
 * Keeps one loading spinner alive across scene loads, shown or hidden through the static
 * SetVisible, which switches a canvas and its raycaster together; the pivot spins while the canvas
 * is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingIndicator : MonoBehaviour
{
    #region Fields --------------------------------------------------------
    [SerializeField]
    private Canvas _loadingIndicatorCanvas = null;
    [SerializeField]
    private GraphicRaycaster _loadingIndicatorRaycaster = null;
    [SerializeField]
    private Transform _pivot = null;
    private System.DateTime _lastActivated;
    private const float ROTATION_SPEED = 500f;

    private static LoadingIndicator _instance = null;
    #endregion

    #region Methods -------------------------------------------------------

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);

            // Must follow the _instance assignment, since SetVisible works through _instance.
            SetVisible(false);
        }
        else if (_instance != this)
            Destroy(gameObject);
    }

    private void OnDestroy()
    {
        if (_instance == this)
            _instance = null;
    }

    private void Update()
    {
        if (_instance._loadingIndicatorCanvas.enabled)
            _pivot.Rotate(-Vector3.forward, ROTATION_SPEED * Time.deltaTime);
    }

    //
    //	public
    //

    public static void SetVisible(bool inVisible)
    {
        if (inVisible)
        {
            // Showing takes effect only if the spinner is hidden and the last change was over 100
            // ms ago, e.g. hidden at 0 ms and shown at 50 ms leaves it hidden.
            if (!_instance._loadingIndicatorCanvas.enabled
             && (System.DateTime.Now - _instance._lastActivated).TotalMilliseconds > 100)
                _instance._pivot.transform.localRotation = Quaternion.identity;
            else
                return;
        }
        
        // Hiding always applies; turning the raycaster off with the canvas stops the hidden
        // spinner from taking pointer input.
        _instance._loadingIndicatorCanvas.enabled = inVisible;
        _instance._loadingIndicatorRaycaster.enabled = inVisible;

        // Hiding also restarts the 100 ms window.
        _instance._lastActivated = System.DateTime.Now;
    }
    #endregion
}
