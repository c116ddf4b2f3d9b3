/*
 * Base for a notification banner that slides its container down from the top, waits, and slides
 * back up, with subclasses filling type-specific UI in InitUI. Init stores the request data,
 * rewires the click, starts the show tween and at once queues the delayed close tween, then calls
 * InitUI and sends view tracking. The close tween's OnKill hides the panel, resets the container
 * and raises the controller's closed event. Killing that tween early, through a click or the
 * static immediate-close event, therefore closes the banner at once. Clicks are ignored while a
 * gameboard tutorial is unfinished.
 */
using System;
using DG.Tweening;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using StateMachine;

public abstract class InGameNotifPanel : MonoBehaviour
{
    protected InGameNotifType _notifType;
    protected ProfileData _profileData;
    /// <summary>
    /// Static hooks: PerformTaskAfterInGameNotifClick is raised after every accepted click, and
    /// OnCloseInGameNotifImmediate reaches every panel that subscribed in Awake.
    /// </summary>
    public static Action PerformTaskAfterInGameNotifClick;
    public static Action OnCloseInGameNotifImmediate;
    
    [SerializeField] private WELRERENText inGameNotifText = default;
    [SerializeField] private Button button = default;
    private const float NOTIF_ANIMATION_DURATION = 0.5f;
    /// <summary>
    /// Container Y positions in anchoredPosition units: shown at -195, or at -345 when an ad banner
    /// is displayed, and hidden at 0.
    /// </summary>
    private const float FINAL_NOTIF_POS =  -195f;
    private const float FINAL_NOTIF_POS_AD =  -345f;
    private const float STARTING_NOTIF_POS = 0f;
    /// <summary>
    /// Seconds the banner waits before sliding back; a delay of 0 starts the closing slide at once.
    /// </summary>
    private const float NOTIF_STAY_DURATION = 3f;
    private const float NOTIF_FORCE_CLOSE_DURATION = 0f;
    
    /// <summary>
    /// notifTween is the latest tween on the container; after Init it is the same tween as
    /// closeTween, whose OnKill does the cleanup.
    /// </summary>
    private Tween notifTween;
    private Tween closeTween;
    private RectTransform notifContainerRectTransform;
    private UnityAction _onInGameNotifClicked;
    
    public static void RaiseToPerformTaskAfterInGameNotifClick()
    {
        PerformTaskAfterInGameNotifClick?.Invoke();
    }
    
    public static void RaiseOnCloseInGameNotifImmediate()
    {
        OnCloseInGameNotifImmediate?.Invoke();
    }

    private void Awake()
    {
        OnCloseInGameNotifImmediate += CloseInGameNotifImmediate;
    }

    /// <summary>
    /// Killing the current tween fires its OnKill cleanup immediately; when no tween exists yet, a
    /// close tween without delay is started instead.
    /// </summary>
    public void CloseInGameNotifImmediate()
    {
        if (notifTween != null)
        {
            notifTween.Kill();
        }
        else
        {
            CloseInGameNotif(NOTIF_FORCE_CLOSE_DURATION);
        }
    }
    
    public void Init(InGameNotifType notifType, string notifText, RectTransform rt, UnityAction onInGameNotifClicked = null, ProfileData pd = null, bool isInGameNotifForCurrGame = false)
    {
        gameObject.SetActive(true);
        // Listeners are cleared here and again in AssignOnClick, so a reused panel does not keep
        // an earlier notification's callback.
        button.onClick.RemoveAllListeners();

        inGameNotifText.text = notifText;

        notifContainerRectTransform = rt;
        _notifType = notifType;
        _onInGameNotifClicked = onInGameNotifClicked;
        _profileData = pd;
        
        AssignOnClick();
        // The show tween is replaced in notifTween straight away by the close tween, so
        // CloseInGameNotifImmediate kills the close tween.
        PlayInGameNotifAnimation();
        InitUI();
        SendInGameNotifViewTracking(isInGameNotifForCurrGame);
    }

    public abstract void InitUI();
    
    private void AssignOnClick()
    {
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() =>
        {
            // A click during an unfinished tutorial does nothing, and the banner stays on its
            // timer.
            var isGameboardVariationFTUEGamesFinished = CheckIfGameboardVariationFTUEGamesAreFinished();
            var isDbhFtueFinished = IsDBHFtueFinished();
            if (!(isGameboardVariationFTUEGamesFinished && isDbhFtueFinished))
            {
                return;
            }
            
            SoundController.instance.PlayTapSound();
            _onInGameNotifClicked?.Invoke();
            RaiseToPerformTaskAfterInGameNotifClick();
            CloseInGameNotif(NOTIF_FORCE_CLOSE_DURATION);
        });
    }

    /// <summary>
    /// This only matters when the top screen is the DBH gameboard; there it counts as finished only
    /// once DbhDataManager exists and the dbhFtue step has been played.
    /// </summary>
    private bool IsDBHFtueFinished()
    {
        if (!PSScreenManager.IsTopTweenedScreenOfType(typeof(DbhGameboardScreen)))
        {
            return true;
        }

        if (DbhDataManager.instance != null 
            && PSScreenManager.IsTopTweenedScreenOfType(typeof(DbhGameboardScreen)) 
            && FTUEManager.Instance.isFTUEPlayed("dbhFtue"))
        {
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// Only move and nudge notifications can be blocked: on a gameboard, before ftueGamesCompleted
    /// is played, while the current game is an FTUE game.
    /// </summary>
    private bool CheckIfGameboardVariationFTUEGamesAreFinished()
    {  
        var isFtueGamesFinished = true;
        if (_notifType == InGameNotifType.Move || _notifType == InGameNotifType.Nudge)
        {
            if (PSScreenManager.GetTopMostTweenedScreen() is BaseGameboardScreen &&
                !FTUEManager.Instance.isFTUEPlayed("ftueGamesCompleted"))
            {
                var game = StateMachineManager.Instance.CurrentlyPlayedGame;
                if (game.IsFTUEGame)
                {
                    isFtueGamesFinished = false;
                }
            }
        }

        return isFtueGamesFinished;
    }

    private void PlayInGameNotifAnimation()
    {
        ShowInGameNotif();
        CloseInGameNotif();
    }

    /// <summary>
    /// Off the gameboard, the ad check uses the banner object's active state; on a gameboard the
    /// ads manager decides. Example: with a banner shown, the container moves to Y -345 over 0.5 s.
    /// </summary>
    private void ShowInGameNotif()
    {
        var isAdBannerDisplayed = UIController.instance.ADBanner.activeSelf || UIController.instance.ADBanner.activeInHierarchy;
        if (PSScreenManager.GetTopMostTweenedScreen() is BaseGameboardScreen)
        {
            isAdBannerDisplayed = GamesAdsManager.instance.CanShowBannerAdOnGameboard();
        }
        var posYAfterAnimation = isAdBannerDisplayed ? FINAL_NOTIF_POS_AD : FINAL_NOTIF_POS;
        notifTween = notifContainerRectTransform.DOAnchorPosY(posYAfterAnimation, NOTIF_ANIMATION_DURATION);
    }

    /// <summary>
    /// Restarts the closing slide. A live earlier close tween loses its OnKill handler before it is
    /// killed, so its cleanup and closed event never fire, and the new tween, delayed by
    /// timeDuration seconds, takes over.
    /// </summary>
    protected virtual void CloseInGameNotif(float timeDuration = NOTIF_STAY_DURATION) 
    {
        if (closeTween != null && closeTween.IsActive())
        {
            closeTween.OnKill(null);
            closeTween.Kill();
        }
        notifTween = notifContainerRectTransform.DOAnchorPosY(STARTING_NOTIF_POS, NOTIF_ANIMATION_DURATION).SetDelay(timeDuration);
        closeTween = notifTween;
        // OnKill also runs after normal completion, so this cleanup covers both the timed close
        // and an early kill: the container snaps back to Y 0, the panel hides, and the controller
        // is told nothing is in view.
        notifTween.OnKill(delegate
        {
            notifContainerRectTransform.anchoredPosition = new Vector2(notifContainerRectTransform.anchoredPosition.x, STARTING_NOTIF_POS);
            gameObject.SetActive(false);
            InGameNotifController.RaiseOnInGameNotifClosed(false);
        });
    }
    
    /// <summary>
    /// Only move and quest-complete notifications are tracked; a move is labelled next_game when it
    /// appears over either more-games popup for the current game.
    /// </summary>
    private void SendInGameNotifViewTracking(bool isInGameNotifForCurrGame = false)
    {
        var action = "";
        var label = "";
        switch (_notifType)
        {
            case InGameNotifType.Move:
                action = "your_turn";
                var screen = PSScreenManager.GetTopMostBaseScreen();
                if((screen is MoreGamesPopupNew || screen is GameboardMoreGamesPopup) && isInGameNotifForCurrGame)
                {
                    label = "next_game";
                }
                break;
            case InGameNotifType.QCTaskComplete:
                action = "qc_complete";
                break;
        }

        if (!string.IsNullOrEmpty(action))
        {
            Track.TrackCounter("push", "receive",
                "in_game", action, label, "", "", "", "");
        }
    }

    private void OnDestroy()
    {
        OnCloseInGameNotifImmediate -= CloseInGameNotifImmediate;
    }
}
