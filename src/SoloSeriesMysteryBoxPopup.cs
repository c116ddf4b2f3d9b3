/*
 * Plays a mystery box reward reveal. The caller passes the gift box's RectTransform, and the box
 * starts small at that spot, then flies and scales to a final anchor. An animator and a delayed
 * title fade then take over, while the reward value and art come from SoloSeriesManager and asset
 * references. A timer registered on show hides the popup after ANIM_TIME. Because the back button
 * is ignored, this class closes the popup through that timer path.
 */
using DG.Tweening;
using WellaLor;
using WELREREN;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SoloSeriesMysteryBoxPopup : PopupScreen
{
    #region Private Constant Variables

    private const float MULTIPLIER_TEXT_SHOW_DELAY = 1.2f;

    private const float DELAY_1 = 0.2f;
    private const float DELAY_2 = 0.3f;
    private const float DELAY_3 = 0.5f;

    private const int ANIM_TIME = 7;

    #endregion

    #region Inspector Variables

    [SerializeField] private RectTransform mysteryBoxRT;
    [SerializeField] private Animator animator;
    [SerializeField] private RectTransform mysteryBoxFinalRT;
    [SerializeField] private ParticleSystem _raysParticleSystem;
    [SerializeField] private ParticleSystem _coinStackBgRaysParticleSystem;

    [SerializeField] private CanvasGroup _panelCanvasGroup;
    [SerializeField] private CanvasGroup _titleAndDescriptionCanvasGroup;
    [SerializeField] private WELRERENText _rewardValue;
    [SerializeField] private WELRERENImage _coinStackArt;
    [SerializeField] private WELRERENImage _bgRaysArt;

    [Header("Asset Name References")]
    [SerializeField] private ZallaVan.AssetBundleReference<Sprite> _coinStackAssetBundleReference;
    [SerializeField] private ZallaVan.AssetBundleReference<Sprite> _bgRaysAssetBundleReference;

    #endregion

    #region Private Variables

    private RectTransform giftboxRectTransform;

    #endregion

    #region Public Callback
    public override BaseScreen Initialize(params object[] parameters)
    {
        // parameters[0] must be a RectTransform. Any other type makes the cast throw, and an empty
        // array throws before base.Initialize runs.
        giftboxRectTransform = (RectTransform)parameters[0];
        return base.Initialize(parameters);
    }

    public override void PostShow()
    {
        SetupMysteryBoxPosition();
        SetupRewardValueAndCoinStackImage();

        StartCoroutine(PlayIntroAndCoinBurstAnimation());
        // ANIM_TIME is added to the current timestamp to schedule AutoHidePopup, which sends the
        // continue event and then calls CheckHide.
        TimeManager.Instance.RegisterForTimeComplete(PSUtil.GetCurrentTimestamp() + ANIM_TIME, AutoHidePopup);

        SendTracking("view");
    }

    private void SetupRewardValueAndCoinStackImage()
    {
        _rewardValue.text = SoloSeriesManager.instance.GetRewardValue().ToString();
        _coinStackArt.sprite = _coinStackAssetBundleReference.GetAsset();
        _bgRaysArt.sprite = _bgRaysAssetBundleReference.GetAsset();
    }

    private void AutoHidePopup()
    {
        SendTracking("continue");

        CheckHide();
    }

    private void SetupMysteryBoxPosition()
    {
        // DELAY_1 also serves as the starting scale here, so the box begins at 0.2 of its size
        // before growing to the final anchor's scale.
        mysteryBoxRT.localScale = new Vector2(DELAY_1, DELAY_1);
        mysteryBoxRT.position = giftboxRectTransform.position;
    }

    private IEnumerator PlayIntroAndCoinBurstAnimation()
    {
        // Timeline from PostShow: particles start at 0 s, and the box moves and scales from 0.2 s
        // to 0.5 s. The animator is enabled at 0.5 s, and the title and description fade in from
        // 1.7 s to 2.2 s.
        _raysParticleSystem.Play();
        _coinStackBgRaysParticleSystem.Play();

        yield return new WaitForSeconds(DELAY_1);

        mysteryBoxRT.DOMove(mysteryBoxFinalRT.position, DELAY_2);
        mysteryBoxRT.DOScale(mysteryBoxFinalRT.localScale, DELAY_2);

        yield return new WaitForSeconds(DELAY_2);

        animator.enabled = true;

        yield return new WaitForSeconds(MULTIPLIER_TEXT_SHOW_DELAY);

        _titleAndDescriptionCanvasGroup.DOFade(1, 0.5f);
    }

    public override void OutroAnimation(Action outroCallback)
    {
        // The panel fades out over 0.3 seconds before the base outro starts, and the callback is
        // passed on to it.
        _panelCanvasGroup.DOFade(0, DELAY_2).OnComplete(() => base.OutroAnimation(outroCallback));
    }

    #endregion

    #region Public Callback

    public override void HardwareBackButtonPressed()
    {
        // do nothing
    }

    #endregion

    #region Private Callback

    private void SendTracking(string track_f = "")
    {
        Track.TrackCounter("dialog",
                           "",
                           "",
                           "mystery_box",
                           track_f,
                           "solo_level_screen",
                           "",
                           "",
                           "");
    }

    #endregion
}
