/*
 * Offers the player an ad for coins at most once per calendar day during a game, sending Watch Now
 * to the store screen. CheckPopupRequirements needs the PopupUi experiment at 0 plus
 * CanShowPopupOnGameboard. That check adds game and date conditions to CanShowPopup's ad and
 * turn-count conditions. PostShow stamps the show time the daily check compares against and
 * captures the current game's tracking id. Both buttons log with that id and hide the popup.
 */
using System;
using DG.Tweening;
using StateMachine;
using WellaLor;
using UnityEngine;
using UnityEngine.UI;

public class RefillCoinsPopup : PopupScreen
{
    [SerializeField]
    private Image background;
    [SerializeField]
    private RectTransform panel;
    [SerializeField]
    private Image coinStackImage;
    [SerializeField]
    private GameObject closeButton;
    
    private Sprite _coinStackSprite;

    private const string COINSTACK_SPRITE_NAME = "coin_stack_2";
    private const int DAILY_MOVES_COUNT_BEFORE_SHOWING_POPUP_ON_GAMEBOARD = 2;
    
    /// <summary>
    /// Total turns the player must have played before the popup can show at all.
    /// </summary>
    private const int MOVES_TO_UNLOCK_REFILL_COINS_POPUP = 15;

    /// <summary>
    /// Stays empty unless PostShow finds a current game; sent as the second tracking field.
    /// </summary>
    private string _gameIDForTracking = "";

    /// <summary>
    /// Loaded once from the common bundle and cached; a null load is retried on the next access.
    /// </summary>
    private Sprite CoinStackSprite
    {
        get
        {
            if (_coinStackSprite == null)
            {
                _coinStackSprite = WordOnAssetLoader.LoadAsset(_coinStackSprite, PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE, COINSTACK_SPRITE_NAME, "common") as Sprite;
            }
            return _coinStackSprite;
        }
    }
    
    public static bool CheckPopupRequirements()
    {
        return Experiments.PopupUi == 0 && CanShowPopupOnGameboard();
    }
    
    /// <summary>
    /// Requires CanShowPopup, a current game past round 0, and a calendar date later than the date
    /// of the last show. Shown at 23:00 one day, it is eligible again from 00:00 the next, however
    /// few hours have passed.
    /// </summary>
    public static bool CanShowPopupOnGameboard()
    {
        if (!CanShowPopup())
            return false;
        
        if (StateMachineManager.Instance == null || StateMachineManager.Instance.CurrentlyPlayedGame == null 
                                                 || StateMachineManager.Instance.CurrentlyPlayedGame.RoundNo < 1)
        {
            return false;
        }
        
        if (LastScreenShownTimes.Instance == null)
        {
            return false;
        }
        
        long lastShownTime = LastScreenShownTimes.Instance.GetLastScreenShownTimestamp<RefillCoinsPopup>();
        DateTime currentDateTime = PSUtil.ConvertTimestampToDateTime(PSUtil.GetCurrentTimestamp()).Date;
        DateTime lastShownDateTime = PSUtil.ConvertTimestampToDateTime(lastShownTime).Date;
        return  currentDateTime > lastShownDateTime; // current day > lastShownDay    
    }

    /// <summary>
    /// Under PopupInterruptionsExp 1 it is blocked on the gameboard screen and on install day. In
    /// every case the ads manager must allow the store-screen ad and the player needs at least 15
    /// turns.
    /// </summary>
    public static bool CanShowPopup()
    {
        bool canShow =  true;
        if (Experiments.PopupInterruptionsExp == 1)
        {
            if ( PSScreenManager.GetTopMostTweenedScreen() is DbhGameboardScreen || Game.GameInstance.CalculateDaysSinceInstall() == 0)
            {
                canShow = false;
            }
        }

        return canShow && GamesAdsManager.instance != null && GamesAdsManager.instance.CanWatchW2EAdOnStoreScreen() 
                       && Game.GameInstance.TotalTurnCount >= MOVES_TO_UNLOCK_REFILL_COINS_POPUP;
    }

    public override void PostShow()
    {
        if (LastScreenShownTimes.Instance != null)
        {
            LastScreenShownTimes.Instance.SetLastScreenShownTimestamp<RefillCoinsPopup>(
                PSUtil.GetCurrentTimestamp(), false);
        }

        if (StateMachineManager.Instance != null && StateMachineManager.Instance.CurrentlyPlayedGame != null)
        {
            _gameIDForTracking = StateMachineManager.Instance.CurrentlyPlayedGame.GetGameIdForTracking();
        }
        
        // The close button is hidden and then shown again by ShowCloseButton.
        closeButton.SetActive(false);
        coinStackImage.sprite = CoinStackSprite;
        ShowCloseButton();
        
        Track.TrackCounter(
            "dialog",
            _gameIDForTracking,
            "",
            "w2e_available",
            "view"
        );
        base.PostShow();
    }

    public override void IntroAnimation()
    {
        AnimationManager.instance.AnimateSlideupPopupNew(panel, background);
    }

    public override void OutroAnimation(System.Action outroCallback)
    {
        Sequence animSequence = AnimationManager.instance.CloseSlideupPopupNew(panel, background);
        animSequence.OnKill(() =>
        {
            outroCallback?.Invoke();
        });
    }

    public override void DoBeforeHide()
    {
        // Cancels any pending delayed ShowCloseButton so it cannot reactivate the button once
        // hiding has begun.
        if (IsInvoking(nameof(ShowCloseButton)))
        {
            CancelInvoke(nameof(ShowCloseButton));
        }
        base.DoBeforeHide();
    }
    
    public void WatchNowButtonClicked()
    {
        Track.TrackCounter(
            "dialog",
            _gameIDForTracking,
            "",
            "w2e_available",
            "watch_now"
        );
        
        // Hides before opening the store, passing the same source string used in tracking.
        CheckHide();
        UIController.instance.ShowStoreScreen(false, "w2e_available");
    }
    
    public void CloseButtonClicked()
    {
        Track.TrackCounter(
            "dialog",
            _gameIDForTracking,
            "",
            "w2e_available",
            "close"
        );
        
        CheckHide();
    }
    
    private void ShowCloseButton()
    {
        closeButton.SetActive(true);
    }
}
