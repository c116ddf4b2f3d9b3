/*
 * Shows the result popup at the end of a leaderboard. After the popup appears, PostShow reads the
 * player's position and reward from LeaderBoardDataManager, builds four result rows, animates the
 * player's own row by tier, and fills in the next-event timer, the description and the claim
 * button. ShowLeaderboardResultPanels sets _playerPos, _reward and _userLbPanel, and the later
 * steps read them, so it must run before the animation, text and button setup. Claiming plays a
 * coin burst and then closes the popup. The Okay, close and tap-out paths end in
 * ClaimButtonClicked or HardwareBackButtonPressed, and two flags stop the claim from starting
 * twice or closing during its animation.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ZallaVan;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardResultsPopupV2New : BaseDealsAndSalesPopup
{
    [SerializeField]
    private WELRERENText _descriptionText;

    [SerializeField]
    private WELRERENText _nextLbTimer, _nextLbTimerPrefix;

    [SerializeField]
    private Button _claimButton;
    
    [SerializeField]
    private WELRERENText _claimButtonText;

    [SerializeField]
    private CoinsCounter _coinsCounter;

    [SerializeField]
    private VerticalLayoutGroup _verticalLayoutGroup;

    [SerializeField]
    private RectTransform _resultPanelContainerRt;

    [SerializeField]
    private GameObject _particleSystem;

    [SerializeField]
    private RectTransform _endTimerObjRt;

    /// <summary>
    /// Position from LeaderBoardDataManager. Only values 1 to 3 count as top 3, and values below 1
    /// get the fallback description.
    /// </summary>
    private int _playerPos;
    /// <summary>
    /// Coins earned for the position. It stays 0 when the position is negative, and 0 makes the
    /// button show Okay.
    /// </summary>
    private int _reward;
    private string _leaderboardId;
    private Sprite _rewardImage;
    private bool _isPlayerInTop3;
    /// <summary>
    /// The instantiated row whose sync id matches the current user. The rank animations and the
    /// coin burst's start point both read it.
    /// </summary>
    private LeaderboardPanelV2 _userLbPanel;
    /// <summary>
    /// Together with _isClaimAnimInProgress, this lets ClaimButtonClicked start the claim once and
    /// ignore further clicks until its closing callback runs.
    /// </summary>
    private bool _isClaimDone;
    /// <summary>
    /// Player position as text, set at the end of PostShow and sent with the claim, okay and
    /// tap-out tracking events.
    /// </summary>
    private string track_s;
    private bool _isClaimAnimInProgress;

    [SerializeField]
    private AssetBundleReference<GameObject> _lbResultPanel;

    const int MAX_PANELS_TO_SHOW = 4;

    const string NEXT_LEADERBOARD_STARTS_IN_PREFIX = "Next Event starts in";
    const string NEXT_LEADERBOARD_STARTS_SOON_PREFIX = "Next Event starts";

    const string RANK_1_3_TEXT = "Congrats! You ranked %RANK% on Word Rush";
    const string RANK_4_15_TEXT = "Good! You ranked %RANK% on Word Rush";
    const string RANK_15_BELOW = "Nice try! Better luck next time";

    /// <summary>
    /// Order matters. SetupTrackingValues fills _leaderboardId before the view event is sent.
    /// ShowLeaderboardResultPanels sets position, reward and the user's row before the animation,
    /// description and claim button read them.
    /// </summary>
    public override void PostShow()
    {
        base.PostShow();
        SetupTimer();
        SetupTrackingValues();
        ShowLeaderboardResultPanels();
        PlayAnimationOnPlayerPanel();
        SetupDescriptionText();
        SetupClaimButton();

        // Started after SetupTimer so the rebuild sees the timer texts that were just set.
        StartCoroutine(ForceRebuildEndTimerObj());

        track_s = _playerPos.ToString();
        Track.TrackCounter ("dialog", "", "",
            "leaderboard_over", "view",
            _leaderboardId, "", "", "");
    }

    /// <summary>
    /// Waits for the end of the frame, then rebuilds the timer container's layout at once so its
    /// size fits the new prefix and timer text.
    /// </summary>
    private IEnumerator ForceRebuildEndTimerObj()
    {
        yield return new WaitForEndOfFrame();
        LayoutRebuilder.ForceRebuildLayoutImmediate(_endTimerObjRt);
    }

    /// <summary>
    /// Fills four rows. With _playerPos 2, n is 4, the top four sorted entries are shown, and the
    /// user is found at index 1 with pos 2. With _playerPos 7, n is 3 and the user's own entry is
    /// appended as the fourth row, shown with pos 7 instead of 4.
    /// </summary>
    private void ShowLeaderboardResultPanels()
    {
        _reward = 0;
        _playerPos = 0;

        _playerPos = LeaderBoardDataManager.Instance.GetPlayerPosInCurrentLeaderboard(-1);

        // A negative position skips the reward lookup and leaves _reward at 0.
        if(_playerPos >= 0)
        {
            _reward = LeaderboardPlayerRankHelperV2.GetPlayerRewardFromLeaderboardPosition(_playerPos);
        }

        // Only positions 1 to 3 count as top 3; an unranked player gets an appended row.
        if(_playerPos > 0 && _playerPos <= 3)
        {
            _isPlayerInTop3 = true;
        }

        int n = MAX_PANELS_TO_SHOW - 1;

        if(_isPlayerInTop3)
        {
            n += 1;
        }

        var listToShow = LeaderBoardDataManager.Instance.GetSortedLeaderboardList().GetRange(0, n);

        if(!_isPlayerInTop3)
        {
            // The appended row carries the user's current LeaderboardScore, not a score from the
            // sorted list.
            listToShow.Add(new KeyValuePair<string,int>(UserWrapper.Instance.SyncId, LeaderBoardDataManager.Instance.LeaderboardScore));
        }

        for(int i = 0; i < MAX_PANELS_TO_SHOW; i++)
        {
            var panelGo = GameObject.Instantiate(_lbResultPanel.GetAsset(), _resultPanelContainerRt);
            var panel = panelGo.GetComponent<LeaderboardPanelV2>();

            var syncId = listToShow[i].Key;
            var score = listToShow [i].Value;
            var pos = i + 1;

            // A matching sync id marks the user's row. In the top-3 case the list index already
            // gives the right position, so pos is only replaced for the appended row.
            if (syncId.Equals(UserWrapper.Instance.SyncId))
            {
                if(!_isPlayerInTop3)
                {
                    pos = _playerPos;
                }

                _userLbPanel = panel;
            }

            panel.Init(syncId, score, pos, true, true);

            // For positions 1 and 2, every row gets the blur setup. For position 3, the row at
            // index 2, which is the user's own row, is skipped. Any other position gets none.
            if(_playerPos == 1 || _playerPos == 2)
            {
                panel.SetupPseudoBlurrForResultPopup(i);
            }
            else if(_playerPos == 3)
            {
                if(i != 2)
                {
                    panel.SetupPseudoBlurrForResultPopup(i);
                }
            }
        }
    }

    private void PlayAnimationOnPlayerPanel()
    {
        StartCoroutine(PlayAnimation());
    }

    /// <summary>
    /// Waits one frame plus half a second, then disables the layout group so it stops positioning
    /// the rows while the user's row animates. ConvertPlayerPosToRank picks the animation, and
    /// Tier_2 and Tier_3 share one.
    /// </summary>
    private IEnumerator PlayAnimation()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(0.5f);

        _verticalLayoutGroup.enabled = false;

        var rankInLeaderboard = LeaderboardPlayerRankHelperV2.ConvertPlayerPosToRank(_playerPos);

        if(rankInLeaderboard == LeaderboardRankV2.Tier_1)
        {
            PlayTier1RankAnimation();
        }
        else if(rankInLeaderboard == LeaderboardRankV2.Tier_2 || rankInLeaderboard == LeaderboardRankV2.Tier_3)
        {
            PlayTier2Tier3RankAnimation();
        }
        else
        {
            PlayTier4RankAnimation();
        }
    }

    /// <summary>
    /// Starts the user's rank tween at time 0 and switches the particle object on 0.91 seconds into
    /// the same sequence.
    /// </summary>
    private void PlayTier1RankAnimation()
    {
        var seq = DOTween.Sequence();
        seq.Insert(0.0f, _userLbPanel.PlayRankAnimationForResultPopup());
        seq.InsertCallback(0.91f, PlayParticleEffect);
    }

    void PlayParticleEffect()
    {
        _particleSystem.SetActive(true);
    }

    private void PlayTier2Tier3RankAnimation()
    {
        _userLbPanel.PlayRank23AnimationForResultPopup();
    }

    private void PlayTier4RankAnimation()
    {
        _userLbPanel.PlayRank4AnimationForResultPopup();
    }

    /// <summary>
    /// A countdown is shown only when no leaderboard is active, the next start timestamp is in the
    /// future, and a TimeManager exists. Every other case, including a missing data manager, falls
    /// back to SOON.
    /// </summary>
    private void SetupTimer()
    {
        bool isTimerSetupSuccess = false;

        if(LeaderBoardDataManager.Instance != null)
        {
            if(LeaderBoardDataManager.Instance.IsLeaderBoardActive() == false)
            {
                var ts = LeaderBoardDataManager.Instance.FetchStartTimeStampOfNextLeaderBoard();
                if(ts > PSUtil.GetCurrentTimestamp() && TimeManager.Instance != null)
                {
                    isTimerSetupSuccess = true;
                    _nextLbTimerPrefix.text = "Next Event starts in";
                    _nextLbTimer.text = GetTimeForNextLeaderboard(ts);
                }
            }
        }

        if(!isTimerSetupSuccess)
        {
            _nextLbTimerPrefix.text = "Next Event starts";
            _nextLbTimer.text = "SOON";
        }
    }

    /// <summary>
    /// Formats only whole days and hours, each followed by a space. For example, 93784 seconds is 1
    /// day 2 hours 3 minutes 4 seconds and gives "1d 2h ". Minutes and seconds are dropped, so
    /// under one hour nothing is appended.
    /// </summary>
    private string GetTimeForNextLeaderboard(long ts)
    {
        int durationInSec = (int)(ts - PSUtil.GetCurrentTimestamp());
        var timeSpan = System.TimeSpan.FromSeconds(durationInSec);

        System.Text.StringBuilder builder = new System.Text.StringBuilder();

        if(timeSpan.Days > 0)
        {
            builder.Append(timeSpan.Days);
            builder.Append("d");
            builder.Append(" ");
        }

        if(timeSpan.Hours > 0)
        {
            builder.Append(timeSpan.Hours);
            builder.Append("h");
            builder.Append(" ");
        }


        return builder.ToString();
    }

    /// <summary>
    /// Position 1 to 3 gets the congratulation line with st, nd or rd. Position 4 to 15 gets the
    /// second line with th, so 12 becomes 12th. Zero, negative and above 15 get the fixed try-again
    /// line.
    /// </summary>
    void SetupDescriptionText()
    {
        if(_playerPos >= 1 && _playerPos <= 3)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder(RANK_1_3_TEXT);

            if(_playerPos == 1)
            {
                builder.Replace("%RANK%", _playerPos.ToString()+ "st");
            }
            else if(_playerPos == 2)
            {
                builder.Replace("%RANK%", _playerPos.ToString()+ "nd");
            }
            else
            {
                builder.Replace("%RANK%", _playerPos.ToString()+ "rd");
            }

            _descriptionText.text = builder.ToString();
        }
        else if(_playerPos >= 4 && _playerPos <= 15)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder(RANK_4_15_TEXT);
            builder.Replace("%RANK%", _playerPos.ToString() + "th");

            _descriptionText.text = builder.ToString();
        }
        else
        {
            _descriptionText.text = RANK_15_BELOW;
        }
    }

    /// <summary>
    /// With a reward, the button reads Claim and keeps its existing listeners. With none, all
    /// listeners are replaced by OkayButtonClicked, which tracks okay and then closes through
    /// ClaimButtonClicked.
    /// </summary>
    void SetupClaimButton()
    {
        if(_reward > 0)
        {
            _claimButtonText.text = "Claim";
        }
        else
        {
            _claimButtonText.text = "Okay";
            _claimButton.onClick.RemoveAllListeners();
            _claimButton.onClick.AddListener(OkayButtonClicked);
        }
    }

    private void SetupTrackingValues ()
    {
        if (LeaderBoardDataManager.Instance != null && LeaderBoardDataManager.Instance.CurrentLeaderBoard != null)
        {
            _leaderboardId = LeaderBoardDataManager.Instance.CurrentLeaderBoard.GetLeaderBoardEventID().ToString();
        }
    }

    /// <summary>
    /// Closes at once without starting a claim, whatever the reward.
    /// </summary>
    public void CloseButtonClicked ()
    {
        Track.TrackCounter("dialog", "", "",
            "leaderboard_over", "okay",
            _leaderboardId, "", "", "");

        SoundController.instance.PlayTapSound();
        HardwareBackButtonPressed();
    }

    /// <summary>
    /// The first click with a reward and no running animation starts the claim. While the burst
    /// runs, every call does nothing. After a claim, or with no reward, the call just closes the
    /// popup.
    /// </summary>
    public void ClaimButtonClicked()
    {
        if(_isClaimDone == false && _reward > 0 && !_isClaimAnimInProgress)
        {
            _isClaimDone = true;
            _isClaimAnimInProgress = true;

            Track.TrackCounter ("dialog", "", "",
                "leaderboard_over", "claim",
                _leaderboardId, track_s, "", "");

            _claimButton.interactable = false;
            _coinsCounter.gameObject.SetActive(true);
            // The counter starts at the balance minus the reward, so 500 total coins and a 100
            // reward start it at 400.
            _coinsCounter.Init(Economy.Instance.TotalCoins - _reward);

            // Ten coins burst from the user's reward transform toward the counter. The completion
            // action waits another 0.2 seconds, then clears the in-progress flag, hides the button
            // and counter, and closes.
            CoinsCounter.RaiseCoinBurstAnimation(10,
                _userLbPanel.RewardTransform.position,
                _coinsCounter,
                new System.Action(() =>
                {
                    var sq = DOTween.Sequence();

                    sq.InsertCallback(0.2f, ()=>
                        {
                            _isClaimAnimInProgress = false;
                            _claimButton.gameObject.SetActive(false);
                            _coinsCounter.gameObject.SetActive(false);
                            HardwareBackButtonPressed();
                        });
                }),
                true, 1.0f, true, 150.0f);
        }
        else if(!_isClaimAnimInProgress)
        {
            HardwareBackButtonPressed();
        }
    }

    public void OkayButtonClicked()
    {
        Track.TrackCounter ("dialog", "", "",
            "leaderboard_over", "okay",
            _leaderboardId, track_s, "", "");
        ClaimButtonClicked();
    }

    /// <summary>
    /// On tap-out, when Experiments.PopupUi is 2 the call does nothing and the popup stays open.
    /// Otherwise it tracks and goes through ClaimButtonClicked, so an unclaimed reward is claimed
    /// with its animation before closing.
    /// </summary>
    public override void DismissPopup()
    {
        if (Experiments.PopupUi != 2)
        {
            Track.TrackCounter("dialog", "", "",
                "leaderboard_over", "tap_out_close",
                _leaderboardId, track_s, "", "");

            ClaimButtonClicked();
        }
    }

    public void ShowLeaderboardScreenButtonClicked()
    {
        Track.TrackCounter ("dialog", "", "",
            "leaderboard_over", "leaderboard",
            _leaderboardId, "", "", "");

        SoundController.instance.PlayTapSound();
        UIController.instance.ShowLeaderboardScreen ("leaderboard_over");
    }

    /// <summary>
    /// The first share argument is the stored leaderboard_screen preference string, and the email
    /// subject and body are left empty.
    /// </summary>
    public void ShareButtonClicked()
    {
        SoundController.instance.PlayTapSound();

        string fbMsgEndString = PlayerPrefs.GetString ("leaderboard_screen");
        string fbMsg = "Can you beat me in a game of Word Bingo?" + "\n" + "Download now for free! ";
        string eMailSubject = "";
        string eMailMsg = "";
        Util.ShareTo(fbMsgEndString, fbMsg, eMailSubject, eMailMsg);

        Track.TrackCounter ("dialog", "", "",
            "leaderboard_over", "share",
            _leaderboardId, "", "", "");
    }

    /// <summary>
    /// Unregisters the timer text from TimeManager, only when a TimeManager exists.
    /// </summary>
    public override void DoBeforeHide()
    {
        if(TimeManager.Instance != null)
        {
            TimeManager.Instance.UnregisterUpdatedTextComponent(_nextLbTimer);
        }
    }
}
