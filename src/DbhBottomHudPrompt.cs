/*
 * Sets a bottom-HUD prompt's text from the enum value and reports a view counter named after that
 * prompt, keyed to the current game id.
 */
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

public enum DBhBottomHudPromptType
{
    Stuck,
    WordReveal
}

public class DbhBottomHudPrompt : MonoBehaviour
{
    private const string STUCK_PROMPT_TEXT = "STUCK? Use Hint to reveal a letter";
    private const string WORD_REVEAL_PROMPT_TEXT = "Word revealed! Play to fill the row";

    [SerializeField] private WELRERENText _promptText;
    [SerializeField] private CanvasGroup _promptCanvasGroup;

    public void Init(DBhBottomHudPromptType promptType)
    {
        // Any value other than Stuck gets the word-reveal text.
        _promptText.text = promptType == DBhBottomHudPromptType.Stuck ? STUCK_PROMPT_TEXT : WORD_REVEAL_PROMPT_TEXT;
        // The tracked names differ from the enum names: WordReveal is reported as
        // hint_disabled_prompt and Stuck as use_hint_prompt.
        if (promptType == DBhBottomHudPromptType.WordReveal)
        {
            Track.TrackCounter("dialog", DbhDataManager.instance.DbhSpGame.GameId, "", "hint_disabled_prompt", "view");
        }
        else
        {
            Track.TrackCounter("dialog", DbhDataManager.instance.DbhSpGame.GameId, "", "use_hint_prompt", "view");
        }
    }
}
