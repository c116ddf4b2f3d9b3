/*
 * Drives one progress checkpoint that swaps between an enabled and a disabled visual. Init swaps
 * them instantly, and the DOTween sequences end by calling Init, which leaves one of the two
 * objects active. The animations change the canvas group alphas, and ResetCheckPoint sets both
 * back to 1.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class BingoCheckPoint : MonoBehaviour
{
    #region GAMEOBJECT_REFERENCES

    [Space, Header("GAMEOBJECT REFERENCES")]

    [SerializeField]
    private GameObject _enableCheckPoint;
    [SerializeField]
    private GameObject _disableCheckPoint;

    #endregion

    #region ANIMATION_REFERENCES

    [Space, Header("ANIMATION REFERENCES")]

    [SerializeField]
    private CanvasGroup _enableCheckPointCanvasGroup;
    [SerializeField]
    private CanvasGroup _disableCheckPointCanvasGroup;
    [SerializeField]
    private Image _checkMarkImage;

    #endregion

    #region PROPERTIES

    public GameObject EnableCheckPoint
    {
        get
        {
            return _enableCheckPoint;
        }
    }

    #endregion

    #region FUNCTIONS

    /// <summary>
    /// Sets the two visuals to opposite states, so one and only one is active. The default leaves
    /// the checkpoint disabled.
    /// </summary>
    public void Init(bool checkPointEnabled = false)
    {
        _enableCheckPoint.SetActive(checkPointEnabled);
        _disableCheckPoint.SetActive(!checkPointEnabled);
    }

    public void PlayEnableAnimation()
    {
        Sequence checkPointAnimation = DG.Tweening.DOTween.Sequence();

        _enableCheckPoint.SetActive(true);
        _enableCheckPointCanvasGroup.alpha = 0;
        _disableCheckPointCanvasGroup.alpha = 0;

        checkPointAnimation.Append(_enableCheckPointCanvasGroup.DOFade(1, 0.5f));
        // Insert at time 0 runs the grow to scale 2 alongside the 0.5 s fade-in. The fill then
        // runs from 0.5 s to 1 s while the check mark shrinks to 1.575.
        checkPointAnimation.Insert(0, _checkMarkImage.transform.DOScale(2f, 0.5f));

        checkPointAnimation.Append(_checkMarkImage.DOFillAmount(1, 0.5f));
        checkPointAnimation.Insert(0.5f, _checkMarkImage.transform.DOScale(1.575f, 0.5f).OnKill(() =>
       {
           Init(true);
       }));
    }

    public void PlayDisableAnimation()
    {
        Sequence checkPointAnimation = DG.Tweening.DOTween.Sequence();

        _disableCheckPointCanvasGroup.alpha = 0;
        _disableCheckPoint.SetActive(true);

        checkPointAnimation.Append(_enableCheckPointCanvasGroup.DOFade(0, 0.1f));
        // Append returns the sequence, so OnKill belongs to the whole 0.3 s sequence (0.1 s
        // fade-out, then 0.2 s fade-in), and Init(false) then deactivates the enabled visual.
        checkPointAnimation.Append(_disableCheckPointCanvasGroup.DOFade(1, 0.2f)).OnKill(() =>
        {
            Init(false);
        });
    }

    public void ResetCheckPoint()
    {
        Init(false);
        _disableCheckPointCanvasGroup.alpha = 1;
        _enableCheckPointCanvasGroup.alpha = 1;
    }
    #endregion
}
