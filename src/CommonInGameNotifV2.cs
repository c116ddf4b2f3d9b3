/*
 * Fills, animates and tracks the shared in-game notification banner. InitUI first copies the
 * profile and multiplayer game from the notification model, then shows the profile picture, or the
 * quest icon for quest task notifications, and sets the button label by type. ShowInGameNotif
 * slides the panel down to a y that depends on whether a banner ad is showing. CloseInGameNotif
 * slides it back to 0 after a delay, then deactivates it and reports the close. The tracking
 * method logs views or clicks, with labels chosen by notification type.
 */
using DG.Tweening;
using WellaLor;
using WELREREN;
using StateMachine;
using UnityEngine;
using UnityEngine.UI;

public class CommonInGameNotifV2 : InGameNotifPanel
{
    #region Gameobject references
    [SerializeField] private ProfileImage _profileImage;
    [SerializeField] private WELRERENImage _questIcon;
    [SerializeField] private WELRERENText _buttonText;
    [SerializeField] private GameObject _tabletPattern;
    #endregion

    #region this comp variable
    const string CLAIM_NOW = "Claim now";
    const string PLAY = "Play";

    const string REPLY = "Reply";
    const string RESULTS = "Results";

    const float NOTIF_STAY_DURATION = 4f;
    const float NOTIF_ANIMATION_DURATION = 0.3f;

    ProfileData _pd;
    MultiPlayerGame _mpGame;

    #endregion


    #region Common In-Game notif Methods

    public override void InitUI()
    {
        SetupData();

        SetupUIForCommonNotif();
        if (_notifType == InGameNotifType.QCTaskComplete)
        {
            // Runs after the common setup, so the quest icon and label replace the profile picture
            // set just before.
            SetupUIForQCNotif();
        }
        else if (_notifType == InGameNotifType.Chat) _buttonText.text = REPLY;
        else if (_notifType == InGameNotifType.GameEnd) _buttonText.text = RESULTS;
        else _buttonText.text = PLAY;

        if (Util.IsTablet())
        {
            _tabletPattern.SetActive(true);
        }
    }

    /// <summary>
    /// Only the listed model types set the two fields; any other type, such as an error or
    /// no-internet notification, leaves whatever the fields already held.
    /// </summary>
    void SetupData()
    {
        if (_inGameNotif is MoveInGameNotif)
        {
            MoveInGameNotif notif = _inGameNotif as MoveInGameNotif;
            _pd = notif.pd;
            _mpGame = notif.mpGame;           
        }
        else if (_inGameNotif is GameStartInGameNotif)
        {
            GameStartInGameNotif notif = _inGameNotif as GameStartInGameNotif;
            _pd = notif.pd;
            _mpGame = notif.mpGame;
        }
        else if (_inGameNotif is GameEndInGameNotif)
        {
            GameEndInGameNotif notif = _inGameNotif as GameEndInGameNotif;
            _pd = notif.pd;
            _mpGame = notif.mpGame;
        }
        else if (_inGameNotif is ChatInGameNotif)
        {
            ChatInGameNotif notif = _inGameNotif as ChatInGameNotif;
            _pd = notif.pd;
            _mpGame = notif.mpGame;
        }
        else if (_inGameNotif is NudgeInGameNotif)
        {
            NudgeInGameNotif notif = _inGameNotif as NudgeInGameNotif;
            _pd = notif.pd;
            _mpGame = notif.mpGame;
        }
        else if (_inGameNotif is QCInGameNotif)
        {
            _pd = null;
            _mpGame = null;
        }
    }

    protected override void ShowInGameNotif()
    {
        bool isBannerShowing = UIController.instance.ADBanner.activeSelf || UIController.instance.ADBanner.activeInHierarchy;
        // On a gameboard, the ad manager's answer replaces the banner object's active state.
        if (PSScreenManager.GetTopMostTweenedScreen() is BaseGameboardScreen)
        {
            isBannerShowing = GamesAdsManager.instance.CanShowBannerAdOnGameboard();
        }
        float _finalNotifAnchoredPosY = isBannerShowing ? FINAL_NOTIF_POS_AD : -195f;
        // Overshoots 8 units below the target in 0.3 s, then after that delay settles onto it in
        // 0.26 s; with no banner the panel goes to -203, then -195.
        notifContainerRectTransform.DOAnchorPosY(_finalNotifAnchoredPosY - 8f, NOTIF_ANIMATION_DURATION);
        notifContainerRectTransform.DOAnchorPosY(_finalNotifAnchoredPosY, 0.26f).SetDelay(NOTIF_ANIMATION_DURATION);
    }

    protected override void CloseInGameNotif(float timeDuration = NOTIF_STAY_DURATION)
    {
        // An earlier close still waiting is dropped without its cleanup, so the panel closes once.
        if (notifTween != null && notifTween.IsActive())
        {
            notifTween.OnKill(null);
            notifTween.Kill();
        }
        // Slides back to 0 only after the stay time, 4 s by default, has passed.
        notifTween = notifContainerRectTransform.DOAnchorPosY(0, NOTIF_ANIMATION_DURATION).SetDelay(timeDuration);

        // DOTween kills a finished tween, so this cleanup runs both when the slide completes and
        // when the tween is killed early, and it snaps y to 0 in case the slide was cut short.
        notifTween.OnKill(() =>
        {
            notifContainerRectTransform.anchoredPosition = new Vector2(notifContainerRectTransform.anchoredPosition.x, 0);
            gameObject.SetActive(false);
            InGameNotifController.RaiseOnInGameNotifClosed(false);
        });
    }

    void SetupUIForCommonNotif()
    {
        _questIcon.gameObject.SetActive(false);
        _profileImage.gameObject.SetActive(true);
        _profileImage.Setup(_pd, false, false);
    }

    void SetupUIForQCNotif()
    {
        _questIcon.gameObject.SetActive(true);
        _profileImage.gameObject.SetActive(false);
        _buttonText.text = CLAIM_NOW;
    }

    protected override void SendInGameNotifViewOrClickTracking(string trackP, bool isInGameNotifForCurrGame = false)
    {
        TweenedScreen topMost = PSScreenManager.GetTopMostTweenedScreen();
        string buttonType = "";
        string screen = topMost.GetType().ToString();
        string action = "";
        // Types without a case are logged with an empty action and button type.
        switch (_notifType)
        {
            case InGameNotifType.GameStart:
                action = "push";
                buttonType = "new_game";
                break;
            case InGameNotifType.Move:
                action = "push";
                buttonType = "TURN";
                WellaLor.BaseScreen topMostBaseScreen = PSScreenManager.GetTopMostBaseScreen();
                // A move notification for the game being played, raised while a more-games popup
                // is on top, is logged with screen "next_game" instead of the screen's type name.
                if ((topMostBaseScreen is GameboardMoreGamesPopup || topMostBaseScreen is MoreGamesPopupNew) && isInGameNotifForCurrGame)
                    screen = "next_game";
                break;
            case InGameNotifType.GameEnd:
                action = "push";
                buttonType = "end";
                break;
            case InGameNotifType.QCTaskComplete:
                action = "local";
                buttonType = "lq_completed";
                break;
            case InGameNotifType.Nudge:
                action = "push";
                buttonType = "nudge";
                break;
            case InGameNotifType.Chat:
                action = "push";
                buttonType = "chat";
                break;
        }

        string gameId = "";
        string mpGameId = "";

        // The game id is filled only when a GameboardScreen is on top, and the multiplayer game id
        // comes from the model, so it stays empty for quest notifications.
        if (topMost is GameboardScreen)
            gameId = StateMachineManager.Instance.CurrentlyPlayedGame.GetGameIdForTracking();
        if (_mpGame != null)
            mpGameId = _mpGame.GameId;

        Track.TrackCounter(action, trackP, "in_game", buttonType, screen, gameId, mpGameId, "", "");
    }

    #endregion
}
