/*
 * Shows the leaderboard result popup for the new leaderboard mode, using the V3 row panels and
 * rank helper. PostShow runs the setup steps in order: the timer, the event id, four result rows
 * built from the sorted list, a delayed tier animation on the user's row, the claim button, the
 * description, and a forced layout rebuild. ShowLeaderboardResultPanels fills the shared fields
 * _playerPos, _reward and _userLbPanel, and every later step reads them. The claim, okay, close
 * and tap-out handlers all end by closing through HardwareBackButtonPressed, either at once or
 * after the coin burst. _isClaimDone and _isClaimAnimInProgress keep the burst from starting twice
 * or being cut short.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ZallaVan;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardResultsPopupV3 : BaseDealsAndSalesPopup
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
    /// Leaderboard position. Values from 1 to 3 make the player top 3, and values below 1 get the
    /// fallback text.
    /// </summary>
    private int _playerPos;
    /// <summary>
    /// Reward coins for the position. It is 0 for a negative position, and 0 turns the claim button
    /// into Okay.
    /// </summary>
    private int _reward;
    private string _leaderboardId;
    private Sprite _rewardImage;
    private bool _isPlayerInTop3;
    /// <summary>
    /// Row instantiated for the current user. The tier animations and the coin burst origin depend
    /// on it.
    /// </summary>
    private LeaderboardPanelV3 _userLbPanel;
    /// <summary>
    /// Set on the first real claim so later clicks only close the popup.
    /// </summary>
    private bool _isClaimDone;
    private bool _isClaimAnimInProgress;
    /// <summary>
    /// Player position as a string, set in PostShow before the view event and sent with the claim,
    /// okay and tap-out events.
    /// </summary>
    private string track_s;

    [SerializeField]
    private AssetBundleReference<GameObject> _lbResultPanel;

    const int MAX_PANELS_TO_SHOW = 4;

    const string NEXT_LEADERBOARD_STARTS_IN_PREFIX = "Next Event starts in";
    const string NEXT_LEADERBOARD_STARTS_SOON_PREFIX = "Next Event starts";

    const string RANK_1_3_TEXT = "Congrats! You ranked %RANK% on Ticket Mania";
    const string RANK_4_15_TEXT = "Good! You ranked %RANK% on Ticket Mania";
    const string RANK_15_BELOW = "Nice try! Better luck next time";

    /// <summary>
    /// ShowLeaderboardResultPanels must come before the animation, claim button and description,
    /// which read the position, reward and user row it sets. SetupTrackingValues must come before
    /// the view event, which sends _leaderboardId.
    /// </summary>
    public override void PostShow()
    {
        base.PostShow();
        SetupTimer();
        SetupTrackingValues();
        ShowLeaderboardResultPanels();
        PlayAnimationOnPlayerPanel();
        SetupClaimButton();
        SetupDescriptionText();
        // Started after SetupTimer so the rebuild sees the timer texts just set.
        StartCoroutine(ForceRebuildEndTimerObj());

        track_s = _playerPos.ToString();
        Track.TrackCounter("dialog", "", "",
            "leaderboard_over", "view",
            _leaderboardId, track_s, "", "");
    }

    /// <summary>
    /// Rebuilds the timer container's layout at the end of the frame so its size fits the freshly
    /// set texts.
    /// </summary>
    private IEnumerator ForceRebuildEndTimerObj()
    {
        yield return new WaitForEndOfFrame();
        LayoutRebuilder.ForceRebuildLayoutImmediate(_endTimerObjRt);
    }

    /// <summary>
    /// Builds exactly four rows. For a top-3 player, the first four sorted entries are used and the
    /// user's row keeps its index-based pos. Otherwise three entries plus the user's own entry are
    /// used. With _playerPos 9, the fourth row shows pos 9.
    /// </summary>
    private void ShowLeaderboardResultPanels()
    {
        _reward = 0;
        _playerPos = 0;

        _playerPos = LeaderBoardDataManager.Instance.GetPlayerPosInCurrentLeaderboard(-1);

        // Only a non-negative position looks up a reward, so a negative one keeps _reward at 0.
        if (_playerPos >= 0)
        {
            _reward = LeaderboardPlayerRankHelperV3.GetPlayerRewardFromLeaderboardPosition(_playerPos);
        }

        // Only a real position from 1 to 3 counts as top 3; an unranked user gets their own row
        // added below the first three.
        if (_playerPos >= 1 && _playerPos <= 3)
        {
            _isPlayerInTop3 = true;
        }

        int n = MAX_PANELS_TO_SHOW - 1;

        if (_isPlayerInTop3)
        {
            n += 1;
        }

        var listToShow = LeaderBoardDataManager.Instance.GetSortedLeaderboardList().GetRange(0, n);

        if (!_isPlayerInTop3)
        {
            // The appended row uses the user's live LeaderboardScore.
            listToShow.Add(new KeyValuePair<string, int>(UserWrapper.Instance.SyncId, LeaderBoardDataManager.Instance.LeaderboardScore));
        }

        for (int i = 0; i < MAX_PANELS_TO_SHOW; i++)
        {
            var panelGo = GameObject.Instantiate(_lbResultPanel.GetAsset(), _resultPanelContainerRt);
            var panel = panelGo.GetComponent<LeaderboardPanelV3>();

            var syncId = listToShow[i].Key;
            var score = listToShow[i].Value;
            var pos = i + 1;

            // The sync id match finds the user's row. pos is overwritten only for the appended
            // row, whose index would otherwise show 4.
            if (syncId.Equals(UserWrapper.Instance.SyncId))
            {
                if (!_isPlayerInTop3)
                {
                    pos = _playerPos;
                }

                _userLbPanel = panel;
            }

            panel.Init(syncId, score, pos, true, true);

            // Positions 1 and 2 run the blur setup on all four rows. Position 3 skips index 2, the
            // user's own row. Other positions skip it entirely.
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
    /// With a reward, the label is Claim and the listeners stay as they are. Without one, the label
    /// is Okay and OkayButtonClicked replaces every listener, so the click tracks okay and then
    /// closes via ClaimButtonClicked.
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

    /// <summary>
    /// After one frame and half a second, disables the layout group so it stops placing rows during
    /// the animation, then picks the user's row animation from the tier. Tier_2 and Tier_3 share
    /// one animation.
    /// </summary>
    private IEnumerator PlayAnimation()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(0.5f);

        _verticalLayoutGroup.enabled = false;

        var rankInLeaderboard = LeaderboardPlayerRankHelperV3.ConvertPlayerPosToRank(_playerPos);

        if (rankInLeaderboard == LeaderboardRankV3.Tier_1)
        {
            PlayTier1RankAnimation();
        }
        else if (rankInLeaderboard == LeaderboardRankV3.Tier_2 || rankInLeaderboard == LeaderboardRankV3.Tier_3)
        {
            PlayTier2Tier3RankAnimation();
        }
        else
        {
            PlayTier4RankAnimation();
        }
    }

    /// <summary>
    /// The rank tween starts at 0, and the particle object is switched on 0.91 seconds into the
    /// same sequence.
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
    /// A countdown needs an inactive leaderboard, a future next start timestamp and a TimeManager.
    /// Otherwise, or if the data manager is missing, the texts read Next Event starts and SOON.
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
    /// Keeps only whole days and hours, each followed by a space. For 7500 seconds (2 hours 5
    /// minutes) it returns "2h ". For less than an hour, no part is added.
    /// </summary>
    string GetTimeForNextLeaderboard(long ts)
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
    /// Ranks 1, 2 and 3 get st, nd and rd in the congratulation line. Ranks 4 to 15 get th, so 7
    /// becomes 7th. Every other value, including 0 and negatives, gets the fixed try-again line.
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

    private void SetupTrackingValues()
    {
        if(LeaderBoardDataManager.Instance != null && LeaderBoardDataManager.Instance.CurrentLeaderBoard != null)
        {
            _leaderboardId = LeaderBoardDataManager.Instance.CurrentLeaderBoard.GetLeaderBoardEventID().ToString();
        }
    }

    /// <summary>
    /// Tracks okay and closes directly, never starting a claim.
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
    /// The first click with a reward and no running animation starts the claim. Clicks during the
    /// burst are ignored. Clicks after a claim, or with no reward, close the popup.
    /// </summary>
    public void ClaimButtonClicked()
    {
        if(_isClaimDone == false && _reward > 0 && !_isClaimAnimInProgress)
        {
            _isClaimDone = true;
            _isClaimAnimInProgress = true;
            Track.TrackCounter("dialog", "", "",
                "leaderboard_over", "claim",
                _leaderboardId, track_s, "", "");

            _claimButton.interactable = false;
            _coinsCounter.gameObject.SetActive(true);
            // Starts the counter at the balance less the reward, so 1200 total coins with a 200
            // reward start it at 1000.
            _coinsCounter.Init(Economy.Instance.TotalCoins - _reward);

            // Sends ten coins from the user's reward transform toward the counter. Once they
            // finish, a 0.2 second delay clears the in-progress flag, hides the button and
            // counter, and closes.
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
        Track.TrackCounter("dialog", "", "",
            "leaderboard_over", "okay",
            _leaderboardId, track_s, "", "");
        ClaimButtonClicked();
    }

    /// <summary>
    /// On tap-out, nothing happens when Experiments.PopupUi is 2. Otherwise the tap is tracked and
    /// routed through ClaimButtonClicked, which claims a pending reward with its animation before
    /// closing.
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

    public void ShowLeaderboardScreenButtonClicked ()
    {
        Track.TrackCounter("dialog", "", "",
            "leaderboard_over", "leaderboard",
            _leaderboardId, "", "", "");

        SoundController.instance.PlayTapSound();
        UIController.instance.ShowLeaderboardScreen ("leaderboard_over");
    }

    /// <summary>
    /// The stored leaderboard_screen preference is passed as the first share argument, and the
    /// email subject and message are empty.
    /// </summary>
    public void ShareButtonClicked ()
    {
        SoundController.instance.PlayTapSound();

        string fbMsgEndString = PlayerPrefs.GetString ("leaderboard_screen");
        string fbMsg = "Can you beat me in a game of Word Bingo?" + "\n" + "Download now for free! ";
        string eMailSubject = "";
        string eMailMsg = "";
        Util.ShareTo(fbMsgEndString, fbMsg, eMailSubject, eMailMsg);

        Track.TrackCounter("dialog", "", "",
            "leaderboard_over", "share",
            _leaderboardId, "", "", "");
    }

    /// <summary>
    /// Unregisters the timer text only when a TimeManager instance exists.
    /// </summary>
    public override void DoBeforeHide()
    {
        if(TimeManager.Instance != null)
        {
            TimeManager.Instance.UnregisterUpdatedTextComponent(_nextLbTimer);
        }
    }
}
