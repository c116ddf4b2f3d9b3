/*
 * Fades a quest prompt in over 0.1 seconds, with text chosen for daily goals or achievements. When
 * the fade-in finishes, HidePrompt fades it out after a one second delay and deactivates it. A
 * forced hide skips the delay.
 */
using DG.Tweening;
using WELREREN;
using TMPro;
using UnityEngine;

public class QuestPrompt : MonoBehaviour
{
    private const string DAILY_GOALS_PROMPT_TEXT = "New tasks each day. Complete them to claim rewards!";
    private const string ACHIEVEMENTS_PROMPT_TEXT = "Complete tasks to claim rewards";
    
    #region Constants
    private const float FADE_MAX = 1f;
    private const float FADE_MIN = 0f;
    private const float TIME_TO_FADE_MAX = 0.1f;
    private const float TIME_TO_FORCE_HIDE = 0f;
    private const float TIME_TO_HIDE = 1f;

    #endregion
    
    #region Variables
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] WELRERENText _questPromptText;
    [SerializeField] private CanvasGroup _questPromptCanvasGroup;
    
        
    private Tween _questPromptTween;
    #endregion
    
    #region Functions
    public void Init(bool isDailyQuestPrompt)
    {
        _questPromptTween = _questPromptCanvasGroup.DOFade(FADE_MAX, TIME_TO_FADE_MAX);
        _questPromptTween.OnComplete(() => { HidePrompt(); });
        _questPromptText.text = isDailyQuestPrompt ? DAILY_GOALS_PROMPT_TEXT : ACHIEVEMENTS_PROMPT_TEXT;
    }
    
    public void HidePrompt(bool forceHide = false)
    {
        // A normal hide is ignored while the fade-in still plays.
        if (_questPromptTween.IsPlaying() && !forceHide) return;
        // A forced hide uses a zero duration. A normal hide fades over one second after the
        // TIME_TO_HIDE delay.
        var fadeTime = forceHide ? FADE_MIN : FADE_MAX;
        _questPromptTween = _questPromptCanvasGroup.DOFade(FADE_MIN, fadeTime);
        if (!forceHide) _questPromptTween.SetDelay(TIME_TO_HIDE);
        _questPromptTween.OnComplete(() =>
        {
            gameObject.SetActive(false);
        });
    }

    void OnDisable()
    {
        // Stops any running fade so its completion callback does not fire on a disabled object.
        _questPromptTween.Kill();
        _questPromptTween = null;
    }
    
    #endregion
}
