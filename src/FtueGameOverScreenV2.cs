/*
 * Plays the closing screen of the first-time flow. On show, it loads sprites from asset bundle
 * references, writes the gained-coin amount and saves a PlayerPrefs flag. IntroAnimation builds
 * one DOTween timeline that brings in the background halves, the result text with its shine, the
 * coin stack with rays and glow, the coin counter, and finally the owl dialogue. The timeline is
 * kept in a field so OnDestroy can kill it. The counter starts from 500 and the shown gain
 * subtracts the same 500, so both figures must change together.
 */
using Coffee.UIExtensions;
using DG.Tweening;
using ZallaVan;
using WellaLor;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FtueGameOverScreenV2 : PopupScreen
{
    [Space]
    [Header("GAMEOBJECT_REFERENCES")]
    [SerializeField]
    WELRERENImage bgImageLeft;
    [SerializeField]
    WELRERENImage bgImageRight;
    [SerializeField]
    WELRERENImage coinStackImage;
    [SerializeField]
    WELRERENImage rayImage1;
    [SerializeField]
    WELRERENImage rayImage2;
    [SerializeField]
    WELRERENImage owlImage;
    [SerializeField]
    CoinsCounter coinsCounter;
    [SerializeField]
    WELRERENText _coinsValueText;

    [Space]
    [Header("BG ANIMATION REFERENCES")]
    [SerializeField]
    RectTransform maskImageLeft;
    [SerializeField]
    RectTransform maskImageRight;

    [Space]
    [Header("RESULT TEXT ANIMATION REFERENCES")]
    [SerializeField]
    CanvasGroup gratificationTextCanvasGroup;
    [SerializeField]
    RectTransform shine;
    /// <summary>
    /// Local position the result text rises to from 2.15s, after popping in at the centre.
    /// </summary>
    static readonly Vector3 GRATIFICATION_TEXT_FINAL_POSITION = new Vector3(0, 647.5f, 0);

    [Space]
    [Header("COIN ANIMATION")]
    [SerializeField]
    CanvasGroup coinStackCanvasGroup;
    static readonly Vector3 COIN_STACK_INITIAL_SCALE = new Vector3(0.4f, 0.4f, 0);
    [SerializeField]
    CanvasGroup rays1CanvasGroup;
    [SerializeField]
    CanvasGroup rays2CanvasGroup;
    [SerializeField]
    GameObject starDust;
    [SerializeField]
    UIShiny coinStackShine;
    [SerializeField]
    GameObject glowAnimation;

    /// <summary>
    /// Full turn on Z. With RotateMode.FastBeyond360 over 18 seconds, each ray image makes one slow
    /// whole revolution instead of taking the zero-length shortest path.
    /// </summary>
    static readonly Vector3 RAYS_ROTATION_ANGLE = new Vector3(0, 0, 360);

    [Space]
    [Header("COIN COUNTER ANIMATION")]
    [SerializeField]
    CanvasGroup coinCounterCanvasGroup;
    [SerializeField]
    CanvasGroup coinValueCanvasGroup;

    [Space]
    [Header("DIALOGUE ANIMATION")]
    [SerializeField]
    RectTransform dialogueTextRectTransform;
    [SerializeField]
    RectTransform owlImageRectTransform;
    [SerializeField]
    CanvasGroup dialogueTextCanvasGroup;
    [SerializeField]
    CanvasGroup owlImageCanvasGroup;

    /// <summary>
    /// Resting scale of the owl. The owl grows to 1.1 times this and settles back on it.
    /// </summary>
    static readonly Vector3 OWL_IMAGE_SCALE = new Vector3(1.171875f, 1.171875f, 0);

    [Space]
    [Header("ASSET_BUNDLE_REFERENCES")]
    [SerializeField]
    AssetBundleReference<Sprite> bgImageBundleReference;
    [SerializeField]
    AssetBundleReference<Sprite> coinStackImageBundleReference;
    [SerializeField]
    AssetBundleReference<Sprite> rayImageBundleReference;
    [SerializeField]
    AssetBundleReference<Sprite> owlImageBundleReference;

    /// <summary>
    /// Local X the shine sweeps to across the result text between 1.15s and 2.15s.
    /// </summary>
    const float SHINE_OBJ_FINAL_POS_X = 1200;

    /// <summary>
    /// Intro timeline, created in IntroAnimation and killed in OnDestroy so no tween keeps driving
    /// this screen's objects once it is gone.
    /// </summary>
    Sequence _sequence;

    public override BaseScreen Initialize(params object[] parameters)
    {
        // The counter starts at 500 without animation. SetupUI subtracts the same 500 from the
        // free-coin grant, so the shown gain and the counter's start stay in step.
        coinsCounter.Init(500, false);

        return base.Initialize(parameters);
    }

    public override void PostShow()
    {
        base.PostShow();

        // Sprites and the gain text are filled after the base show. The flag is saved straight
        // away, so it is on disk even if the app closes during the animation.
        SetupUI();

        PlayerPrefs.SetInt("FTUE_GAME_OUTRO", 1);
        PlayerPrefs.Save();
    }

    public override void IntroAnimation()
    {
        // Every step uses an absolute time via Insert, so the order of the calls below does not
        // matter. The timeline ends at about 4.4s, when the owl settles at 4.15s plus 0.25s.
        _sequence = DOTween.Sequence();

        float delay = 0.5f;

        // Both mask halves are pushed off screen in opposite directions by a screen width. They
        // then slide back to an anchored position of zero together at 0.5s over 0.2s.
        maskImageLeft.transform.position = new Vector3(maskImageLeft.transform.position.x - Screen.width, maskImageLeft.transform.position.y + (Screen.width / 2));
        maskImageRight.transform.position = new Vector3(maskImageRight.transform.position.x + Screen.width, maskImageRight.transform.position.y - (Screen.width / 2));

        _sequence.Insert(delay, maskImageLeft.DOAnchorPos(Constants.VECTOR3_ZERO, 0.2f));
        _sequence.Insert(delay, maskImageRight.DOAnchorPos(Constants.VECTOR3_ZERO, 0.2f));


        // The result text starts hidden at the centre, at 1.8 times its scale. At 0.7s it appears
        // and shrinks to 0.8 over 0.2s, then returns to 1 at 1.0s, giving an overshoot pop.
        gratificationTextCanvasGroup.alpha = 0;

        Transform gratificationTextTransform = gratificationTextCanvasGroup.transform;

        gratificationTextTransform.localScale *= 1.8f;
        gratificationTextTransform.localPosition = Constants.VECTOR3_ZERO;

        _sequence.InsertCallback(0.7f, () => gratificationTextCanvasGroup.alpha = 1);
        _sequence.Insert(0.7f, gratificationTextTransform.DOScale(Constants.VECTOR3_ONE * 0.8f, 0.2f));
        _sequence.Insert(1, gratificationTextTransform.DOScale(Constants.VECTOR3_ONE, 0.15f));

        _sequence.InsertCallback(1.15f, () => shine.gameObject.SetActive(true));
        _sequence.Insert(1.15f, shine.transform.DOLocalMoveX(SHINE_OBJ_FINAL_POS_X, 1f));
        _sequence.Insert(2.15f, gratificationTextTransform.DOLocalMove(GRATIFICATION_TEXT_FINAL_POSITION, 0.5f).SetEase(Ease.OutBack));

        Transform coinStackTransform = coinStackImage.transform;
        // The current scale is captured so every later target is relative to it. The stack is
        // shrunk to 0.4 of it and hidden until 2.65s.
        Vector3 scale = coinStackTransform.localScale;
        coinStackTransform.localScale = scale * 0.4f;
        coinStackCanvasGroup.alpha = 0;

        _sequence.InsertCallback(2.65f, () =>
        {
            coinStackTransform.DOScaleX(scale.x * 1.19f, 0.25f);
            coinStackTransform.DOScaleY(scale.y * 1.2f, 0.25f);
            coinStackCanvasGroup.DOFade(1, 0.05f);
        });
        _sequence.Insert(2.65f, coinStackTransform.DOScaleX(scale.x * 1.19f, 0.25f));
        _sequence.Insert(2.65f, coinStackTransform.DOScaleY(scale.y * 1.2f, 0.25f));
        _sequence.Insert(2.65f, coinStackCanvasGroup.DOFade(1, 0.05f));
        // After growing to about 1.2 times the captured scale by 2.9s, the stack dips to 0.95 and
        // settles back at the captured scale by 3.25s.
        _sequence.Insert(2.9f, coinStackTransform.DOScale(scale * 0.95f, 0.2f));
        _sequence.Insert(3.1f, coinStackTransform.DOScale(scale, 0.15f));

        // Rays start hidden and fade in at 3.2s with the shine, glow and star dust. Both then spin
        // for 18 seconds, well past the other steps.
        rays1CanvasGroup.alpha = 0;
        rays2CanvasGroup.alpha = 0;

        _sequence.InsertCallback(3.2f, () =>
        {
            coinStackShine.Play();
            glowAnimation.SetActive(true);
            starDust.SetActive(true);
        });
        _sequence.Insert(3.2f, rays1CanvasGroup.DOFade(1, 0.1f));
        _sequence.Insert(3.2f, rays2CanvasGroup.DOFade(1, 0.1f));
        _sequence.Insert(3.2f, rayImage1.transform.DORotate(RAYS_ROTATION_ANGLE, 18, RotateMode.FastBeyond360));

        _sequence.Insert(3.2f, rayImage2.transform.DORotate(RAYS_ROTATION_ANGLE, 18, RotateMode.FastBeyond360));

        coinCounterCanvasGroup.alpha = 0;
        coinValueCanvasGroup.alpha = 0;

        // Counter and value fade in from 3.3s to 3.7s, and the economy refresh is raised at 3.7s,
        // once both are fully visible.
        _sequence.Insert(3.3f, coinCounterCanvasGroup.DOFade(1, 0.4f));
        _sequence.Insert(3.3f, coinValueCanvasGroup.DOFade(1, 0.4f));

        // Dialogue and owl start at zero scale and alpha. From 3.9s they fade in and grow to 1.1
        // times their resting scale, then shrink back to it from 4.15s.
        dialogueTextRectTransform.localScale = Vector3.zero;
        owlImageRectTransform.localScale = Vector3.zero;

        dialogueTextCanvasGroup.alpha = 0;
        owlImageCanvasGroup.alpha = 0;

        _sequence.InsertCallback(3.7f, () => CoinsCounter.RaiseOnRefreshEconomy(true, -1));
        _sequence.Insert(3.9f, dialogueTextCanvasGroup.DOFade(1, 0.25f));
        _sequence.Insert(3.9f, owlImageCanvasGroup.DOFade(1, 0.25f));

        _sequence.Insert(3.9f, dialogueTextRectTransform.DOScale(Vector3.one * 1.1f, 0.25f));
        _sequence.Insert(3.9f, owlImageRectTransform.DOScale(OWL_IMAGE_SCALE * 1.1f, 0.25f));
        _sequence.Insert(4.15f, dialogueTextRectTransform.DOScale(Vector3.one, 0.25f));
        _sequence.Insert(4.15f, owlImageRectTransform.DOScale(OWL_IMAGE_SCALE, 0.25f));
    }

    private void OnDestroy()
    {
        // Killed without completing, so tweens are not jumped to their end values on a destroyed
        // screen.
        _sequence.Kill(false);
    }

    void SetupUI()
    {
        // Both background halves share one sprite, as do both ray images.
        bgImageLeft.sprite = bgImageBundleReference.GetAsset();
        bgImageRight.sprite = bgImageBundleReference.GetAsset();
        coinStackImage.sprite = coinStackImageBundleReference.GetAsset();
        rayImage1.sprite = rayImageBundleReference.GetAsset();
        rayImage2.sprite = rayImageBundleReference.GetAsset();
        owlImage.sprite = owlImageBundleReference.GetAsset();

        // Gain is the free-coin grant for the current pricing experiment minus the counter's start
        // of 500. For a grant of 1500, the text shows 1000.
        int gainedCoin = RuntimeWrapper.FreeCoins[Experiments.IapPricing].coins - 500;
        _coinsValueText.text = gainedCoin.ToString();
    }
}
