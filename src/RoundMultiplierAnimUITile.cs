/*
 * One tile in the round-multiplier row, showing "x" and its 1-based multiplier. Init writes the
 * label and either enlarges it, for the tile of the current round, or moves it to a corner marker.
 * PlayHighlightAnimation runs a DOTween sequence that scales and fades the tile in and then fires
 * two UIShiny passes. PlayTileHideAnimation shrinks and dims the tile and returns the label to the
 * corner. Only the highlight sequence is kept in a field, and it is killed on destroy.
 */
using System;
using System.Text;
using DG.Tweening;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Coffee.UIExtensions;

public class RoundMultiplierAnimUITile : MonoBehaviour
{
    #region GAMEOBJECT_REFERENCES

    [Space]
    [Header("GAMEOBJECT REFERENCES")]

    [SerializeField]
    WELRERENText _multiplierText;

    [SerializeField]
    RectTransform _multiplierTextCornerPositionRT;

    [SerializeField]
    CanvasGroup _tileCanvasGroup;

    [SerializeField]
    UIShiny _uiShiny;

    #endregion

    #region VARIABLE REFERNCES

    /// <summary>
    /// %NUMBER% is replaced in Init with tileIndex + 1.
    /// </summary>
    const string MULTIPLIER_TEXT = "<size=65>x</size><size=98>%NUMBER%</size>";
    readonly Vector3 MULTIPLIER_SCALE_LARGE = new Vector3(1.8f, 1.8f, 1.0f);
    /// <summary>
    /// 0.5625 equals 0.75 × 0.75, so the hidden tile ends at three quarters of its highlighted
    /// scale TILE_FINAL_SCALE.
    /// </summary>
    readonly Vector3 TILE_ANIM_CLOSE_SCALE = new Vector3(0.5625f, 0.5625f, 1.0f);
    const float TILE_FINAL_SCALE = 0.75f;
    const float TILE_ANIM_TIME = 0.2f;
    const float TILE_ANIM_CLOSE_FADE_VALUE = 0.7f;

    #region TEXT_ANIM_VALUES

    const float MULTIPLIER_TEXT_ANIM_TIME = 0.2f;

    #endregion

    #region SHINE_1_ANIM_VALUES

    const float SHINE_ONE_ANIM_TIME = 0.2f;
    const float SHINE_ONE_EFFECT_FACTOR = 0.62f;
    const float SHINE_ONE_WIDTH = 1.0f;
    const float SHINE_ONE_BRIGHTNESS = 0.07f;
    const float SHINE_ONE_GLOSS = 0.53f;

    #endregion

    #region SHINE_2_ANIM_VALUES

    const float SHINE_TWO_ANIM_TIME = 0.5f;
    const float SHINE_TWO_EFFECT_FACTOR_START_VALUE = 1.0f;
    const float SHINE_TWO_EFFECT_FACTOR_END_VALUE = 0.0f;

    const float SHINE_TWO_WIDTH = 0.17f;
    const float SHINE_TWO_BRIGHTNESS = 0.07f;
    const float SHINE_TWO_ROTATION = -45;
    const float SHINE_TWO_SOFTNESS = 1.0f;
    const float SHINE_TWO_GLOSS = 1.0f;

    #endregion

    #region ANIM_TIMING

    /// <summary>
    /// Times are absolute within the tile's sequence. Scale and fade run from 0.25 s to 0.45 s,
    /// shine one starts at 0.35 s and shine two starts at 0.8 s.
    /// </summary>
    const float TILE_HIGHLIGHT_ANIM_START_TIME = 0.25f;

    const float TILE_HIGHLIGHT_SHINE_ONE_START_TIME = 0.35f;
    const float TILE_HIGHLIGHT_SHINE_TWO_START_TIME = 0.8f;



    #endregion

    #endregion


    Sequence sequence;

    public void Init(int tileIndex, int roundNo)
    {
        StringBuilder stringBuilder = new StringBuilder(MULTIPLIER_TEXT);
        // For example, tileIndex 2 gives "x3".
        stringBuilder.Replace("%NUMBER%", (tileIndex + 1).ToString());
        _multiplierText.text = stringBuilder.ToString();

        // roundNo is zero-based, like tileIndex. With RoundNo 1, the tile at index 1 (label "x2")
        // gets the large label and every other tile moves its label to the corner.
        if (tileIndex == roundNo)
        {
            _multiplierText.transform.localScale = MULTIPLIER_SCALE_LARGE;
        }
        else
        {
            // The world position is copied, so the label sits on the corner marker whatever its
            // parent's transform.
            _multiplierText.transform.position = _multiplierTextCornerPositionRT.position;
        }
    }

    #region ANIMATE

    public void PlayHighlightAnimation()
    {
        sequence = DOTween.Sequence();

        // Insert places each tween at an absolute time, so the scale and the fade run in parallel.
        sequence.Insert(TILE_HIGHLIGHT_ANIM_START_TIME, transform.DOScale(TILE_FINAL_SCALE, TILE_ANIM_TIME));
        sequence.Insert(TILE_HIGHLIGHT_ANIM_START_TIME, _tileCanvasGroup.DOFade(1.0f, TILE_ANIM_TIME));
        sequence.InsertCallback(TILE_HIGHLIGHT_SHINE_ONE_START_TIME, PlayShineOne);
        sequence.InsertCallback(TILE_HIGHLIGHT_SHINE_TWO_START_TIME, PlayShineTwo);
    }

    private void PlayShineOne()
    {
        // Each property tweens from 0 as a separate tween outside the stored sequence, all lasting
        // 0.2 s.
        DOTween.To(x => _uiShiny.effectFactor = x, 0.0f, SHINE_ONE_EFFECT_FACTOR, SHINE_ONE_ANIM_TIME);
        DOTween.To(x => _uiShiny.width = x, 0.0f, SHINE_ONE_WIDTH, SHINE_ONE_ANIM_TIME);
        DOTween.To(x => _uiShiny.brightness = x, 0.0f, SHINE_ONE_BRIGHTNESS, SHINE_ONE_ANIM_TIME);
        DOTween.To(x => _uiShiny.gloss = x, 0.0f, SHINE_ONE_GLOSS, SHINE_ONE_ANIM_TIME);
    }

    /*
     * These values are set here instead of having them set in inspector because material values are being changed in code which
     * can be seen in DOTween.To functions used right above this method and also in PlayShineTwo for next shine animation below.
     */
    private void PlayShineTwo()
    {
        _uiShiny.effectFactor = SHINE_TWO_EFFECT_FACTOR_START_VALUE;
        _uiShiny.width = SHINE_TWO_WIDTH;
        _uiShiny.rotation = SHINE_TWO_ROTATION;
        _uiShiny.softness = SHINE_TWO_SOFTNESS;
        _uiShiny.brightness = SHINE_TWO_BRIGHTNESS;
        _uiShiny.gloss = SHINE_TWO_GLOSS;

        // Only effectFactor is animated, sweeping from 1 to 0 over 0.5 s; the other values just
        // set stay fixed.
        DOTween.To(x => _uiShiny.effectFactor = x, SHINE_TWO_EFFECT_FACTOR_START_VALUE, SHINE_TWO_EFFECT_FACTOR_END_VALUE, SHINE_TWO_ANIM_TIME);
    }

    public void PlayTileHideAnimation()
    {
        // Each tween lasts 0.2 s and runs on its own, outside the stored sequence.
        transform.DOScale(TILE_ANIM_CLOSE_SCALE, TILE_ANIM_TIME);
        // A duration of 0 snaps the label back to unit scale, undoing the large scale that Init
        // gives the current round's tile.
        _multiplierText.transform.DOScale(Constants.VECTOR3_ONE, 0);
        _multiplierText.transform.DOLocalMove(_multiplierTextCornerPositionRT.localPosition, TILE_ANIM_TIME, false);
        _tileCanvasGroup.DOFade(TILE_ANIM_CLOSE_FADE_VALUE, TILE_ANIM_TIME);
    }

    #endregion

    #region CLEANUP

    void OnDestroy()
    {
        // Killing the sequence stops its pending shine callbacks from running on the destroyed
        // tile.
        sequence.Kill();
        sequence = null;
    }

    #endregion
}
