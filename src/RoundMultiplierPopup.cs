/*
 * Plays the intro for a round of a multiplayer game and then closes itself. It shows "ROUND n",
 * slides in the multiplier tiles with the current round's tile highlighted, flashes a circular
 * shine over that tile, and fades in the value text from the second round on. PostShow sets up the
 * UI, creates the sequence and starts a coroutine. The coroutine builds the timeline, waits for it
 * to finish and calls HardwareBackButtonPressed. CheckHide records when the animation was shown
 * and updates the board's progress bar. _mpGame.RoundNo is used as a zero-based index into the
 * tile array, so it must be smaller than the number of tiles.
 */
using System;
using System.Collections;
using System.Text;
using Coffee.UIExtensions;
using DG.Tweening;
using WELREREN;
using WellaLor;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.SceneManagement;


public class RoundMultiplierPopup : PopupScreen
{
    #region GAMEOBJECT_REFERENCES

    [Space]
    [Header("GAMEOBJECT REFERENCES")]

    [SerializeField]
    RoundMultiplierAnimUITile[] _roundMultiplierAnimUITiles;

    [SerializeField]
    RectTransform _animationPopupRT;

    [SerializeField]
    CanvasGroup _animationPopupCanvasGroup;

    [SerializeField]
    WELRERENText _valueText;

    [SerializeField]
    WELRERENText _roundNoText;

    [SerializeField]
    RectTransform _tilesContainerRT;

    [SerializeField]
    CanvasGroup _tilesContainerCanvasGroup;

    [SerializeField]
    RectTransform _tilesContainerStartPosRT;

    [SerializeField]
    WELRERENImage _circluarShineImage;

    [SerializeField]
    RectTransform _circularShineRT;

    #endregion

    #region VARIABLE_REFERENCES

    MultiPlayerGame _mpGame;

    Sequence _sequence;

    /// <summary>
    /// Target size delta for the popup: zero width and 384 height.
    /// </summary>
    readonly Vector2 ANIMATION_POUP_FINAL_SIZE = new Vector2(0.0f, 384.0f);
    readonly Vector3 CIRCULAR_SHINE_FINAL_SCALE = new Vector3(1.3f, 1.3f, 1.0f);

    #region ANIM_VALUES

    public const float FADE_MAX = 1.0f;
    const float FADE_MIN = 0.0f;

    const string ROUND_TEXT = "ROUND <size=128>%NUMBER%</size>";
    public const string NUMBER_KEY = "%NUMBER%";

    const float ROUND_NO_ANIM_TIME = 0.2f;
    const float ROUND_NO_FINAL_POS_Y = 202.0f;

    const float ANIMATION_POPUP_ANIM_TIME = 0.2f;

    const float TILE_CONTAINER_FINAL_POS_X = 0.0f;

    const float TILE_CONTAINER_ANIM_TIME = 0.5f;
    const float TILE_CONTAINER_CLOSE_ANIM_TIME = 0.1f;

    const float CIRCULAR_SHINE_ANIM_TIME = 0.2f;

    #region TIMING

    const float VALUE_TEXT_ANIM_START_TIME = 0.2f;

    const float VALUE_TEXT_ANIM_END_TIME = 0.1f;

    #endregion

    #endregion
    #endregion

    public override BaseScreen Initialize(params object[] parameters)
    {
        // Any other first parameter leaves _mpGame as it was, and every later step reads RoundNo
        // from it.
        if(parameters[0] is MultiPlayerGame)
        {
            _mpGame = (MultiPlayerGame)parameters[0];
        }

        return base.Initialize(parameters);
    }

    public override void PostShow()
    {
        base.PostShow();
        InitUI();
        _sequence = DOTween.Sequence();
        StartCoroutine(PlayIntroAnimation());
        SoundController.instance.PlayRoundMultiplierSound();
    }

    #region CONFIGURE UI

    private void InitUI()
    {
        SetRoundNoText();
        InitUITiles();
        ToggleValueText();
        // The tile container is reset to its start marker on each show, so it always slides from
        // there to local X 0.
        _tilesContainerRT.position = _tilesContainerStartPosRT.position;
    }

    private void SetRoundNoText()
    {
        StringBuilder stringBuilder = new StringBuilder(ROUND_TEXT);
        // RoundNo is zero-based, so RoundNo 0 is shown as "ROUND 1".
        int displayedRoundNumber = _mpGame.RoundNo + 1;
        stringBuilder.Replace(NUMBER_KEY, displayedRoundNumber.ToString());
        _roundNoText.text = stringBuilder.ToString();
    }

    private void InitUITiles()
    {
        for (int i = 0; i < _roundMultiplierAnimUITiles.Length; i++)
        {
            int roundNo = _mpGame.RoundNo;
            _roundMultiplierAnimUITiles[i].Init(i, roundNo);
        }
    }

    private void ToggleValueText()
    {
        // The value text appears only from the second round on, when RoundNo > 0.
        _valueText.gameObject.SetActive(_mpGame.RoundNo > 0);
    }

    #endregion

    #region INTRO_ANIMATION
    private IEnumerator PlayIntroAnimation()
    {
        // Timeline in seconds: the round text and popup appear from 0 to 0.3, the tiles slide in
        // from 0.25 to 0.75, the shine plays from 0.6 to 1.7, the value text fades in from 0.5,
        // and everything fades out from 1.7 to 2.0.
        _sequence.Insert(0.0f, _roundNoText.DOFade(FADE_MAX, ROUND_NO_ANIM_TIME));
        _sequence.Insert(0.1f, _roundNoText.transform.DOLocalMoveY(ROUND_NO_FINAL_POS_Y, ROUND_NO_ANIM_TIME));
        _sequence.Insert(0.1f, _animationPopupRT.DOSizeDelta(ANIMATION_POUP_FINAL_SIZE, ANIMATION_POPUP_ANIM_TIME));
        _sequence.Insert(0.1f, _animationPopupCanvasGroup.DOFade(FADE_MAX, ANIMATION_POPUP_ANIM_TIME));

        _sequence.Insert(0.25f, _tilesContainerRT.DOLocalMoveX(TILE_CONTAINER_FINAL_POS_X, TILE_CONTAINER_ANIM_TIME));
        _sequence.Insert(0.25f, _tilesContainerCanvasGroup.DOFade(FADE_MAX, TILE_CONTAINER_ANIM_TIME));
        // The tile's own sequence adds its 0.25 s offset, so the highlighted tile scales up at 0.5
        // s on this timeline and its second shine starts at 1.05 s.
        _sequence.InsertCallback(0.25f, AnimateTile);


        _sequence.InsertCallback(0.6f, ShowCircularShineEffect);
        _sequence.Insert(0.6f, _circluarShineImage.DOFade(FADE_MAX, CIRCULAR_SHINE_ANIM_TIME));
        _sequence.Insert(0.6f, _circularShineRT.transform.DOScale(CIRCULAR_SHINE_FINAL_SCALE, CIRCULAR_SHINE_ANIM_TIME));
        // The shine is deactivated at 1.7 s; the fade started after that affects an object that is
        // already hidden.
        _sequence.InsertCallback(1.7f, HideCircularShineEffect);

        _sequence.Insert(0.5f, _valueText.DOFade(FADE_MAX, VALUE_TEXT_ANIM_START_TIME));

        _sequence.Insert(1.7f, _roundNoText.DOFade(FADE_MIN, ROUND_NO_ANIM_TIME));
        _sequence.InsertCallback(1.7f, HideTile);

        // VECTOR3_ZERO converts to a Vector2 here, collapsing the popup to zero size.
        _sequence.Insert(1.8f, _animationPopupRT.DOSizeDelta(Constants.VECTOR3_ZERO, ANIMATION_POPUP_ANIM_TIME));
        _sequence.Insert(1.8f, _animationPopupCanvasGroup.DOFade(FADE_MIN, ANIMATION_POPUP_ANIM_TIME));
        _sequence.Insert(1.8f, _tilesContainerCanvasGroup.DOFade(FADE_MIN, TILE_CONTAINER_CLOSE_ANIM_TIME));
        _sequence.Insert(1.8f, _valueText.DOFade(FADE_MIN, TILE_CONTAINER_CLOSE_ANIM_TIME));

        // The last tweens start at 1.8 s and last 0.2 s, so the popup closes about 2.0 s after
        // showing unless a skip shortens it.
        yield return _sequence.WaitForCompletion();

        HardwareBackButtonPressed();
    }

    public override bool CheckHide()
    {
        // The timestamp is written on every hide, whether the animation finished or the popup was
        // closed another way.
        _mpGame.SetLastShownTimeStamp(MultiPlayerGame.TimeStamps.LastRoundMultiplierAnimationShownTs, PSUtil.GetCurrentTimestamp());
        // The board's round bar, held one round back while the intro was due, comes to the round shown.
        (StateMachine.StateMachineManager.Instance.MainGameBoard as GameboardScreen)?.UpdateMpProgressBar(true);
        return base.CheckHide();
    }
    #endregion

    #region ANIMATE
    private void AnimateTile()
    {
        // The highlighted tile is the one at index RoundNo, which matches the tile that Init
        // enlarged.
        var tileAnimation = _roundMultiplierAnimUITiles[_mpGame.RoundNo];
        tileAnimation.PlayHighlightAnimation();
    }

    private void HideTile()
    {
        var tileAnimation = _roundMultiplierAnimUITiles[_mpGame.RoundNo];
        tileAnimation.PlayTileHideAnimation();
    }

    private void ShowCircularShineEffect()
    {
        _circluarShineImage.gameObject.SetActive(true);
        // The shine is centred on the current round's tile by copying that tile's world position.
        _circularShineRT.transform.position = _roundMultiplierAnimUITiles[_mpGame.RoundNo].transform.position;
    }

    private void HideCircularShineEffect()
    {
        _circluarShineImage.gameObject.SetActive(false);
        _circluarShineImage.DOFade(FADE_MIN, CIRCULAR_SHINE_ANIM_TIME);
    }

    #endregion

    #region INTERACTION

    public void PopupTapped()
    {
        // A tap only raises the skip event; this popup does nothing else on tap.
        GameEvents.RaiseOnSkipSkippableActionsInCurrentSequence();
    }


    #endregion

    #region CLEANUP
    void OnDestroy()
    {
        // Killing the sequence and stopping coroutines prevents the waiting coroutine from calling
        // HardwareBackButtonPressed on a destroyed popup.
        _sequence.Kill();
        _sequence = null;
        StopAllCoroutines();
    }
    #endregion
}
