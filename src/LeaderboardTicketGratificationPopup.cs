/*
 * Plays the reward animation for leaderboard tickets collected in a finished game and then closes
 * itself. PostShow writes "+count" into the text and starts a coroutine that sorts the board's
 * tickets by status. The coroutine schedules every step on one DOTween sequence at absolute times
 * accumulated in _timer. CanShowLeaderboardGratificationPopup is the static condition for showing
 * the popup. After the sequence ends and one more second passes, the popup closes through
 * HardwareBackButtonPressed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DG.Tweening;
using WellaLor;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardTicketGratificationPopup : PopupScreen
{ 
    private List<GameboardTicket> _collectedTicketList;
    private List<GameboardTicket> _notCollectedTicketList;
    private Dictionary<int, GameboardTicket> _rowToTickeMap;

    [Space, Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private WELRERENImage _popupBgImage;
    [SerializeField] private WELRERENImage _glowImage;
    [SerializeField] private WELRERENText _ticketCountText;
    [SerializeField] private Transform _finalPosTransform;

    public override void PostShow()
    {
        base.PostShow();
        SetupTicketCollectedCount();
        StartCoroutine(PlayTicketCollectAnimation());
    }

    private void SetupTicketCollectedCount()
    {
        var _t = StateMachine.StateMachineManager.Instance.MainGameBoard.AssociatedGame;

        StringBuilder _text = new StringBuilder();
        _text.Append("+");
        _text.Append(_t.GetNewLbCollectedTickets());

        _ticketCountText.text = _text.ToString();
    }

    /// <summary>
    /// True only in new-leaderboard mode with an unlocked, active board and a non-solo-bot game.
    /// The current player must have won, lost or drawn, have a PlayerResultScreenView of at most 1,
    /// and the game must have at least one ticket collected.
    /// </summary>
    public static bool CanShowLeaderboardGratificationPopup()
    {
        var _game = StateMachine.StateMachineManager.Instance.MainGameBoard.AssociatedGame;

        return LeaderBoardDataManager.Instance != null && LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled() && LeaderBoardDataManager.Instance.IsLeaderBoardUnlocked() && LeaderBoardDataManager.Instance.IsLeaderBoardActive()
            && _game != null && _game.GetGameType != MultiPlayerGame.GameType.SOLO_BOT && _game.CurrentPlayer.PlayerResultScreenView <= 1
            && (_game.CurrentPlayer.GameCompletionStatus == MultiPlayerGame.GameCompletionType.WON || _game.CurrentPlayer.GameCompletionStatus == MultiPlayerGame.GameCompletionType.LOST
            || _game.CurrentPlayer.GameCompletionStatus == MultiPlayerGame.GameCompletionType.DRAW) && _game.IsAnyLbTicketCollected();
    }

    private IEnumerator PlayTicketCollectAnimation()
    {
        // Tickets come from GridRow's static row map. Statuses other than Collected and
        // NotCollected are left out of both lists.
        _rowToTickeMap = GridRow.RowToGameboardTicketMap;

        _collectedTicketList = new List<GameboardTicket>();
        _notCollectedTicketList = new List<GameboardTicket>();

        List<GameboardTicket> gameboardTickets = _rowToTickeMap.Values.ToList();

        for (int i = 0; i < gameboardTickets.Count; i++)
        {
            GameboardTicket gameboardTicket = gameboardTickets[i];

            if (gameboardTicket.TicketStatus == MpGameTicketStatus.Collected)
            {
                _collectedTicketList.Add(gameboardTicket);
            }
            else if (gameboardTicket.TicketStatus == MpGameTicketStatus.NotCollected)
            {
                _notCollectedTicketList.Add(gameboardTicket);
            }
        }

        Sequence s = DOTween.Sequence();
        float _timer = 0f;

        // Missed tickets animate at time 0 and push every later step back by 0.3 s. With none
        // missed, the background fade starts at 0.
        if (_notCollectedTicketList.Count > 0)
        {
            s.InsertCallback(0f, () =>
            {
                for (int i = 0; i < _notCollectedTicketList.Count; i++)
                {
                    _notCollectedTicketList[i].PlayTicketMissedAnimation(0f);
                }
            });
            _timer += 0.3f;
        }

        s.Insert(_timer, _popupBgImage.DOFade(0.8f, 0.2f));
        s.InsertCallback(_timer, () =>
        {
            for (int i = 0; i < _collectedTicketList.Count; i++)
            {
                _collectedTicketList[i].AddCanvas();
            }
        });

        _timer += 0.2f;

        s.InsertCallback(_timer, () =>
        {
            for (int i = 0; i < _collectedTicketList.Count; i++)
            {
                _collectedTicketList[i].PlayScaleUpAnimationForGratification(1.15f, 0.1f);
            }
        });

        _timer += 0.1f;

        s.InsertCallback(_timer, () =>
        {
            for (int i = 0; i < _collectedTicketList.Count; i++)
            {
                _collectedTicketList[i].PlayScaleUpAnimationForGratification(1.12f, 0.1f);
            }
        });

        _timer += 0.4f;

        // Consecutive curves start 0.108 s apart, which is 0.6 of one 0.18 s animation.
        const float PER_TICKET_ANIMATION_PLAY_GAP = 0.6f * 0.18f; //0.18f is single animation time

        int _counter = 0;

        // Walks from the last collected ticket to the first, and the flag marks the first curve
        // played. The locals are declared inside the loop, so each callback captures its own
        // ticket and flag.
        for (int i = _collectedTicketList.Count - 1; i >= 0; i--)
        {
            bool isFirstTicketInAnimationCurve = _counter == 0;

            GameboardTicket _ticket = _collectedTicketList[i];
            float _insertionPointTime = _timer + (++_counter) * PER_TICKET_ANIMATION_PLAY_GAP;

            s.InsertCallback(_insertionPointTime, () =>
            {
                _ticket.PlayQuadraticCurveAnimation(isFirstTicketInAnimationCurve, _collectedTicketList.Count - 1);
            });
        }

        // Trace with missed tickets and 3 collected: _timer is 1.0 before the curves, which start
        // at 1.108, 1.216 and 1.324. It then becomes 1.0 + 2 × 0.18 = 1.36 for the glow, 1.46 for
        // the count text, 1.56 for the shine and 3.56 for the fade-out, with the completion event
        // at 3.61.
        _timer += (_counter - 1) * 0.18f;

        s.InsertCallback(_timer, () =>
        {
            _glowImage.gameObject.SetActive(true);
        });

        s.Insert(_timer, _glowImage.DOFade(1f, 0.1f));

        _timer += 0.1f;

        s.InsertCallback(_timer, () =>
        {
            _ticketCountText.gameObject.SetActive(true);
        });
        s.Insert(_timer, _ticketCountText.DOFade(1f, 0.05f));
        s.Insert(_timer, _ticketCountText.transform.DOLocalMoveX(200, 0.1f));

        _timer += 0.1f;

        s.InsertCallback(_timer, () =>
        {
            // The break ends the loop after its first pass, so only the last collected ticket
            // plays the shine.
            for (int i = _collectedTicketList.Count - 1; i >= 0; i--)
            {
                _collectedTicketList[i].PlayUiShinyAnimation();
                break;
            }
        });

        _timer += 2f;

        s.InsertCallback(_timer, () =>
        {
            for (int i = 0; i < _collectedTicketList.Count; i++)
            {
                _collectedTicketList[i].PlayScaleUpAnimationForGratification(1.25f, 0.1f);
                _collectedTicketList[i].PlayFadeOutAnimation();
            }
        });

        s.Insert(_timer, _glowImage.DOFade(0f, 0.1f));
        s.Insert(_timer, _ticketCountText.DOFade(0f, 0.1f));

        // The completion event fires 0.05 s into the fade-out, before the sequence ends.
        s.InsertCallback(_timer + 0.05f, () =>
        {
            GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnLeaderboardGratificationPopupClosed);
        });

        // The popup closes through the back handler only after the whole sequence has finished and
        // one further second has passed.
        yield return s.WaitForCompletion();

        yield return new WaitForSeconds(1);

        HardwareBackButtonPressed();
    }

    public override void HardwareBackButtonPressed()
    {
        base.HardwareBackButtonPressed();
    }
}
