using WELREREN;
using System.Collections;
using UnityEngine;

/// <summary>
/// Horizontal bar whose fill width is set from a percentage of the background width.
/// </summary>
public class ProgressBar : MonoBehaviour
{
    #region variables

    //*********************REFRENCES TO GAME OBJECTS**********************

    [Space]
    [Header("GAMEOBJECT REFERENCES")]

    [SerializeField]
    protected RectTransform fill;
    [SerializeField]
    protected RectTransform background;
    /// <summary>
    /// Percentage from 0 to 100, not a fraction.
    /// </summary>
    [SerializeField]
    [Range(0, 100)]
    protected float fillAmount;
    [SerializeField]
    private bool _useFillOffset;
    [SerializeField]
    private float _offSetYMin;
    [SerializeField]
    private float _offSetYMax;
    [SerializeField]
    private float _offSetX;

    /// <summary>
    /// Sets the stored value without redrawing; call SetFillAmount to update the visuals.
    /// </summary>
    public float finalFillAmount
    {
        set
        {
            fillAmount = value;
        }
        get
        {
            return fillAmount;
        }
    }

    #endregion variables

    #region public methods

    /// <summary>
    /// Sets the Fill Amount in the Progress Bar
    /// </summary>
    /// <param name="value">Fill Amount, Value between 0-100</param>
    public void SetFillAmount(float value)
    {
        // Values above 100 are logged and clamped to 100; negative values are passed through
        // unchanged.
        if (value <= 100)
        {
            fillAmount = value;
        }
        else
        {
            PSGameUtil.LoggerError("ProgressBar", "SetFillAmount", "Please check the value which is being getting passed.");
            fillAmount = 100;
        }

        SetProgressBar();
    }


    protected virtual void SetProgressBar()
    {
        float backgroundWidth = background.sizeDelta.x;
        // Example: a 400-wide background at 25 fills 100, minus twice the X offset divided by the
        // Y scale.
        float width = backgroundWidth * (fillAmount/100);
        fill.sizeDelta = new Vector2(width - 2 * _offSetX/background.localScale.y, background.sizeDelta.y); //Do not adjust it down. Will cause inconsitent width
        float minValue = 0;
        float maxValue = 0;
        if (_useFillOffset) {
            // Offsets are divided by the background's Y scale so they keep the same visual size
            // when the bar is scaled.
            minValue = _offSetYMin / background.localScale.y;
            maxValue = -1 * _offSetYMax / background.localScale.y;
        }
        fill.offsetMin = new Vector2(fill.offsetMin.x, minValue);
        fill.offsetMax = new Vector2(fill.offsetMax.x, maxValue);
    }

    /// <summary>
    /// A coroutine to play the animation of progress bar when a value is set for it
    /// </summary>
    /// <param name="finalFillAmount">it is the Fill amount for the progress bar after the animation, valid range is 0-100</param>
    /// <param name="duration">Time taken in game for the fill amount to reach final fill amount</param>
    /// <returns>IEnumerator</returns>
    public IEnumerator PlayFillAnimation(float finalFillAmount, float duration)
    {
        // The animation starts from the current value, so calling it again mid-animation continues
        // from where the bar is.
        var currentFillAmount = fillAmount;

        for (float timer = 0; timer < duration; timer += Time.deltaTime)
        {
            float progress = timer / duration;
            float fillLerpValue = Mathf.Lerp(currentFillAmount, finalFillAmount, progress);
            SetFillAmount(fillLerpValue);
            yield return null;
        }

        // The loop can end before reaching progress 1, so the final value is set exactly here.
        SetFillAmount(finalFillAmount);
        yield return new WaitForEndOfFrame();
    }

    #endregion public methods
}
