/*
 * Drives one leaderboard row. Init stores the reward flags, builds a fresh LeaderboardPlayerModel
 * and fills in the profile image and name, then hands off to UpdateRankAndReward, which derives
 * rank and reward from the position and refreshes the score, rank and reward widgets. After a
 * game, SetupGemRewardText shows the gem gain and PlayGemRewardPanelAnimation returns a DOTween
 * sequence that counts the score up and commits it to the model at the end. Every serialized
 * reference is null-checked, so a prefab may leave any of them unset.
 */
using DG.Tweening;
using WELREREN;
using UnityEngine;

/// <summary>
/// One player's row on a leaderboard: position, profile, score and the reward for the rank, plus
/// the gem (ticket) reward shown on the player's own row after a game.
/// </summary>
public class LeaderboardPlayerPanel : MonoBehaviour
{
    /// <summary>
    /// Sequence timing: two 0.15 s scale steps and then a 0.5 s count, 0.8 s in all when both the
    /// gem panel and the score text exist.
    /// </summary>
    private const float SCORE_COUNT_DURATION = 0.5f;
    private const float GEM_PANEL_SCALE_UP = 1.2f;
    private const float GEM_PANEL_SCALE_DURATION = 0.15f;

    public class LeaderboardPlayerModel
    {
        public string RefId;
        public int Score;
        public int PlayerPosInLeaderboard;
        public LeaderboardPlayerRankHelper.Rank Rank;
        public int Reward;
    }

    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private ProfileImage _profileImage;
    [SerializeField] private WELRERENText _nameText;
    [SerializeField] private WELRERENText _scoreText;
    [SerializeField] private LeaderboardPlayerRank _playerRank;
    [SerializeField] private LeaderboardPlayerRewardPanel _playerRewardPanel;
    [SerializeField] private GameObject _gemRewardPanel;
    [SerializeField] private WELRERENText _gemRewardText;
    [SerializeField] private Transform _gemTransform;

    /// <summary>
    /// Null until Init; UpdateRankAndReward and PlayGemRewardPanelAnimation write into it, so they
    /// must not run before Init.
    /// </summary>
    private LeaderboardPlayerModel _currentPlayerModel;
    /// <summary>
    /// Kept from Init so that later UpdateRankAndReward calls still know whether to compute and
    /// show a reward.
    /// </summary>
    private bool _showReward;
    private bool _useNewGameOverRewardScale;

    public LeaderboardPlayerModel CurrentPlayerModel => _currentPlayerModel;

    public Transform GemTransform => _gemTransform;

    public void Init(string refId, int score, int playerPosInLeaderboard, bool showReward, bool useNewGameOverRewardScale)
    {
        _showReward = showReward;
        _useNewGameOverRewardScale = useNewGameOverRewardScale;
        _currentPlayerModel = new LeaderboardPlayerModel() { RefId = refId, Score = score };

        // When no profile is found, the image and name keep whatever they showed before, which
        // matters when a row object is reused.
        ProfileData profileData = ProfileManager.profileManager.GetProfile(refId);
        if (profileData != null)
        {
            if (_profileImage != null)
            {
                _profileImage.Setup(profileData);
            }
            if (_nameText != null)
            {
                _nameText.text = profileData.Name;
            }
        }

        if (_gemRewardPanel != null)
        {
            _gemRewardPanel.SetActive(false);
        }

        UpdateRankAndReward(playerPosInLeaderboard, score, useNewGameOverRewardScale);
    }

    /// <summary>
    /// Moves the row to a new position; a negative score keeps the current one.
    /// </summary>
    public void UpdateRankAndReward(int playerPosInLeaderboard, int score = -1, bool useNewGameOverRewardScale = false)
    {
        if (score >= 0)
        {
            _currentPlayerModel.Score = score;
        }
        _currentPlayerModel.PlayerPosInLeaderboard = playerPosInLeaderboard;
        _currentPlayerModel.Rank = LeaderboardPlayerRankHelper.ConvertPlayerPosToRank(playerPosInLeaderboard);
        // With rewards off, the model's Reward is 0 rather than the reward for the rank.
        _currentPlayerModel.Reward = _showReward ? LeaderboardPlayerRankHelper.GetPlayerRewardFromLeaderboardRank(_currentPlayerModel.Rank) : 0;

        if (_scoreText != null)
        {
            _scoreText.text = _currentPlayerModel.Score.ToString();
        }
        if (_playerRank != null)
        {
            _playerRank.SetupRank(_currentPlayerModel);
        }
        if (_playerRewardPanel != null)
        {
            _playerRewardPanel.gameObject.SetActive(_showReward);
            if (_showReward)
            {
                // Either the call's flag or the one kept from Init turns the new scale on, so a
                // later call with the default false cannot turn it off.
                _playerRewardPanel.SetupReward(_currentPlayerModel, useNewGameOverRewardScale || _useNewGameOverRewardScale);
            }
        }
    }

    public void SetupGemRewardText(int gemReward)
    {
        if (_gemRewardPanel != null)
        {
            // The text is still written when the reward is 0 or less, for example "+0"; only the
            // panel stays hidden.
            _gemRewardPanel.SetActive(gemReward > 0);
        }
        if (_gemRewardText != null)
        {
            _gemRewardText.text = "+" + gemReward;
        }
    }

    /// <summary>
    /// The gem panel pops while the score counts up to toScore; the gem panel is hidden at the end.
    /// </summary>
    public Sequence PlayGemRewardPanelAnimation(int toScore)
    {
        // The start value is the model's score when the sequence is built, not when it plays.
        int fromScore = _currentPlayerModel.Score;
        Sequence sequence = DOTween.Sequence();

        if (_gemRewardPanel != null)
        {
            sequence.Append(_gemRewardPanel.transform.DOScale(GEM_PANEL_SCALE_UP, GEM_PANEL_SCALE_DURATION));
            sequence.Append(_gemRewardPanel.transform.DOScale(1f, GEM_PANEL_SCALE_DURATION));
        }

        if (_scoreText != null)
        {
            // The tween runs on a float and rounds it each frame, so counting from 120 to 150
            // shows only whole numbers along the way.
            sequence.Append(DOTween.To(x => _scoreText.text = Mathf.RoundToInt(x).ToString(), fromScore, toScore, SCORE_COUNT_DURATION));
        }

        sequence.AppendCallback(() =>
        {
            // The model's score changes only here, so a sequence killed before its end leaves the
            // old score in the model while the text may show a value in between.
            _currentPlayerModel.Score = toScore;
            if (_scoreText != null)
            {
                _scoreText.text = toScore.ToString();
            }
            if (_gemRewardPanel != null)
            {
                _gemRewardPanel.SetActive(false);
            }
        });

        return sequence;
    }
}
