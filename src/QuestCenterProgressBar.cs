/*
 * Extends the generic progress bar so the inner fill rectangle follows the outer fill's width,
 * inset by an offset on each side.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class QuestCenterProgressBar : ProgressBar
{
    [Space]
    [Header("QUEST PROGRESS BAR REFERENCES")]
    [SerializeField] RectTransform innerFill;
    [SerializeField] float _xOffset;

    protected override void SetProgressBar()
    {
        base.SetProgressBar();
        // Outer width is converted into the inner fill's local units and 2 × offset is subtracted:
        // fill width 200, scale 0.5 and offset 5 give 400 − 20 = 380.
        innerFill.sizeDelta = new Vector2(((fill.rect.width) / (innerFill.localScale.x)) - ((2 * _xOffset) / (innerFill.localScale.y)), innerFill.sizeDelta.y);
    }
}
