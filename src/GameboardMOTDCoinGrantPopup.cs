/*
 * Grants the message-of-the-day coin reward while Initialize runs. It converts the reward value
 * through the economy, credits it, marks the current game as granted, and shows the amount beside
 * a coin-stack sprite. PostShow plays a coin burst from the stack and schedules ExitPopup for 3
 * seconds later, which raises action-complete and hides the popup.
 */
using System;
using DG.Tweening;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using WellaLor;
using StateMachine;

public class GameboardMOTDCoinGrantPopup : PopupScreen
{
    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private Image coinStack;
    [SerializeField] private TextMeshProUGUI coinRewardText;

    private int _motdReward;
    private Sprite coinStackSprite;
    /// <summary>
    /// The sprite is loaded on first read and cached in the field, so later reads skip the loader.
    /// </summary>
    private Sprite CoinStackSprite
    {
        get
        {
            if (coinStackSprite == null)
            {
                coinStackSprite = (Sprite)WordOnAssetLoader.LoadAsset(coinStackSprite, PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE, COIN_STACK_SPRITE_NAME, "common", true);
            }

            return coinStackSprite;
        }
    }

    private const float TIME_TO_HIDE_POPUP = 3;
    private const string COIN_REWARD_TEXT_STR = "Here are %COINS% coins!";
    private const string COIN_STACK_SPRITE_NAME = "coin_stack_2";

    public override BaseScreen Initialize(params object[] parameters)
    {
        _motdReward = RuntimeWrapper.MotdRewardValue;

        // The converted value is used both for crediting and for the text, so the displayed amount
        // matches what is added.
        _motdReward = Economy.Instance.GetValueForNewEconomy(_motdReward);

        // Coins are credited during Initialize, before the popup is shown.
        Economy.instance.AddCoins(_motdReward, "earn", "motd", "");

        SetMotdRewardGranted();

        coinStack.sprite = CoinStackSprite;

        // For example, a reward of 50 gives "Here are 50 coins!".
        coinRewardText.text = COIN_REWARD_TEXT_STR.Replace("%COINS%", _motdReward.ToString());

        return base.Initialize(parameters);
    }

    public override void IntroAnimation()
    {
        canvasGroup.DOFade(0, 0).OnKill(() => canvasGroup.DOFade(1f, 0.25f));
    }

    public override void OutroAnimation(Action outroCallback)
    {
        canvasGroup.DOFade(0f, 0.25f).OnKill(() =>
        {
            outroCallback?.Invoke();
        });
    }

    public override void PostShow()
    {
        CoinsCounter.RaiseCoinBurstAnimation(_motdReward, coinStack.transform.position, null, null, true, 1f, true, 150f);

        // Invoke finds ExitPopup by its string name, so renaming the method breaks the timer
        // without a compile error.
        Invoke("ExitPopup", TIME_TO_HIDE_POPUP);
    }

    private void ExitPopup()
    {
        GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnActionComplete);
        // Action-complete is raised before the hide request, matching the gratification popup's
        // order.
        CheckHide();
    }

    private void SetMotdRewardGranted()
    {
        if (StateMachineManager.Instance != null)
        {
            MultiPlayerGame game = StateMachineManager.Instance.CurrentlyPlayedGame;
            game.IsMotdRewardGranted = true;
        }
    }
}
