/*
 * Shows a short help text that fades in over 0.1 s, waits, fades out and then destroys itself.
 * Init starts the fade-in, whose completion calls HidePrompt. The fade-out's completion
 * deactivates the object, which triggers OnDisable.
 */
using DG.Tweening;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class QuestPromptV2 : MonoBehaviour
{
	private const string DAILY_GOALS_PROMPT_TEXT = "New tasks each day\nComplete them to claim rewards!";
	private const string ACHIEVEMENTS_PROMPT_TEXT = "Complete tasks to claim rewards";

	private const float FADE_MAX = 1f;
	private const float FADE_MIN = 0f;
	private const float TIME_TO_FADE_MAX = 0.1f;
	private const float TIME_TO_FORCE_HIDE = 0f;
	private const float TIME_TO_HIDE = 1.5f;

	[Space]
	[Header("GAMEOBJECT REFERENCES")]
	[SerializeField]
	private WELRERENText _questPromptText;
	[SerializeField]
	private CanvasGroup _questPromptCanvasGroup;

	private Tween _questPromptTween;

	public void Init(bool isDailyQuestPrompt)
	{
		_questPromptTween = _questPromptCanvasGroup.DOFade(FADE_MAX, TIME_TO_FADE_MAX).OnComplete(() =>
		{
			HidePrompt();
		});

		_questPromptText.text = isDailyQuestPrompt ? DAILY_GOALS_PROMPT_TEXT : ACHIEVEMENTS_PROMPT_TEXT;

		gameObject.GetComponent<ContentSizeFitter>().enabled = true;
	}

	public void HidePrompt(bool forceHide = false)
	{
		// A normal hide is ignored while a tween is playing, so it cannot cut the fade-in short; a
		// forced hide always proceeds.
		if (_questPromptTween.IsPlaying() && !forceHide)
		{
			return;
		}

		float timeToHide = forceHide ? TIME_TO_FORCE_HIDE : TIME_TO_HIDE;
		_questPromptTween = _questPromptCanvasGroup.DOFade(FADE_MIN, timeToHide);
		
		if(!forceHide)
		{
			// A normal hide waits 1.5 s and then fades over another 1.5 s; a forced hide fades in
			// zero time.
			_questPromptTween.SetDelay(TIME_TO_HIDE);
		}

		_questPromptTween.OnComplete(()=> { gameObject.SetActive(false); });
	}

	private void OnDisable()
	{
		// Destroying on disable means each display uses a fresh instance, which
		// QuestPanelContainerV2 creates again.
		_questPromptTween.Kill();
		_questPromptTween = null;

		Destroy(gameObject);
	}
}
