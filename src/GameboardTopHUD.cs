using UnityEngine;

/// <summary>
/// The game board's top bar (player headers, scores, quest centre, chat and back buttons). It is
/// GameBoardTopHudV2 with the quest centre button position and the opponent's thinking animation.
/// </summary>
public class GameboardTopHUD : GameBoardTopHudV2
{
    public new static GameboardTopHUD Instance
    {
        get { return GameBoardTopHudV2.Instance as GameboardTopHUD; }
    }

    public Transform QuestCenterButtonTransform
    {
        get
        {
            GameboardTopHUDQuestCenterButton questCenterButton = GetComponentInChildren<GameboardTopHUDQuestCenterButton>(true);
            return questCenterButton != null ? questCenterButton.transform : null;
        }
    }

    /// <summary>
    /// Plays the dots of the opponent's thinking prompt on the bar, while the current game allows
    /// it.
    /// </summary>
    public static void RaiseOnPlayThinkingAnimation()
    {
        GameboardTopHUD hud = Instance;
        if (hud == null || hud.ThinkingUiRT == null || !MultiPlayerGame.CanShowThinkingAnimation())
        {
            return;
        }

        ThinkingPrompt thinkingPrompt = hud.ThinkingUiRT.GetComponent<ThinkingPrompt>();
        if (thinkingPrompt != null)
        {
            thinkingPrompt.PlayThinkingAnimation();
        }
    }
}
