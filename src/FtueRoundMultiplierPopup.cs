/*
 * Shows the between-rounds popup of the first-time flow. Initialize saves per-round progress flags
 * in PlayerPrefs. PostShow fills the round label, tiles and value text, then starts a coroutine
 * that fills one DOTween sequence and waits for it. The tile, highlight and shine steps all index
 * the tile array by the round number read once in Initialize. When the sequence completes, the
 * popup calls HardwareBackButtonPressed itself; a tap only raises the skip event.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using WellaLor;
using WELREREN;
using UnityEngine;

public class FtueRoundMultiplierPopup : PopupScreen
{
    /// <summary>
    /// Label template. %NUMBER% is replaced by the upcoming round number in SetRoundNoText.
    /// </summary>
    private const string ROUND_TEXT = "ROUND <size=128>%NUMBER%</size>";
    public const string NUMBER_KEY = "%NUMBER%";

    public const float FADE_MAX = 1;
    private const float FADE_MIN = 0;

    private const float ROUND_NO_ANIM_TIME = 0.2f;
    private const float ROUND_NO_FINAL_POS_Y = 202f;

    private const float ANIMATION_POPUP_ANIM_TIME = 0.2f;
    /// <summary>
    /// Target size delta of the popup panel. It grows to this and shrinks to zero on close.
    /// </summary>
    private readonly Vector2 ANIMATION_POUP_FINAL_SIZE = new Vector2(0, 384);

    private const float TILE_CONTAINER_FINAL_POS_X = 0;
    private const float TILE_CONTAINER_ANIM_TIME = 0.5f;
    private const float TILE_CONTAINER_CLOSE_ANIM_TIME = 0.1f;

    private const float CIRCULAR_SHINE_ANIM_TIME = 0.2f;
    private readonly Vector3 CIRCULAR_SHINE_FINAL_SCALE = new Vector3(1.3f, 1.3f, 1);

    private const float VALUE_TEXT_ANIM_START_TIME = 0.2f;
    private const float VALUE_TEXT_ANIM_END_TIME = 0.1f;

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

    Sequence _sequence;
    /// <summary>
    /// Read in Initialize and used as an index into the tile array, so it must be below that
    /// array's length before PostShow runs.
    /// </summary>
    int _currentRoundNo;

    public override BaseScreen Initialize(params object[] parameters)
    {
        _currentRoundNo = OnboardingFtueManager.GetCurrentRoundNumber();

        // Rounds 1 to 3 each write their own step flags. Any other round writes none, though Save
        // still runs.
        switch (_currentRoundNo)
        {
            case 1:
                PlayerPrefs.SetInt("STEP1_MOVE_PLAY", 1);
                PlayerPrefs.SetInt("STEP1_OPPONENT_MOVE_PLAY", 1);
                break;
            case 2:
                PlayerPrefs.SetInt("STEP2_SWAP", 1);
                PlayerPrefs.SetInt("STEP2_MOVE_PLAY", 1);
                PlayerPrefs.SetInt("STEP2_OPPONENT_MOVE_PLAY", 1);
                break;
            case 3:
                PlayerPrefs.SetInt("STEP3_LAST_MOVE", 1);
                PlayerPrefs.SetInt("STEP3_OPPONENT_MOVE", 1);
                break;
        }
        PlayerPrefs.Save();

        return base.Initialize(parameters);
    }

    public override void PostShow()
    {
        base.PostShow();

        InitUI();

        // Created before the coroutine starts, because PlayIntroAnimation inserts into this field.
        _sequence = DOTween.Sequence();

        StartCoroutine(PlayIntroAnimation());
        SoundController.instance.PlayRoundMultiplierSound();
    }

    private void InitUI()
    {
        SetRoundNoText();
        InitUITiles();
        ToggleValueText();

        // Tiles snap to the start marker's world position, so the DOLocalMoveX at 0.25s slides
        // them in from there.
        _tilesContainerRT.position = _tilesContainerStartPosRT.position;
    }

    private void SetRoundNoText()
    {
        StringBuilder sb = new StringBuilder(ROUND_TEXT);
        // The label shows the upcoming round: a current round of 2 gives ROUND <size=128>3</size>.
        int roundNo = _currentRoundNo + 1;
        sb.Replace(NUMBER_KEY, roundNo.ToString());
        _roundNoText.text = sb.ToString();
    }

    private void InitUITiles()
    {
        for (int i = 0; i < _roundMultiplierAnimUITiles.Length; i++)
        {
            int roundNo = _currentRoundNo;
            // Each tile gets its own index and the same current round.
            _roundMultiplierAnimUITiles[i].Init(i, roundNo);
        }
    }

    private void ToggleValueText()
    {
        // Value text is hidden on round 0 and shown on any later round.
        _valueText.gameObject.SetActive(_currentRoundNo > 0);
    }

    IEnumerator PlayIntroAnimation()
    {
        // The opening runs from 0 to 0.75s. The label fades and rises, the panel grows, tiles
        // slide in, the current tile highlights at 0.25s, the shine pops at 0.6s and the value
        // text fades in from 0.5s.
        _sequence.Insert(0, _roundNoText.DOFade(FADE_MAX, ROUND_NO_ANIM_TIME));
        _sequence.Insert(0.1f, _roundNoText.transform.DOLocalMoveY(ROUND_NO_FINAL_POS_Y, ROUND_NO_ANIM_TIME));

        _sequence.Insert(0.1f, _animationPopupRT.DOSizeDelta(ANIMATION_POUP_FINAL_SIZE, ANIMATION_POPUP_ANIM_TIME));
        _sequence.Insert(0.1f, _animationPopupCanvasGroup.DOFade(FADE_MAX, ANIMATION_POPUP_ANIM_TIME));

        _sequence.Insert(0.25f, _tilesContainerRT.DOLocalMoveX(TILE_CONTAINER_FINAL_POS_X, TILE_CONTAINER_ANIM_TIME));
        _sequence.Insert(0.25f, _tilesContainerCanvasGroup.DOFade(FADE_MAX, TILE_CONTAINER_ANIM_TIME));

        _sequence.InsertCallback(0.25f, AnimateTile);

        _sequence.InsertCallback(0.6f, ShowCircularShineEffect);
        _sequence.Insert(0.6f, _circluarShineImage.DOFade(FADE_MAX, CIRCULAR_SHINE_ANIM_TIME));
        _sequence.Insert(0.6f, _circularShineRT.transform.DOScale(CIRCULAR_SHINE_FINAL_SCALE, CIRCULAR_SHINE_ANIM_TIME));
        _sequence.InsertCallback(1.7f, HideCircularShineEffect);

        _sequence.Insert(0.5f, _valueText.DOFade(FADE_MAX, VALUE_TEXT_ANIM_START_TIME));

        // The closing starts at 1.7s: label fade, tile hide and shine removal. Panel, tiles and
        // value then fade from 1.8s, so the sequence ends at 2.0s.
        _sequence.Insert(1.7f, _roundNoText.DOFade(FADE_MIN, ROUND_NO_ANIM_TIME));
        _sequence.InsertCallback(1.7f, HideTile);
        _sequence.Insert(1.8f, _animationPopupRT.DOSizeDelta(Constants.VECTOR3_ZERO, ANIMATION_POPUP_ANIM_TIME));
        _sequence.Insert(1.8f, _animationPopupCanvasGroup.DOFade(FADE_MIN, ANIMATION_POPUP_ANIM_TIME));
        _sequence.Insert(1.8f, _tilesContainerCanvasGroup.DOFade(FADE_MIN, TILE_CONTAINER_CLOSE_ANIM_TIME));
        _sequence.Insert(1.8f, _valueText.DOFade(FADE_MIN, TILE_CONTAINER_CLOSE_ANIM_TIME));

        // Waits for the whole sequence, closing steps included, before leaving.
        yield return _sequence.WaitForCompletion();

        HardwareBackButtonPressed();
    }

    private void AnimateTile()
    {
        RoundMultiplierAnimUITile tile = _roundMultiplierAnimUITiles[_currentRoundNo];
        tile.PlayHighlightAnimation();
    }

    private void HideTile()
    {
        RoundMultiplierAnimUITile tile = _roundMultiplierAnimUITiles[_currentRoundNo];
        tile.PlayTileHideAnimation();
    }

    private void ShowCircularShineEffect()
    {
        _circluarShineImage.gameObject.SetActive(true);
        // The shine is centred on the current round's tile before it fades and scales up.
        _circularShineRT.transform.position = _roundMultiplierAnimUITiles[_currentRoundNo].transform.position;
    }

    private void HideCircularShineEffect()
    {
        _circluarShineImage.gameObject.SetActive(false);
        _circluarShineImage.DOFade(FADE_MIN, CIRCULAR_SHINE_ANIM_TIME);
    }

    public void PopupTapped()
    {
        // Does not close the popup; it only raises the skip event for the current sequence.
        GameEvents.RaiseOnSkipSkippableActionsInCurrentSequence();
    }

    private void OnDestroy()
    {
        // The sequence is killed without completing and the coroutine stopped, so the wait cannot
        // resume and call HardwareBackButtonPressed after destruction.
        _sequence.Kill(false);
        _sequence = null;
        StopAllCoroutines();
    }
}
