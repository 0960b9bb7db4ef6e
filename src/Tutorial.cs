/*
 * Steps through a sequence of sprites on a tutorial canvas with next and previous buttons, and
 * hides the ad banner while it is open when an ads manager is assigned. StartTutorial shows the
 * first image, Next and Previous move an index that also controls whether the previous button
 * shows, and stepping past the last image closes the tutorial.
 */
using UnityEngine;
using UnityEngine.UI;

public class Tutorial : MonoBehaviour
{
    [SerializeField] private Canvas _tutorialCanvas;
    [Space]
    [SerializeField] private Sprite[] _tutorialImages;
    [SerializeField] private Button _nextBtn;
    [SerializeField] private Button _prevBtn;
    [SerializeField] private Image _tutorialImage;
    [Space]
    [SerializeField] private GoogleAdsManager _adsManager;

    /// <summary>
    /// Holds -1 until StartTutorial runs; after that it indexes into _tutorialImages.
    /// </summary>
    private int _curTutImgIndex = -1;

    private void Awake()
    {
        _tutorialCanvas.enabled = false;

        _nextBtn.onClick.AddListener(Next);
        _prevBtn.onClick.AddListener(Previous);
    }

    public void StartTutorial()
    {
        if (_adsManager != null)
        {
            _adsManager.SetBannerVisible(false);
        }

        _tutorialCanvas.enabled = true;

        _curTutImgIndex = 0;
        SetTutorialImg();

        _nextBtn.gameObject.SetActive(true);
        _prevBtn.gameObject.SetActive(false);
    }

    private void EndTutorial()
    {
        _tutorialCanvas.enabled = false;

        if (_adsManager != null)
        {
            _adsManager.SetBannerVisible(true);
        }
    }

    private void SetTutorialImg()
    {
        _tutorialImage.sprite = _tutorialImages[_curTutImgIndex];
    }

    private void Next()
    {
        // Leaving image 0 is the only moment the previous button needs to appear.
        if (_curTutImgIndex == 0)
        {
            _prevBtn.gameObject.SetActive(true);
        }

        _curTutImgIndex++;
        if (_curTutImgIndex >= _tutorialImages.Length)
        {
            EndTutorial();
            return;
        }

        SetTutorialImg();
    }

    private void Previous()
    {
        _curTutImgIndex--;
        // Going back to index 0 leaves nothing earlier, so the previous button hides.
        if (_curTutImgIndex < 1)
        {
            _prevBtn.gameObject.SetActive(false);
        }

        if(_curTutImgIndex > -1)
        {
            SetTutorialImg();
        }
    }
}
