using DG.Tweening;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

public class AcceptDeclinePanelV2 : MovePanelV2
{
    private const float DECLINE_ANIM_DURATION = 0.2f;

    [SerializeField] private CanvasGroup _canvasGroup;
    [SerializeField] private RectTransform _crossButtonRectTransform;

    public RectTransform CrossButtonRectTransform => _crossButtonRectTransform;

    /// <summary>
    /// Raised when a card's decline (cross) button is pressed.
    /// </summary>
    public static event System.Action OnDeclineButtonClicked;

    /// <summary>
    /// Accept runs first, so the click event sees the game already accepted.
    /// </summary>
    public override void OnPanelButtonClicked()
    {
        AcceptButtonClicked();
        base.OnPanelButtonClicked();
    }
    
    private void AcceptButtonClicked()
    {
        Track.TrackCounter("game", _mpGame.GetGameIdForTracking(), "accept","",_panelNumber.ToString(),"",_mpGame.GetOpponentRefIdForTracking(),"","");
        SendActiveGameCardClickActionsTracking("match_request","click");

        
        _mpGame.SetCurrentGameAsAccepted(true);
        GameEvents.RaiseOnMultiplayerGameClicked(_mpGame);
        // Raising destroyed and then updated drops the accept/decline card and builds a your-move
        // card for the same id.
        GameEvents.RaiseOnGamePanelDestroyed(_mpGame.GameId);
        GameEvents.RaiseOnMpGameUpdated(MultiplayerGameDataManager.MpListType.YOUR_MOVE, _mpGame);
    }
    
    public virtual void DeclineButtonClicked()
    {
        Track.TrackCounter("game", _mpGame.GetGameIdForTracking(), "decline","",_panelNumber.ToString(),"",_mpGame.GetOpponentRefIdForTracking(),"","");
        OnDeclineButtonClicked?.Invoke();
        ShowPanelDeclineAnimation();
    }
    
    protected void ShowPanelDeclineAnimation()
    {
        // This adds a second CanvasGroup; the fade runs on the serialized _canvasGroup.
        CanvasGroup panelCanvasGroup = gameObject.AddComponent<CanvasGroup>();
            
        Sequence animSequence = DOTween.Sequence();
        // The layout is rebuilt on every tween step so neighbours close the gap while the card
        // shrinks.
        animSequence.OnStart(() => ActiveGamesSection.instance.RebuildLayout());
        animSequence.Insert(0f,transform.DOScale(0f,DECLINE_ANIM_DURATION));
        animSequence.Insert(0f,_canvasGroup.DOFade(0f, DECLINE_ANIM_DURATION));
        animSequence.OnUpdate(() => ActiveGamesSection.instance.RebuildLayout());
        animSequence.OnKill(() => ActiveGamesSection.instance.RebuildLayout());
        animSequence.OnPlay(() => ActiveGamesSection.instance.RebuildLayout());
        animSequence.OnComplete(() =>
        {
            gameObject.SetActive(false);
            ActiveGamesSection.instance.RebuildLayout();
            // Marks the declined game as a loss, game over and seen. With the seen count above 0,
            // CanShowResultGame keeps it out of the strip.
            _mpGame.CurrentPlayer.GameCompletionStatus = MultiPlayerGame.GameCompletionType.LOSS_BY_DECLINE;
            _mpGame.GameOver = true;
            _mpGame.CurrentPlayer.PlayerResultScreenView++;
            _mpGame.SetCurrentGameAsAccepted(false);
            _mpGame.SetCurrentGameAsCompleted(false);
            GameEvents.RaiseOnGamePanelDestroyed(_mpGame.GameId);
            ActiveGamesSection.instance.RebuildLayout();
        });
    }
}
