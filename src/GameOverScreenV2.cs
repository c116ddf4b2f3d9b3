/*
 * Runs the game-over popup for a finished multiplayer match, either as a chain of DOTween
 * animations or as an instant static layout. Initialize stores the game, its completion type and
 * whether to animate, and subscribes to static leaderboard popup events. PostShow raises the
 * player's result-screen view count, saves the game, runs the Setup methods and then picks a
 * display path. The Setup methods fill fields such as _reward, _canShowBestWordSection,
 * _showW2eButton, _showNextGameButton and _nextGamesList, which the animation and click handlers
 * read later, so setup must finish first. The animated path hands control from one step's callback
 * to the next: background, profile pictures, result text, winner tag and coins, profile section,
 * then the leaderboard panel (which waits for its continue event), the best-word section or the
 * call-to-action buttons.
 */
using System;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using DG.Tweening;
using ZallaVan;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening.Core.Easing;

/// <summary>
/// Most serialized fields below are scene references set in the Unity inspector. The animation and
/// static methods reveal them with SetActive(true) or by raising CanvasGroup alpha to 1.
/// </summary>
public class GameOverScreenV2 : WellaLor.PopupScreen
{
    [Space]
    [Header("GAMEOBJECT REFERENCES")]

    #region Gameobject references for setting up the element

    [SerializeField] private CoinsCounter _coinsCounter;
    /// <summary>
    /// Both background halves get the same sprite from _bgSpriteBundleReference in SetupBg.
    /// </summary>
    [SerializeField] private WELREREN.WELRERENImage _bgImageLeft;
    [SerializeField] private WELREREN.WELRERENImage _bgImageRight;
    /// <summary>
    /// The user and opponent pictures are filled from cached profiles. PlayProfileSectionAnimation
    /// then moves them from the gameboard HUD positions to the end transforms.
    /// </summary>
    [SerializeField] private ProfileImage _userProfileImage;
    [SerializeField] private ProfileImage _oppProfileImage;
    [SerializeField] private WELREREN.WELRERENText _userScore;
    [SerializeField] private WELREREN.WELRERENText _oppScore;
    [SerializeField] private WELREREN.WELRERENText _userWinCount;
    [SerializeField] private WELREREN.WELRERENText _oppWinCount;
    /// <summary>
    /// The result banner is scaled in and out by PlayResultTextStartAnimation and
    /// PlayResultTextEndAnimation.
    /// </summary>
    [SerializeField] private GameOverResultText _gameOverResultText;
    /// <summary>
    /// Only one of the two leaderboard popups is used per showing, chosen by
    /// LeaderBoardDataManager.IsNewLeaderboardEnabled. The same test is repeated in setup, show and
    /// continue.
    /// </summary>
    [SerializeField] private GameOverLeaderboardPopup _gameOverLeaderboardPopup;
    [SerializeField] private GameOverLeaderboardPopupV2 _gameOverLeaderboardPopupV2;
    [SerializeField] private GameOverBestWordSection _gameOverBestWordSection;
    /// <summary>
    /// The rematch button's visibility comes from _showRematchButton, which
    /// CheckAndShowRematchButton sets.
    /// </summary>
    [SerializeField] private GameObject _rematchButton;
    [SerializeField] private GameObject _chatButton;
    [SerializeField] private AddFriendButton _addFriendButton;
    /// <summary>
    /// This transform is passed to the toaster that AddFriendButtonClicked shows.
    /// </summary>
    [SerializeField] private Transform _addFriendToasterTransform;
    /// <summary>
    /// At most one of the two winner tags is activated: the user's for WON, the opponent's for
    /// LOST, and neither for DRAW.
    /// </summary>
    [SerializeField] private GameObject _userWinnerTag;
    [SerializeField] private GameObject _oppWinnerTag;
    [SerializeField] private WELREREN.WELRERENText _coinRewardText;
    [SerializeField] private GameObject _w2eButton;
    [SerializeField] private GameObject _nextGameButton;
    [SerializeField] private GameObject _randomMatchButton;
    [SerializeField] private GameObject _homeButton;
    [SerializeField] private GameObject _reviewBoardButton;
    [SerializeField] private WELREREN.WELRERENText _w2eButtonText;
    [SerializeField] private WELREREN.WELRERENText _nextGameButtonText;
    [SerializeField] private ProfileImage _nextGameButtonProfileImage;
    [SerializeField] private WELREREN.WELRERENText _ticketCollectedText;
    /// <summary>
    /// The ticket pops in by scale in CheckAndPlayTicketAnimation. Its transform is also the target
    /// handed to the V2 leaderboard popup's main animation.
    /// </summary>
    [SerializeField] private GameObject _ticket;
    /// <summary>
    /// These two groups are faded in by the ticket animation and faded out to 0 by
    /// OnGemAnimationSequenceComplete.
    /// </summary>
    [SerializeField] private CanvasGroup _ticketTextContainerCanvasGroup;
    [SerializeField] private CanvasGroup _ticketCanvasGroup;

    #endregion

    /// <summary>
    /// The sprite bundle below supplies the one sprite shared by both background images.
    /// </summary>
    [Space]
    [Header("ASSET REFERENNCES")]

    #region Asset references

    [SerializeField] private SpriteBundleReference _bgSpriteBundleReference;

    #endregion

    #region Profile image animation references

    /// <summary>
    /// The start transforms are not read by the methods here. The profile pictures start from the
    /// gameboard HUD positions instead.
    /// </summary>
    [Space]
    [Header("PROFILE IMAGE ANIMATION REFERENCES")]
    [SerializeField] private RectTransform _userProfileStartTransform;
    [SerializeField] private RectTransform _oppProfileStartTransform;
    /// <summary>
    /// These are the DOMove targets the profile pictures fly to, 0.2s after the scale-up begins.
    /// </summary>
    [SerializeField] private Transform _userProfileEndTransform;
    [SerializeField] private Transform _oppProfileEndTransform;
    /// <summary>
    /// The name and score groups fade to alpha 1 over 0.3s once the pictures have landed and scaled
    /// back.
    /// </summary>
    [SerializeField] private CanvasGroup _userNameCanvasGroup;
    [SerializeField] private CanvasGroup _oppNameCanvasGroup;
    [SerializeField] private CanvasGroup _userScoreCanvasGroup;
    [SerializeField] private CanvasGroup _oppScoreCanvasGroup;

    #endregion

    #region BG animation references

    [Space]
    [Header("BG ANIMATION REFERENCES")]
    [SerializeField] private RectTransform _maskImageLeft;
    [SerializeField] private RectTransform _maskImageRight;

    #endregion

    #region Result text animation references

    [Space]
    [Header("RESULT TEXT ANIMATION REFERENCES")]
    [SerializeField] private GameObject _confettiLeft;
    [SerializeField] private GameObject _confettiRight;
    [SerializeField] private GameObject _shine;

    #endregion

    /// <summary>
    /// The shine slides along local X to this value over 1 second, starting 0.45s into the result
    /// text animation.
    /// </summary>
    private const float SHINE_OBJ_FINAL_POS_X = 800f;

    #region Coin animation references

    /// <summary>
    /// The coin animation uses three references: a container group faded in before the burst, the
    /// burst start position, and the Y position the reward text rises to.
    /// </summary>
    [Space]
    [Header("COIN ANIMATION")]
    [SerializeField] private CanvasGroup _coinRewardContianerCanvasGroup;
    [SerializeField] private Transform _coinsAnimStartPos;
    [SerializeField] private Transform _coinsRewardTextEndTransformPos;

    #endregion

    /// <summary>
    /// The profile section snaps to its start transform, then moves to its end transform over 0.35s
    /// while fading in.
    /// </summary>
    [Space]
    [Header("PROFILE SECTION")]

    #region Profile section references

    [SerializeField] private CanvasGroup _profileSectionCanvasGroup;
    [SerializeField] private Transform _profileSectionTransform;
    [SerializeField] private Transform _profileSectionStartTranformPos;
    [SerializeField] private Transform _profileSectionEndTransformPos;
    [SerializeField] private CanvasGroup _vsStatCanvasGroup;

    #endregion

    /// <summary>
    /// The best-word section slides from start to end position with an OutBack ease. The rematch,
    /// chat and add-friend groups fade in alongside it.
    /// </summary>
    [Space]
    [Header("BEST WORD SECTION")]

    #region Best word references

    [SerializeField] private Transform _bestWordSectionStartPos;
    [SerializeField] private Transform _bestWordSectionEndPos;
    [SerializeField] private CanvasGroup _rematchButtonCanvasGroup;
    [SerializeField] private CanvasGroup _chatButtonCanvasGroup;
    [SerializeField] private CanvasGroup _addFriendButtonCanvasGroup;

    #endregion

    /// <summary>
    /// The call-to-action groups fade in one after another, 0.2s apart, in PlayCTAAnimation.
    /// </summary>
    [Space]
    [Header("CTA ANIMATION")]

    #region CTA references

    [SerializeField] private CanvasGroup _w2eButtonCanvsGroup;
    [SerializeField] private CanvasGroup _randomMatchButtonCanvasGroup;
    [SerializeField] private CanvasGroup _nextGameButtonCanvsGroup;
    [SerializeField] private CanvasGroup _homeButtonCanvsGroup;
    [SerializeField] private CanvasGroup _reviewBoardButtonCanvasGroup;

    #endregion

    /// <summary>
    /// When the leaderboard panel is dismissed, it moves to this final transform while its canvas
    /// group fades to 0 over 0.5s.
    /// </summary>
    [Space]
    [Header("LEADERBOARD GAMEOVER PANEL SECTION")]

    #region Leaderboard

    [SerializeField] private Transform _leadearboardPanelFinalPosTransform;
    [SerializeField] private CanvasGroup _leadearboardPanelCanvasGroup;

    #endregion

    /// <summary>
    /// This field is set only in Initialize from parameters[0]. Nearly every setup method and click
    /// handler dereferences it.
    /// </summary>
    private MultiPlayerGame _mpGame;
    /// <summary>
    /// The completion type is computed once per Initialize. It drives the reward amount, sounds,
    /// confetti, winner tags and leaderboard and ticket eligibility.
    /// </summary>
    private MultiPlayerGame.GameCompletionType _gameCompletionStatus;
    /// <summary>
    /// The three flags are decided during SetupCTA. Both display paths read them to decide which
    /// buttons to reveal.
    /// </summary>
    private bool _showW2eButton = false;
    private bool _showRematchButton = true;
    private bool _showNextGameButton = false;
    /// <summary>
    /// This list is rebuilt on every PostShow. Entry 0 supplies the next-game button's picture and
    /// label, and it is the game NextGameButtonClicked opens.
    /// </summary>
    private List<MultiPlayerGame> _nextGamesList;
    /// <summary>
    /// This flag is set to true only by SetupBestWordSection. It decides whether the best-word step
    /// runs in both paths.
    /// </summary>
    private bool _canShowBestWordSection = false;
    /// <summary>
    /// _reward holds the completion reward after Economy conversion. The reward text, the starting
    /// coin count and the coin-animation gate all read it.
    /// </summary>
    private int _reward;
    /// <summary>
    /// The flag is true from the start of the animated path until the call-to-action sequence
    /// completes. While it is true, the hardware back button is ignored.
    /// </summary>
    private bool _isGameOverAnimInProgress = false;
    private bool _playGameOverAnim;


    #region Statics

    private const float PROFILE_ANIM_SEQUENCE_START_TIME = .7f;
    /// <summary>
    /// The profile section animation is started at PROFILE_ANIM_START_TIME + PROFILE_PIC_MOVE_TIME,
    /// which is 0 + 0.2 = 0.2s into the opening sequence.
    /// </summary>
    private const float PROFILE_ANIM_START_TIME = 0f;
    /// <summary>
    /// %COINS% is replaced with the converted W2E reward, so a reward of 25 gives "Watch for +25 "
    /// followed by the TextMeshPro sprite tag.
    /// </summary>
    private const string W2E_BUTTON_STR = "Watch for +%COINS% <sprite=2>";
    private const float PROFILE_PIC_MOVE_TIME = .2f;
    private const float PROFILE_PIC_SCALE_TIME = .2f;
    /// <summary>
    /// %NAME% is replaced with the opponent's first name before the toaster is shown.
    /// </summary>
    private const string ADD_FRIEND_TEXT = "%NAME% has been added as your friend";
    #endregion

    /// <summary>
    /// parameters[0] must be the MultiPlayerGame and an optional parameters[1] bool chooses
    /// animation. The static event handlers added here are removed in OnDestroy.
    /// </summary>
    public override WellaLor.BaseScreen Initialize(params object[] parameters)
    {
        // The flag is reset on every call so an earlier false does not carry over to a later
        // showing.
        _playGameOverAnim = true;
        if (parameters.Length > 0)
        {
            // The explicit cast throws InvalidCastException if the first parameter is not a
            // MultiPlayerGame.
            _mpGame = (MultiPlayerGame)parameters[0];

            _gameCompletionStatus = _mpGame.DetermineGameCompletionType();

            // The second parameter is honoured only when exactly two are passed and it is a bool.
            // For example, (game, false) shows the static screen, while (game, "x") or three
            // parameters keep the animation.
            if (parameters.Length == 2)
            {
                if (parameters[1] is bool)
                {
                    _playGameOverAnim = (bool)parameters[1];
                }
            }
        }

        // This only logs through PSGameUtil. Execution continues to the subscriptions and
        // base.Initialize.
        if (_mpGame == null)
        {
            PSGameUtil.LogException("GameOverScreenV2", "Initialize", "Mp Game is null : Please fix the issue, It can never be null", new Exception("Mp game is "));
        }

        // Either popup's continue button resumes the chain through
        // ContinuePostLeaderboardAnimation. The V2 gem-sequence event fades the ticket out.
        GameOverLeaderboardPopup.OnContinueButtonClicked += ContinuePostLeaderboardAnimation;
        GameOverLeaderboardPopupV2.OnContinueButtonClicked += ContinuePostLeaderboardAnimation;
        GameOverLeaderboardPopupV2.OnGemAnimationSequenceComplete += OnGemAnimationSequenceComplete;
        return base.Initialize(parameters);
    }

    /// <summary>
    /// The order matters: the view count is raised before any eligibility check, because the
    /// leaderboard, ticket and coin steps require the count to be at most 1, or exactly 1, after
    /// the increment.
    /// </summary>
    public override void PostShow()
    {
        base.PostShow();
        // On the first showing a count of 0 becomes 1 and qualifies for the one-time steps. A
        // later showing yields 2 and skips them.
        _mpGame.CurrentPlayer.PlayerResultScreenView = _mpGame.CurrentPlayer.PlayerResultScreenView + 1;

        // The game is saved and synced right after the increment so the new view count is stored
        // with it.
        _mpGame.SaveAndSyncGame();
        // The game is marked as completed only when the current player is not already in
        // CompletedState.
        if (_mpGame.CurrentPlayer.GameStatus != StateMachine.StateMachineManager.GameStates.CompletedState)
        {
            _mpGame.SetCurrentGameAsCompleted(true);
        }
        // SetupReward must run before SetupCoinsRewardText and the coin animation, because both
        // read _reward.
        SetupReward();
        SetupCoinsCounter();
        SetupBg();
        SetupProfileImages();
        SetupScore();
        SetupVsStats();
        SetupResultText();
        // The leaderboard and best-word setups decide which branch PlayProfileBgAnimation takes
        // later on.
        SetupLeaderboardSection();
        SetupBestWordSection();
        SetupCoinsRewardText();
        // SetupCTA must run before either display path, since both read the button flags it sets.
        SetupCTA();
        if (_playGameOverAnim)
        {
            StartCoroutine(PlayGameOverScreenAnimation());
        }
        else
        {
            ShowStaticGameOverScreen();
        }
        // The ticket label is written after the display path has started. Its container only
        // becomes visible when CheckAndPlayTicketAnimation fades it in.
        SetupTicketCollectedText();
    }

    /// <summary>
    /// The base reward comes from RuntimeWrapper for WON, LOST or DRAW. Any other completion type,
    /// such as WON_BY_RESIGN, passes 0 into GetValueForNewEconomy.
    /// </summary>
    private void SetupReward()
    {
        _reward = 0;
        if (_gameCompletionStatus == MultiPlayerGame.GameCompletionType.WON)
        {
            _reward = RuntimeWrapper.GameCompleteReward.won;
        }
        else if (_gameCompletionStatus == MultiPlayerGame.GameCompletionType.LOST)
        {
            _reward = RuntimeWrapper.GameCompleteReward.loss;
        }
        else if (_gameCompletionStatus == MultiPlayerGame.GameCompletionType.DRAW)
        {
            _reward = RuntimeWrapper.GameCompleteReward.draw;
        }

        _reward = Economy.Instance.GetValueForNewEconomy(_reward);
    }

    private void SetupCoinsCounter()
    {
        _coinsCounter.Init(-1, false);

    }

    /// <summary>
    /// One asset fetch is assigned to both halves through a chained assignment.
    /// </summary>
    private void SetupBg()
    {
        _bgImageLeft.sprite = _bgImageRight.sprite = _bgSpriteBundleReference.GetAsset();
    }

    /// <summary>
    /// The user's profile is looked up by the local RefId and the opponent's by the game's opponent
    /// RefId, both with the second argument false.
    /// </summary>
    private void SetupProfileImages()
    {

        var profileData = ProfileManager.profileManager.GetProfile(Game.GameInstance.RefId, false);
        _userProfileImage.Setup(profileData, false, false);

        var opProfileData = ProfileManager.profileManager.GetProfile(_mpGame.GetOpponentRefId(), false);
        _oppProfileImage.Setup(opProfileData, false, false);

    }

    private void SetupScore()
    {
        _userScore.text = _mpGame.GetUserScore(true).ToString();
        _oppScore.text = _mpGame.GetOpponentScore(-1).ToString();
    }

    /// <summary>
    /// The win counts shown are per-opponent totals from VersusStatsDataManager, not counts from
    /// this game.
    /// </summary>
    private void SetupVsStats()
    {
        var versusStats = VersusStatsDataManager.instance.GetVersusStatForOpponentRefId(_mpGame.GetOpponentRefId());

        _userWinCount.text = versusStats.PlayerWins.ToString();
        _oppWinCount.text = versusStats.OpponentWins.ToString();

    }

    /// <summary>
    /// This reads the player's stored GameCompletionStatus rather than _gameCompletionStatus
    /// computed in Initialize.
    /// </summary>
    private void SetupResultText()
    {
        _gameOverResultText.InitUI(_mpGame.CurrentPlayer.GameCompletionStatus);
    }

    /// <summary>
    /// Only the matching popup is initialised here. It is activated and animated later, in
    /// ShowLeadearboardPanel.
    /// </summary>
    private void SetupLeaderboardSection()
    {
        if (CanShowLeaderboardPopup())
        {
            if (!LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled())
            {
                _gameOverLeaderboardPopup.Init(_mpGame);
            }
            else
            {
                _gameOverLeaderboardPopupV2.Init(_mpGame);
            }
        }
    }

    /// <summary>
    /// When there is nothing to show, the section is deactivated up front so neither display path
    /// reveals it.
    /// </summary>
    private void SetupBestWordSection()
    {
        if (CanShowBestPlayerSection())
        {
            _canShowBestWordSection = true;
            _gameOverBestWordSection.InitUI(_mpGame, _gameCompletionStatus);
        }
        else
        {
            _gameOverBestWordSection.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The method returns true only for WON, DRAW or LOST results where at least one player has a
    /// non-null best word with non-empty text. Resign and timeout results always return false.
    /// </summary>
    private bool CanShowBestPlayerSection()
    {
        bool status = false;
        if (_gameCompletionStatus == MultiPlayerGame.GameCompletionType.WON ||
         _gameCompletionStatus == MultiPlayerGame.GameCompletionType.DRAW ||
         _gameCompletionStatus == MultiPlayerGame.GameCompletionType.LOST)
        {
            if (_mpGame.CurrentPlayer.BestWordFormed != null &&
               !string.IsNullOrEmpty(_mpGame.CurrentPlayer.BestWordFormed.word))
            {
                status = true;
            }

            if (_mpGame.OpponentPlayer.BestWordFormed != null &&
                !string.IsNullOrEmpty(_mpGame.OpponentPlayer.BestWordFormed.word))
            {
                status = true;
            }
        }

        return status;
    }

    /// <summary>
    /// With a reward of 30, this produces "+30" followed by the sized sprite tag. With withCoin
    /// false it produces just "+30", which is the form used once the coins start flying.
    /// </summary>
    private void SetupCoinsRewardText(bool withCoin = true)
    {
        var coinsRewardStringBuilder = new StringBuilder();
        coinsRewardStringBuilder.Append("+");
        coinsRewardStringBuilder.Append(_reward);
        if (withCoin)
        {
            coinsRewardStringBuilder.Append(" <size=60><sprite index=2></size>");
        }

        _coinRewardText.text = coinsRewardStringBuilder.ToString();
    }

    /// <summary>
    /// Each check sets one flag. CheckAndShowNextGameOrRandomMatchButton also fills _nextGamesList
    /// and the next-game button's picture and label.
    /// </summary>
    private void SetupCTA()
    {
        CheckAndShowW2EButton();
        CheckAndShowNextGameOrRandomMatchButton();
        CheckAndShowRematchButton();
    }

    /// <summary>
    /// The method returns early unless the new leaderboard is enabled and active and the result is
    /// WON, DRAW or LOST. A ticket count of 3 becomes "x3". A count of zero or below leaves the
    /// text as it was.
    /// </summary>
    private void SetupTicketCollectedText()
    {
        if (!LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled() ||
        !LeaderBoardDataManager.Instance.IsLeaderBoardActive() ||
        (_gameCompletionStatus != MultiPlayerGame.GameCompletionType.WON &&
        _gameCompletionStatus != MultiPlayerGame.GameCompletionType.DRAW &&
        _gameCompletionStatus != MultiPlayerGame.GameCompletionType.LOST))
        {
            return;
        }

        int tickets = _mpGame.GetNewLbCollectedTickets();
        if (tickets > 0)
        {
            var resultStringBuilder = new StringBuilder();
            resultStringBuilder.Append("x");
            resultStringBuilder.Append(tickets);
            _ticketCollectedText.text = resultStringBuilder.ToString();
        }
    }

    /// <summary>
    /// For FTUE games the button is hidden and the method returns. Otherwise the label is always
    /// filled in, even if the button stays hidden.
    /// </summary>
    private void CheckAndShowW2EButton()
    {
        if (_mpGame.IsFTUEGame)
        {
            _w2eButton.gameObject.SetActive(false);
            _showW2eButton = false;
            return;
        }
        // Whether an ad is available is checked once here, at setup time.
        bool canShowW2E = GamesAdsManager.instance.CanShowRewardedVideoAd();
        var rewardCoinsForW2e = Game.GameInstance.IsPayer ? RuntimeWrapper.W2ERewardForPayer : RuntimeWrapper.W2ERewardForNonPayer;
        rewardCoinsForW2e = Economy.Instance.GetValueForNewEconomy(rewardCoinsForW2e);
        _w2eButtonText.text = W2E_BUTTON_STR.Replace("%COINS%", rewardCoinsForW2e.ToString());

        // The player is eligible after playing more than GamesToPlayBeforeW2EShown games, or while
        // holding fewer coins than MaximumCoinsForSwap. For example, with a threshold of 5, a
        // player with 6 games qualifies whatever their balance.
        _showW2eButton = (Game.GameInstance.TotalGamesPlayed > RuntimeWrapper.GamesToPlayBeforeW2EShown) ||
        Economy.Instance.TotalCoins < MultiPlayerGame.MaximumCoinsForSwap;

        // The SetActive here requires both an available ad and eligibility. _showW2eButton itself
        // holds only the eligibility result.
        _w2eButton.gameObject.gameObject.SetActive(canShowW2E && _showW2eButton);
    }

    /// <summary>
    /// The rematch button is hidden only for the Gb1 grid. Every other grid type shows it.
    /// </summary>
    private void CheckAndShowRematchButton()
    {
        if (_mpGame.GridType == MultiPlayerGame.GameboardGridType.Gb1)
        {
            _showRematchButton = false;
            return;
        }
        _showRematchButton = true;
    }

    /// <summary>
    /// The method keeps "your move" games that are online and whose current player has accepted
    /// them. A null list counts as 0 games.
    /// </summary>
    private void CheckAndShowNextGameOrRandomMatchButton()
    {
        _nextGamesList = new List<MultiPlayerGame>();
        List<MultiPlayerGame> mpGameList = MultiplayerGameDataManager.instance.GetYourMoveMpGamesList();
        int mpGameListLength = mpGameList?.Count ?? 0;
        for (int i = 0; i < mpGameListLength; i++)
        {
            if (MultiplayerGameDataManager.instance.IsGameOffline(mpGameList[i]))
            {
                continue;
            }
            if (mpGameList[i] != null && mpGameList[i].CurrentPlayer != null &&
            mpGameList[i].CurrentPlayer.AcceptedGame)
            {
                _nextGamesList.Add(mpGameList[i]);
            }
        }

        // With no qualifying games, the random-match button is revealed in place of the next-game
        // button.
        int availbaleGames = _nextGamesList.Count;
        if (availbaleGames == 0)
        {
            _showNextGameButton = false;
        }
        else
        {
            _showNextGameButton = true;
            SetupNextGameButton();
        }
    }

    /// <summary>
    /// When no cached profile exists, a ProfileData is built from the game's opponent RefId, Fb id
    /// and name, so the picture setup always receives an object.
    /// </summary>
    private void SetupNextGameButton()
    {
        var game = _nextGamesList[0];
        var profileData = ProfileManager.profileManager.GetProfile(game.GetOpponentRefId(), false);
        if (profileData == null)
        {
            profileData = new ProfileData(game.GetOpponentRefId(), game.GetOpponentFbId(), game.GetOpponentName(), 3);
        }
        _nextGameButtonProfileImage.Setup(profileData, false, false);
        var stringBuilder = new StringBuilder();
        stringBuilder.Append("Play with");
        stringBuilder.Append(" ");
        stringBuilder.Append(GetOppNameForNextGameButton(game.GetOpponentName()));
        _nextGameButtonText.text = stringBuilder.ToString();
    }

    /// <summary>
    /// A first name of 13 or more characters is cut to its first 10 characters plus "...". For
    /// example, "ABCDEFGHIJKLM" becomes "ABCDEFGHIJ...", while a 12-character name is kept whole.
    /// </summary>
    private string GetOppNameForNextGameButton(string name)
    {
        var stringBuilder = new StringBuilder(Util.GetFirstName(name));
        if (stringBuilder.Length >= 13)
        {
            string outcome = stringBuilder.ToString(0, 10);
            stringBuilder = new StringBuilder(outcome);
            stringBuilder.Append("...");
        }
        return stringBuilder.ToString();
    }

    #region Animation methods

    /// <summary>
    /// The outer sequence holds only the background tweens and the 0.2s callback. Everything after
    /// that is driven by chained callbacks, so this coroutine finishes long before the chain ends.
    /// </summary>
    private IEnumerator PlayGameOverScreenAnimation()
    {
        _isGameOverAnimInProgress = true;
        Sequence s = DOTween.Sequence();
        s.Insert(0f, PlayBgAnimation());

        s.InsertCallback(PROFILE_ANIM_START_TIME + PROFILE_PIC_MOVE_TIME, () =>
        {
            PlayProfileSectionAnimation();
        });

        yield return s.WaitForCompletion();
    }

    /// <summary>
    /// Each mask is offset by Screen.width horizontally and by half of it vertically, in opposite
    /// directions. After 0.5s each is anchored back to zero over 0.2s.
    /// </summary>
    private Sequence PlayBgAnimation()
    {
        Sequence s = DOTween.Sequence();
        float durationOfPlay = 0.5f;
        // Screen.width / 2 is integer division, so a 1081-pixel-wide screen moves the left mask
        // 1081 left and 540 up.
        _maskImageLeft.position = new Vector3(_maskImageLeft.position.x - (Screen.width),
        _maskImageLeft.position.y + (Screen.width / 2));
        _maskImageRight.position = new Vector3(_maskImageRight.position.x + (Screen.width),
        _maskImageRight.position.y - (Screen.width / 2));

        // The anchor tweens are created inside the callback, so they are not part of the returned
        // 0.5s sequence.
        s.InsertCallback(durationOfPlay, () =>
        {
            _maskImageLeft.DOAnchorPos(Constants.VECTOR3_ZERO, PROFILE_PIC_MOVE_TIME);
            _maskImageRight.DOAnchorPos(Constants.VECTOR3_ZERO, PROFILE_PIC_MOVE_TIME);
        });
        return s;
    }

    /// <summary>
    /// PLays the profile section animation.
    /// </summary>
    private void PlayProfileSectionAnimation()
    {
        // Timeline: the pictures scale to 1.5x over 0.0–0.2s and move to the end transforms over
        // 0.2–0.4s. They scale back over 0.4–0.5s, the names and scores fade in over 0.5–0.8s, and
        // the result text starts when the sequence completes.
        Sequence s = DOTween.Sequence();
        RectTransform userRectTransform = _userProfileImage.GetComponent<RectTransform>();
        RectTransform oppRectTransform = _oppProfileImage.GetComponent<RectTransform>();

        // The pictures start at the gameboard HUD picture positions, so they appear to fly out of
        // the board.
        userRectTransform.position = GameboardTopHUD.Instance.UserProfileImageRT.position;
        oppRectTransform.position = GameboardTopHUD.Instance.OppProfileImageRT.position;

        // The original scales are captured before any tween so the scale-back restores exactly the
        // starting size.
        Vector3 userProfilePicBackScale = userRectTransform.transform.localScale;
        s.InsertCallback(PROFILE_ANIM_START_TIME, () =>
        {
            _userProfileImage.gameObject.SetActive(true);
            _oppProfileImage.gameObject.SetActive(true);
        });
        s.Insert(PROFILE_ANIM_START_TIME, userRectTransform.DOScale(userProfilePicBackScale * 1.5f, PROFILE_PIC_MOVE_TIME));
        Vector3 oppPicBackScale = oppRectTransform.transform.localScale;
        s.Insert(PROFILE_ANIM_START_TIME, oppRectTransform.DOScale(oppRectTransform.localScale * 1.5f, PROFILE_PIC_MOVE_TIME));
        float fxValue = PROFILE_ANIM_START_TIME + PROFILE_PIC_MOVE_TIME;
        s.Insert(fxValue, userRectTransform.DOMove(_userProfileEndTransform.position, PROFILE_PIC_MOVE_TIME));
        s.Insert(fxValue, oppRectTransform.DOMove(_oppProfileEndTransform.position, PROFILE_PIC_MOVE_TIME));

        float scaleBackTime = fxValue + PROFILE_PIC_MOVE_TIME;
        s.Insert(scaleBackTime, userRectTransform.DOScale(userProfilePicBackScale, 0.1f));
        s.Insert(scaleBackTime, oppRectTransform.DOScale(oppPicBackScale, 0.1f));

        float finalPlayTime = scaleBackTime + 0.1f;
        s.Insert(finalPlayTime, _userNameCanvasGroup.DOFade(1f, 0.3f));
        s.Insert(finalPlayTime, _userScoreCanvasGroup.DOFade(1f, 0.3f));
        s.Insert(finalPlayTime, _oppNameCanvasGroup.DOFade(1f, 0.3f));
        s.Insert(finalPlayTime, _oppScoreCanvasGroup.DOFade(1f, 0.3f));
        // The ticket check runs at 0.5s, together with the name and score fades.
        s.InsertCallback(finalPlayTime, () =>
        {
            CheckAndPlayTicketAnimation();
        });
        s.OnComplete(() =>
        {
            PlayResultTextStartAnimation();
        });
    }

    /// <summary>
    /// The animation plays only when the view count is at most 1, the new leaderboard is enabled
    /// and active, the result is WON, DRAW or LOST, and at least one ticket was collected.
    /// Otherwise the method returns.
    /// </summary>
    private void CheckAndPlayTicketAnimation()
    {
        if(!(_mpGame.CurrentPlayer.PlayerResultScreenView <= 1 &&
        LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled() &&
        LeaderBoardDataManager.Instance.IsLeaderBoardActive() &&
        (_gameCompletionStatus == MultiPlayerGame.GameCompletionType.WON ||
        _gameCompletionStatus == MultiPlayerGame.GameCompletionType.DRAW ||
        _gameCompletionStatus == MultiPlayerGame.GameCompletionType.LOST)) ||
        _mpGame.GetNewLbCollectedTickets() == 0)
        {
            return;
        }
        Sequence s = DOTween.Sequence();
        // The final scale is captured before the ticket is zeroed. The ticket then grows to 1.1x
        // by 0.2s and settles back by 0.4s, and its text fades in over 0.3–0.5s.
        Vector3 finalScale = _ticket.transform.localScale;
        _ticket.transform.localScale = Constants.VECTOR3_ZERO;
        _ticket.SetActive(true);
        s.Insert(0f, _ticket.transform.DOScale(finalScale * 1.1f, .2f));
        s.Insert(.2f, _ticket.transform.DOScale(finalScale, .2f));
        s.Insert(.3f, _ticketTextContainerCanvasGroup.DOFade(1f, .2f));
    }

    /// <summary>
    /// This is raised by the V2 leaderboard popup. It fades both the ticket and its text to 0 over
    /// 0.1s.
    /// </summary>
    private void OnGemAnimationSequenceComplete()
    {
        Sequence s = DOTween.Sequence();
        s.Insert(0f, _ticketTextContainerCanvasGroup.DOFade(0f, .1f));
        s.Insert(0f, _ticketCanvasGroup.DOFade(0f, .1f));
    }

    /// <summary>
    /// Plays the result text start animation.
    /// </summary>
    private void PlayResultTextStartAnimation()
    {
        // Timeline: the banner starts at 1.5x and shrinks to 0.8x by 0.2s, then returns to 1x over
        // 0.3–0.45s. The shine slides over 0.45–1.45s, and the winner tag step starts at 1.15s,
        // before the shine finishes.
        Sequence s = DOTween.Sequence();
        Vector3 resultTextVector = _gameOverResultText.transform.localScale;
        // The banner is enlarged before it is activated, so its first visible frame is already at
        // 1.5x.
        _gameOverResultText.transform.localScale = resultTextVector * 1.5f;
        _gameOverResultText.gameObject.SetActive(true);
        s.Insert(0, _gameOverResultText.transform.DOScale(resultTextVector * .8f, .2f));

        s.InsertCallback(0f, () =>
        {
            CheckAndPlayGameResultSound();
        });

        if (CanPlayConfettiAnimtion())
        {
            s.InsertCallback(0f, () =>
            {
                PlayConfettiAnimation();
            });
        }

        s.Insert(.3f, _gameOverResultText.transform.DOScale(resultTextVector, .15f));

        s.InsertCallback(.45f, () => _shine.SetActive(true));
        s.Insert(.45f, _shine.transform.DOLocalMoveX(SHINE_OBJ_FINAL_POS_X, 1f));
        s.InsertCallback(1.15f, () => PlayWinnerTagAnimation());

    }

    /// <summary>
    /// Only a plain WON plays the win sound. DRAW, LOST and every other completion type play the
    /// loss sound.
    /// </summary>
    private void CheckAndPlayGameResultSound()
    {
        if (_gameCompletionStatus == MultiPlayerGame.GameCompletionType.WON)
        {
            SoundController.instance.PlayWinSound();
        }
        else
        {
            SoundController.instance.PlayLossSound();
        }
    }

    private bool CanPlayConfettiAnimtion()
    {
        return _gameCompletionStatus == MultiPlayerGame.GameCompletionType.WON;
    }

    private void PlayConfettiAnimation()
    {
        _confettiLeft.gameObject.SetActive(true);
        _confettiRight.gameObject.SetActive(true);
    }

    /// <summary>
    /// Completion types other than WON, LOST and DRAW skip the tag and coins and go straight to the
    /// banner's exit.
    /// </summary>
    private void PlayWinnerTagAnimation()
    {
        var s = DOTween.Sequence();
        if (_gameCompletionStatus != MultiPlayerGame.GameCompletionType.WON &&
        _gameCompletionStatus != MultiPlayerGame.GameCompletionType.LOST &&
        _gameCompletionStatus != MultiPlayerGame.GameCompletionType.DRAW)
        {
            s.InsertCallback(0, () =>
            {
                PlayResultTextEndAnimation();
            });
        }
        else
        {
            // Inside this branch the status is WON, LOST or DRAW, so isUser is true only for WON.
            // A LOST result therefore picks the opponent's tag.
            bool isUser = _gameCompletionStatus == MultiPlayerGame.GameCompletionType.WON ||
            _gameCompletionStatus == MultiPlayerGame.GameCompletionType.WON_BY_RESIGN ||
            _gameCompletionStatus == MultiPlayerGame.GameCompletionType.WON_BY_TIMEOUT;

            if (CanShowWinnerTag())
            {
                GameObject winnerTag = isUser ? _userWinnerTag : _oppWinnerTag;
                var ogWinnerTagScale = winnerTag.transform.localScale;
                // With an original scale of 1, the tag jumps to 1.2, shrinks to 0.96 over 0.25s,
                // then returns to 1 over 0.15s.
                winnerTag.transform.localScale = winnerTag.transform.localScale * 1.2f;
                winnerTag.gameObject.SetActive(true);
                var tagScale = winnerTag.transform.localScale;
                s.Insert(0, winnerTag.transform.DOScale(tagScale * 0.8f, 0.25f));
                s.Insert(.25f, winnerTag.transform.DOScale(ogWinnerTagScale, 0.15f));
            }

            // The coin step runs only on a view count of exactly 1 with a positive reward. Its
            // chain continues through PostCoinsCounterAnimComplete. Otherwise the banner exit
            // starts after 0.4s.
            if (_mpGame.CurrentPlayer.PlayerResultScreenView == 1 && CanShowCoinsRewardAnimation())
            {
                s.Insert(.2f, PlayCoinsAnimation());
            }
            else
            {
                s.InsertCallback(0.4f, () => PlayResultTextEndAnimation());
            }
        }
    }

    private bool CanShowWinnerTag()
    {
        return _gameCompletionStatus == MultiPlayerGame.GameCompletionType.WON ||
        _gameCompletionStatus == MultiPlayerGame.GameCompletionType.LOST;
    }

    /// <summary>
    /// Timeline: the counter is set up at 0.1s, the reward container appears and fades in over
    /// 0.15–0.3s, and the coins fly at 0.35s. The returned sequence is inserted at 0.2s into the
    /// winner tag sequence.
    /// </summary>
    private Sequence PlayCoinsAnimation()
    {
        var s = DOTween.Sequence();

        s.InsertCallback(.1f, () =>
        {
            // With a balance of 500 and a reward of 50, the counter starts at 450.
            int startCoins = Economy.instance.TotalCoins - _reward;
            _coinsCounter.Init(startCoins, true);
            _coinsCounter.gameObject.SetActive(true);
        });

        s.InsertCallback(.15f, () =>
        {
            _coinRewardContianerCanvasGroup.gameObject.SetActive(true);
        });

        s.Insert(.15f, _coinRewardContianerCanvasGroup.DOFade(1, .15f));
        s.InsertCallback(.35f, () => PlayCoinsFlyAnimation());

        return s;
    }


    private bool CanShowCoinsRewardAnimation()
    {
        return _reward > 0;
    }


    /// <summary>
    /// Plays the coins fly animation.
    /// </summary>
    private void PlayCoinsFlyAnimation()
    {
        // The amount is recomputed the same way SetupReward computes it. A change to either
        // calculation should be mirrored in the other.
        int value = 0;
        if (_gameCompletionStatus == MultiPlayerGame.GameCompletionType.WON)
        {
            value = RuntimeWrapper.GameCompleteReward.won;
        }
        else if (_gameCompletionStatus == MultiPlayerGame.GameCompletionType.LOST)
        {
            value = RuntimeWrapper.GameCompleteReward.loss;
        }
        else if (_gameCompletionStatus == MultiPlayerGame.GameCompletionType.DRAW)
        {
            value = RuntimeWrapper.GameCompleteReward.draw;
        }

        value = Economy.Instance.GetValueForNewEconomy(value);


        // The burst starts at _coinsAnimStartPos and flies into _coinsCounter.
        // PostCoinsCounterAnimComplete runs when it ends and resumes the chain.
        CoinsCounter.RaiseCoinBurstAnimation(value, _coinsAnimStartPos.position, _coinsCounter, PostCoinsCounterAnimComplete, true, 1f, false, 150f);
        var s = DOTween.Sequence();
        // The sprite icon is dropped from the reward text as soon as the coins start flying.
        s.InsertCallback(0, () =>
        {
            SetupCoinsRewardText(false);
        });

        s.InsertCallback(0.5f, () =>
        {
            SoundController.instance.PlayDLRCoinGrantSound();
        });
        // The container image fades out over 0.1–0.2s, the text rises to the end Y over 0.1–0.4s
        // and fades out over 0.4–0.6s, and the grant sound plays at 0.5s.
        s.Insert(.1f, _coinRewardContianerCanvasGroup.GetComponent<WELREREN.WELRERENImage>().DOFade(0, .1f));
        s.Insert(.1f, _coinRewardText.transform.DOMoveY(_coinsRewardTextEndTransformPos.position.y, .3f));
        s.Insert(.4f, _coinRewardText.DOFade(0f, .2f));

    }

    /// <summary>
    /// The economy display is refreshed before the chain moves on to the banner exit.
    /// </summary>
    private void PostCoinsCounterAnimComplete()
    {
        CoinsCounter.RaiseOnRefreshEconomy(false, -1);
        PlayResultTextEndAnimation();
    }

    /// <summary>
    /// After a 1s pause the banner shrinks to zero over 1.0–1.5s. The profile section starts at
    /// 1.35s, overlapping the shrink.
    /// </summary>
    private void PlayResultTextEndAnimation()
    {
        Sequence s = DOTween.Sequence(); 
        s.PrependInterval(1f);
        s.Append(_gameOverResultText.transform.DOScale(0f, .5f));
        s.InsertCallback(1.35f, () => PlayProfileBgAnimation());
    }

    /// <summary>
    /// The section snaps to its start position, then moves to its end position and fades in over
    /// 0.35s. The versus stats fade in over 0.3–0.45s.
    /// </summary>
    private void PlayProfileBgAnimation()
    {
        Sequence s = DOTween.Sequence();
        s.AppendCallback(() =>
        {
            _profileSectionTransform.transform.position = _profileSectionStartTranformPos.position;
        });
        s.Insert(0, _profileSectionTransform.transform.DOMove(_profileSectionEndTransformPos.position, .35f));
        s.Insert(0f, _profileSectionCanvasGroup.DOFade(1f, .35f));
        s.Insert(0.3f, _vsStatCanvasGroup.DOFade(1f, .15f));

        // Eligibility is evaluated again here rather than cached. The leaderboard takes priority,
        // then the best-word section, then the buttons.
        if (CanShowLeaderboardPopup())
        {
            s.InsertCallback(0.3f, () => ShowLeadearboardPanel());
        }
        else if (_canShowBestWordSection)
        {
            s.InsertCallback(0.35f, () => PlayBestWordAnimation());
        }
        else
        {
            s.InsertCallback(0.35f, () => PlayCTAAnimation());
        }
    }

    /// <summary>
    /// The manager instance is null-checked first. The popup is shown only when the leaderboard is
    /// unlocked and active, the game is not SOLO_BOT, the view count is at most 1, and the result
    /// is WON, LOST or DRAW.
    /// </summary>
    private bool CanShowLeaderboardPopup()
    {
        return LeaderBoardDataManager.Instance != null &&
        LeaderBoardDataManager.Instance.IsLeaderBoardUnlocked() &&
        LeaderBoardDataManager.Instance.IsLeaderBoardActive() &&
        _mpGame != null &&
        _mpGame.GetGameType != MultiPlayerGame.GameType.SOLO_BOT &&
        _mpGame.CurrentPlayer.PlayerResultScreenView <= 1 &&
        (_gameCompletionStatus == MultiPlayerGame.GameCompletionType.WON ||
        _gameCompletionStatus == MultiPlayerGame.GameCompletionType.LOST ||
        _gameCompletionStatus == MultiPlayerGame.GameCompletionType.DRAW
        );
    }

    /// <summary>
    /// The old popup gets sequence number 3 for a WON result and 1 otherwise, and animates towards
    /// the user's picture. The V2 popup animates towards the ticket with the collected ticket
    /// count.
    /// </summary>
    private void ShowLeadearboardPanel()
    {
        if (!LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled())
        {
            _gameOverLeaderboardPopup.gameObject.SetActive(true);
            _gameOverLeaderboardPopup.ShowLbPlayers(false);
            int sequenceNum = _gameCompletionStatus == MultiPlayerGame.GameCompletionType.WON ? 3 : 1;
            _gameOverLeaderboardPopup.ShowMainAnimation(_gameCompletionStatus, _userProfileImage.transform, sequenceNum);
        }
        else
        {
            _gameOverLeaderboardPopupV2.gameObject.SetActive(true);
            // The booster argument is sent as "0" when the booster is active and "1" when it is
            // not.
            Track.TrackCounter("dialog",
            _mpGame.GetGameIdForTracking(), "", "game_over_lb", "view",
            LeaderBoardDataManager.Instance.LeaderboardScore + "", LeaderBoardDataManager.Instance.IsBoosterActive() ? "0" : "1", "", "");
            _gameOverLeaderboardPopupV2.ShowLbPlayers(false);
            int collectedTickets = _mpGame.GetNewLbCollectedTickets();
            _gameOverLeaderboardPopupV2.ShowMainAnimation(
            _gameCompletionStatus,
            _ticket.transform,
            collectedTickets);
        }
    }

    /// <summary>
    /// The popup moves to its final transform while the panel fades over 0.5s, and it is
    /// deactivated at 0.5s. The next step (best word or buttons) starts at 0s, in parallel with the
    /// dismissal.
    /// </summary>
    private void ContinuePostLeaderboardAnimation()
    {
        Sequence s = DOTween.Sequence();
        if (!LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled())
        {
            s.Insert(0f, _gameOverLeaderboardPopup.transform.DOMove(_leadearboardPanelFinalPosTransform.position, 0.5f));
        }
        else
        {
            s.Insert(0f, _gameOverLeaderboardPopupV2.transform.DOMove(_leadearboardPanelFinalPosTransform.position, 0.5f));
        }
        s.Insert(0f, _leadearboardPanelCanvasGroup.DOFade(0f, 0.5f));
        s.InsertCallback(0.5f, () =>
        {
            if (!LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled())
            {
                _gameOverLeaderboardPopup.gameObject.SetActive(false);
            }
            else
            {
                _gameOverLeaderboardPopupV2.gameObject.SetActive(false);
            }
        });
        if (_canShowBestWordSection)
        {
            s.InsertCallback(0f, () => PlayBestWordAnimation());
        }
        else
        {
            s.InsertCallback(0f, () => PlayCTAAnimation());
        }
    }

    /// <summary>
    /// The section slides in over 0.6s. The rematch button is toggled at 0s and fades over 0.6s, a
    /// social button appears at 0.4s, and the call-to-action step starts at 0.9s.
    /// </summary>
    private void PlayBestWordAnimation()
    {
        Sequence s = DOTween.Sequence();
        s.AppendCallback(() =>
        {
            _gameOverBestWordSection.transform.position = _bestWordSectionStartPos.position;
            _gameOverBestWordSection.gameObject.SetActive(true);
        });
        s.Insert(0f, _gameOverBestWordSection.transform.DOMove(_bestWordSectionEndPos.position, .6f).SetEase(Ease.OutBack));

        // When Experiments.Friends is 0, only the chat button is offered, and only if the opponent
        // is unmuted. When it is non-zero, non-friends get the add-friend button and friends get
        // chat.
        if (Experiments.Friends == 0)
        {
            s.InsertCallback(0.4f, () =>
            {
                // The mute check runs when the callback fires, not when the sequence is built.
                if (ChatManager.instance.GetMuteTypeForOpponent(_mpGame.OpponentPlayer.PlayerId) == ChatManager.MuteType.Unmute)
                {
                    ToggleGameObjectVisiblity(_chatButton, true);
                }
            });
            // The fade is inserted before the sequence starts.
            s.Insert(0.4f, _chatButtonCanvasGroup.DOFade(1, .2f));

        }
        else
        {
            if (!FriendsDataManager.FriendsDataManagerInstance.
            CheckIfPlayerIsFriend(_mpGame.GetOpponentRefId()))
            {
                s.InsertCallback(0.4f, () =>
                {
                    ToggleGameObjectVisiblity(_addFriendButton.gameObject, true);
                });
                s.Insert(0.4f, _addFriendButtonCanvasGroup.DOFade(1, .2f));
            }
            else
            {
                s.InsertCallback(0.4f, () =>
                {
                    if (ChatManager.instance.GetMuteTypeForOpponent(_mpGame.OpponentPlayer.PlayerId) == ChatManager.MuteType.Unmute)
                    {
                        ToggleGameObjectVisiblity(_chatButton, true);
                    }
                });
                s.Insert(0.4f, _chatButtonCanvasGroup.DOFade(1, .2f));
            }
        }

        // The rematch button is set to _showRematchButton, so for a Gb1 game it is deactivated
        // even though its group still fades.
        s.InsertCallback(0f, () => ToggleGameObjectVisiblity(_rematchButton, _showRematchButton));
        s.Insert(0f, _rematchButtonCanvasGroup.DOFade(1, .6f));
        s.InsertCallback(0.9f, () => PlayCTAAnimation());
    }

    /// <summary>
    /// Each button is revealed 0.2s after the previous one. With W2E shown the order is W2E at 0s,
    /// next or random at 0.2s, home at 0.4s and review at 0.6s. Without W2E everything shifts 0.2s
    /// earlier.
    /// </summary>
    private void PlayCTAAnimation()
    {
        Sequence s = DOTween.Sequence();

        float fxValue = 0f;
        if (_showW2eButton)
        {
            s.InsertCallback(0f, () => ToggleGameObjectVisiblity(_w2eButton, true));
            s.Insert(0f, _w2eButtonCanvsGroup.DOFade(1f, 0.2f));
            fxValue += .2f;
        }

        if (_showNextGameButton)
        {
            s.InsertCallback(fxValue, () => ToggleGameObjectVisiblity(_nextGameButton, true));
            s.Insert(fxValue, _nextGameButtonCanvsGroup.DOFade(1, .2f));
            fxValue += .2f;
        }
        else
        {
            s.InsertCallback(fxValue, () => ToggleGameObjectVisiblity(_randomMatchButton, true));
            s.Insert(fxValue, _randomMatchButtonCanvasGroup.DOFade(1, .2f));
            fxValue += .2f;
        }

        s.InsertCallback(fxValue, () => ToggleGameObjectVisiblity(_homeButton, true));
        s.Insert(fxValue, _homeButtonCanvsGroup.DOFade(1, .2f));
        fxValue += .2f;

        s.InsertCallback(fxValue, () => ToggleGameObjectVisiblity(_reviewBoardButton, true));
        s.Insert(fxValue, _reviewBoardButtonCanvasGroup.DOFade(1, .2f));
        // This completion handler is where the back button is unblocked.
        s.OnComplete(() =>
        {
            _isGameOverAnimInProgress = false;
        });

        // The view is tracked when the sequence is built, not when it finishes.
        Track.TrackCounter("dialog", _mpGame.GetGameIdForTracking(), _showNextGameButton ? "next_game" : "new_game", "game_over", "view", _showW2eButton ? "1" : "0", "", "", "");
    }

    private void ToggleGameObjectVisiblity(GameObject button, bool showButton)
    {
        button.SetActive(showButton);
    }

    #endregion

    #region UI Callbacks methods

    /// <summary>
    /// Offline players get a notification and nothing else happens. When no ad is available,
    /// failure is tracked and a toaster is shown instead.
    /// </summary>
    public void W2EButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        if (!UIController.instance.CheckForInternet(false))
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.", null, null, false);
            return;
        }
        Track.TrackCounter("dialog", "", "", "w2e", "click", "game_over", "", "", "");
        Track.TrackCounter("dialog", _mpGame.GetGameIdForTracking(), "", "game_over", "w2e",
        _mpGame.GetOpponentRefIdForTracking(), "", "", "");
        if (GamesAdsManager.instance.CanShowRewardedVideoAd())
        {
            // Removing each handler before adding it keeps exactly one subscription, even after
            // repeated taps.
            GamesAdsManager.OnSuccessfullRewardedVideoWatched -= RewardedVideoWatched;
            GamesAdsManager.OnRewardedVideoClosedEvent -= RewardedVideoClosed;
            GamesAdsManager.OnSuccessfullRewardedVideoWatched += RewardedVideoWatched;
            GamesAdsManager.OnRewardedVideoClosedEvent += RewardedVideoClosed;
            GamesAdsManager.instance.ShowRewardedVideoAd();
            // The button stays non-interactable until RewardedVideoClosed runs.
            _w2eButton.GetComponent<Button>().interactable = false;

            // The "success" event is sent when the ad is requested, not when the reward is
            // granted.
            Track.TrackCounter("dialog", "", "", "w2e", "success", "game_over", "", "", "");
        }
        else
        {
            Track.TrackCounter("dialog", "", "", "w2e_vna", "view", "game_over", "", "", "");
            Track.TrackCounter("dialog", "", "", "w2e", "failed", "game_over", "", "", "");
            UIController.instance.ShowToaster("Video not available. Try again later.", Toaster.Type.INFO, 2f, null);
        }
    }

    /// <summary>
    /// The reward is computed with the same payer-based formula as the button label, added to the
    /// economy, and then shown as a burst from the button into the counter.
    /// </summary>
    private void RewardedVideoWatched()
    {
        var rewardCoinsForW2e = Game.GameInstance.IsPayer ? RuntimeWrapper.W2ERewardForPayer : RuntimeWrapper.W2ERewardForNonPayer;
        rewardCoinsForW2e = Economy.Instance.GetValueForNewEconomy(rewardCoinsForW2e);
        Economy.instance.AddCoins(rewardCoinsForW2e, "earn", "w2e", "game_over");

        // The counter is activated here because it stays hidden unless the coin animation has
        // already shown it.
        if (!_coinsCounter.gameObject.activeSelf)
        {
            _coinsCounter.gameObject.SetActive(true);
        }

        CoinsCounter.RaiseCoinBurstAnimation(rewardCoinsForW2e, _w2eButton.transform.position, _coinsCounter, PostW2ECoinRewardAnimComplete, true, 1f, true, 150f);
        Track.TrackCounter("dialog", "", "", "w2e", "grant", "game_over", "", "", "");
    }

    /// <summary>
    /// The button is hidden only after the burst finishes, so the coins visibly leave from it.
    /// </summary>
    private void PostW2ECoinRewardAnimComplete()
    {

        _w2eButton.SetActive(false);
    }

    private void RewardedVideoClosed()
    {
        _w2eButton.GetComponent<Button>().interactable = true;
    }

    /// <summary>
    /// SOLO_BOT games are tracked with the source "game_over_solo".
    /// </summary>
    public void HomeButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        string source = "game_over";
        if (_mpGame.GetGameType == MultiPlayerGame.GameType.SOLO_BOT)
        {
            source = "game_over_solo";
        }
        Track.TrackCounter("dialog", _mpGame.GetGameIdForTracking(), "", source, "home", "");
        UIController.instance.ShowHomeScreen();
    }

    public void NextGameButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        Track.TrackCounter("dialog", _mpGame.GetGameIdForTracking(), "", "game_over", "next_game", "");
        // This relies on the next-game button being shown only when _nextGamesList is non-empty.
        var mpGame = _nextGamesList[0];
        GameEvents.RaiseOnMultiplayerGameClicked(mpGame);
    }

    /// <summary>
    /// Below the RuntimeWrapper limit, the timestamp and counter are updated and an instant bot
    /// game starts. For example, with a limit of 3, counts 0, 1 and 2 start instant bot games and a
    /// count of 3 falls through to best match.
    /// </summary>
    public void RandomMatchButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        Track.TrackCounter("dialog", _mpGame.GetGameIdForTracking(), "", "game_over", "new_game", "");

        if (Game.GameInstance.InstantBotGamesStartedFromGameOverScreenToday < RuntimeWrapper.GameOverScreenInstantBotStartCount)
        {
            Game.GameInstance.LastInstantBotStartedGamesFromGameOverScreenCountUpdated = PSUtil.GetCurrentTimestamp();
            Game.GameInstance.InstantBotGamesStartedFromGameOverScreenToday++;
            StartInstantBotGame();
        }
        else
        {
            StartGameWithBestMatch();
        }
    }

    /// <summary>
    /// When no bot profile is returned, no game is created.
    /// </summary>
    private void StartInstantBotGame()
    {
        var profileData = MultiplayerGameDataManager.instance.GetRandomBotToPlay();
        if (profileData != null)
        {
            var game = MultiPlayerGame.CreateNewGame(profileData, MultiPlayerGame.GameType.BOT, MultiPlayerGame.BotGameType.BOT_INSTANT, true,
            MultiPlayerGame.GameCreationType.SELF_STARTED_MANUAL, false, false, MultiPlayerGame.GameboardGridType.GbDefault, false, false,
            "new_game", "game_over", "instant_bot");
        }
    }

    /// <summary>
    /// This differs from StartInstantBotGame: it uses BotGameType NONE, passes true as the tenth
    /// argument, and tags the game with the bot's friend type.
    /// </summary>
    private void StartBotResponseProbabilityBotGame()
    {
        var profileData = MultiplayerGameDataManager.instance.GetRandomBotToPlay();
        if (profileData != null)
        {
            var game = MultiPlayerGame.CreateNewGame(profileData, MultiPlayerGame.GameType.BOT, MultiPlayerGame.BotGameType.NONE, true,
            MultiPlayerGame.GameCreationType.SELF_STARTED_MANUAL, false, false, MultiPlayerGame.GameboardGridType.GbDefault, false, true,
            "new_game", "game_over", FriendsDataManager.FriendsDataManagerInstance.TypeOfFriend(profileData.RefId));
        }
    }

    /// <summary>
    /// The first non-null, non-bot profile in a copy of the best-match list gets a REAL game, and
    /// the method returns. An empty list, or one with only bots, falls back to a long bot game.
    /// </summary>
    private void StartGameWithBestMatch()
    {
        var list = new List<ProfileData>(RandomPlayersDataManager.instance.GetLocalBestMatchList(false));
        if (list != null && list.Count >= 0)
        {
            for (int i = 0; i < list.Count; i++)
            {
                var profileData = list[i];
                if (profileData != null && !Util.IsBotRefid(profileData.RefId))
                {
                    var game = MultiPlayerGame.CreateNewGame(profileData, MultiPlayerGame.GameType.REAL, MultiPlayerGame.BotGameType.NONE, true,
                    MultiPlayerGame.GameCreationType.SELF_STARTED_MANUAL, false, false, MultiPlayerGame.GameboardGridType.GbDefault, false, false,
                    "new_game", "game_over", "random");
                    return;
                }
            }
        }
        StartLongBotGame();
    }

    /// <summary>
    /// The long bot game is created with BOT_LONG and tagged "multi_bot". Nothing is created when
    /// no bot profile is returned.
    /// </summary>
    private void StartLongBotGame()
    {
        // start long mode game with bot
        var profileData = MultiplayerGameDataManager.instance.GetRandomBotToPlay();
        if (profileData != null)
        {
            var game = MultiPlayerGame.CreateNewGame(profileData, MultiPlayerGame.GameType.BOT, MultiPlayerGame.BotGameType.BOT_LONG, true,
            MultiPlayerGame.GameCreationType.SELF_STARTED_MANUAL, false, false, MultiPlayerGame.GameboardGridType.GbDefault, false, false,
            "new_game", "game_over", "multi_bot");
        }
    }


    /// <summary>
    /// The screen is hidden, then the bottom HUD variant chosen by Experiments.MoreGamesOpts is
    /// shown.
    /// </summary>
    public void ReviewBoardButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        Track.TrackCounter("dialog", _mpGame.GetGameIdForTracking(), "", "game_over", "review", _showW2eButton ? "1" : "0");
        CheckHide();

        if (Experiments.MoreGamesOpts == 0)
        {
            GameboardBottomHud.RaiseOnToggleGameboardBottomHud(true);
        }
        else
        {
            GameBoardBottomHudV2.RaiseOnToggleGameboardBottomHud(true);
        }
    }

    /// <summary>
    /// The method returns without feedback when no profile is found for the opponent's PlayerId.
    /// Offline players get the same notification as in W2EButtonClicked.
    /// </summary>
    public void RematchButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        if (!UIController.instance.CheckForInternet(false))
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.", null, null, false);
            return;
        }
        var profileData = ProfileManager.profileManager.GetProfile(_mpGame.OpponentPlayer.PlayerId, false);
        if (profileData == null)
        {
            return;
        }

        Track.TrackCounter("game", _mpGame.GetGameIdForTracking(), "rematch", "game_over", "", "", _mpGame.GetOpponentRefIdForTracking(), "", "");
        Track.TrackCounter("dialog", _mpGame.GetGameIdForTracking(), "", "game_over", "rematch", "", "", "", "");
        var source = "rematch";

        string entrypoint = "game_over";
        string friendType = FriendsDataManager.FriendsDataManagerInstance.TypeOfFriend(_mpGame.GetOpponentRefIdForTracking());
        // A bot opponent gets a BOT rematch, anyone else a REAL one.
        var gameType = profileData.IsBot ? MultiPlayerGame.GameType.BOT : MultiPlayerGame.GameType.REAL;
        var gameGridType = MultiPlayerGame.GameboardGridType.GbDefault;
        MultiPlayerGame.BotGameType botGameType = MultiPlayerGame.BotGameType.NONE;
        // For FTUE games, the three listed RefIds each map to their own grid and an instant bot
        // game. Any other RefId keeps the default grid and BotGameType NONE.
        if (_mpGame.IsFTUEGame)
        {
            switch (profileData.RefId)
            {
                case "%BOT%^1":
                    gameGridType = MultiPlayerGame.GameboardGridType.Gb1;
                    botGameType = MultiPlayerGame.BotGameType.BOT_INSTANT;
                    break;
                case "%BOT%^2":
                    gameGridType = MultiPlayerGame.GameboardGridType.Gb2;
                    botGameType = MultiPlayerGame.BotGameType.BOT_INSTANT;
                    break;
                case "%BOT%^3":
                    gameGridType = MultiPlayerGame.GameboardGridType.Gb3;
                    botGameType = MultiPlayerGame.BotGameType.BOT_INSTANT;
                    break;
                default:
                    break;
            }
        }
        var game = MultiPlayerGame.CreateNewGame(profileData, gameType, botGameType, true,
        MultiPlayerGame.GameCreationType.SELF_STARTED_MANUAL, false, false, gameGridType, false, false,
        source, entrypoint, friendType);

        // The check uses the finished game's bot settings, not those of the new game.
        if (_mpGame.Bot && _mpGame.GetBotGameType == MultiPlayerGame.BotGameType.BOT_INSTANT)
        {
            //requires because instant bot is checking for limit on gameover screen play button
            Game.GameInstance.LastInstantBotStartedGamesFromGameOverScreenCountUpdated = PSUtil.GetCurrentTimestamp();
            Game.GameInstance.InstantBotGamesStartedFromGameOverScreenToday++;
        }
        CheckHide();
    }

    public void ChatButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        Track.TrackCounter("dialog", _mpGame.GetGameIdForTracking(), "", "game_over", "chat", "", _mpGame.GetOpponentRefIdForTracking(), "", "");
        CheckHide();
        ChatUIController.instance.ShowChatScreen("game_over");
    }

    #endregion

    #region Show Static Game over Screen

    /// <summary>
    /// This path reaches the animated end state without tweens. It skips the result banner,
    /// leaderboard, ticket and coin steps, and leaves _isGameOverAnimInProgress false, so the back
    /// button works at once.
    /// </summary>
    private void ShowStaticGameOverScreen()
    {
        ShowProfileSection();
        ShowWinnerTag();
        ShowProfileBg();
        ShowBestWordSection();
        ShowCTA();
    }

    private void ShowProfileSection()
    {
        _userProfileImage.gameObject.SetActive(true);
        _oppProfileImage.gameObject.SetActive(true);
        _userNameCanvasGroup.alpha = 1f;
        _userScoreCanvasGroup.alpha = 1f;
        _oppNameCanvasGroup.alpha = 1f;
        _oppScoreCanvasGroup.alpha = 1f;
    }

    /// <summary>
    /// As in the animated path, WON reveals the user's tag, LOST the opponent's, and other results
    /// none.
    /// </summary>
    private void ShowWinnerTag()
    {
        bool isUser = _gameCompletionStatus == MultiPlayerGame.GameCompletionType.WON ||
        _gameCompletionStatus == MultiPlayerGame.GameCompletionType.WON_BY_RESIGN ||
        _gameCompletionStatus == MultiPlayerGame.GameCompletionType.WON_BY_TIMEOUT;

        if (CanShowWinnerTag())
        {
            GameObject winnerTag = isUser ? _userWinnerTag : _oppWinnerTag;
            winnerTag.SetActive(true);
        }
    }

    private void ShowProfileBg()
    {
        _profileSectionCanvasGroup.alpha = 1f;
        _vsStatCanvasGroup.alpha = 1f;
    }

    /// <summary>
    /// Unlike PlayBestWordAnimation, this does not consult Experiments.Friends or the friend list,
    /// so only the chat and rematch buttons can appear here.
    /// </summary>
    private void ShowBestWordSection()
    {
        if (!_canShowBestWordSection)
        {
            return;
        }
        _gameOverBestWordSection.gameObject.SetActive(true);
        _gameOverBestWordSection.transform.position = _bestWordSectionEndPos.position;
        if (ChatManager.instance.GetMuteTypeForOpponent(_mpGame.OpponentPlayer.PlayerId) == ChatManager.MuteType.Unmute)
        {
            _chatButton.SetActive(true);
            _chatButtonCanvasGroup.alpha = 1f;
        }
        _rematchButtonCanvasGroup.alpha = 1f;
        ToggleGameObjectVisiblity(_rematchButton, _showRematchButton);
    }


    /// <summary>
    /// The same buttons are revealed as in PlayCTAAnimation, just without the delays.
    /// </summary>
    private void ShowCTA()
    {
        if (_showW2eButton)
        {
            _w2eButtonCanvsGroup.alpha = 1f;
            ToggleGameObjectVisiblity(_w2eButton, true);
        }

        if (_showNextGameButton)
        {
            _nextGameButtonCanvsGroup.alpha = 1f;
            ToggleGameObjectVisiblity(_nextGameButton, true);
        }
        else
        {
            _randomMatchButtonCanvasGroup.alpha = 1f;
            ToggleGameObjectVisiblity(_randomMatchButton, true);
        }
        _homeButtonCanvsGroup.alpha = 1f;
        ToggleGameObjectVisiblity(_homeButton, true);
        _reviewBoardButtonCanvasGroup.alpha = 1f;
        ToggleGameObjectVisiblity(_reviewBoardButton, true);

    }

    #endregion

    /// <summary>
    /// The friend is added as soon as the tap happens. The button's own animation, then the dismiss
    /// animation, run afterwards.
    /// </summary>
    public void AddFriendButtonClicked()
    {
        Track.TrackCounter("dialog", _mpGame.GetGameIdForTracking(), "", "game_over", "add_friend", "", _mpGame.GetOpponentRefIdForTracking(), "", "");
        SoundController.instance.PlayTapSound();
        var textBuilder = new StringBuilder();
        textBuilder.Append(ADD_FRIEND_TEXT);
        textBuilder.Replace("%NAME%", Util.GetFirstName(_mpGame.GetOpponentName()));
        UIController.instance.ShowToaster(textBuilder.ToString(), Toaster.Type.ADDFRIEND, 2f, _addFriendToasterTransform);


        var s = _addFriendButton.PlayAddFriendButtonAnimation();
        s.OnComplete(() =>
        {
            PlayAddFriendButtonDismissAnimation();
        });
        FriendsDataManager.FriendsDataManagerInstance.AddFriend(_mpGame.GetOpponentRefId(), AddedFriendSource.GameOverScreen);
    }

    /// <summary>
    /// The button grows to 1.1x over 0.1s and shrinks to zero over 0.1–0.3s. Its alpha drops to 0
    /// over 0.15–0.2s.
    /// </summary>
    private void PlayAddFriendButtonDismissAnimation()
    {
        var s = DOTween.Sequence();

        var originalScale = _addFriendButton.transform.localScale;
        s.Insert(0f, _addFriendButton.transform.DOScale(originalScale * 1.1f, 0.1f));
        s.Insert(0.1f, _addFriendButton.transform.DOScale(0f, 0.2f));
        s.Insert(0.15f, _addFriendButtonCanvasGroup.DOFade(0f, 0.05f));
    }

    /// <summary>
    /// Back presses are ignored until the call-to-action animation completes. After that they go to
    /// the home screen.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
        if (_isGameOverAnimInProgress)
        {
            return;
        }
        UIController.instance.ShowHomeScreen();
    }


    /// <summary>
    /// Removes the three static subscriptions made in Initialize and the rewarded video handlers
    /// so a destroyed screen is not called back.
    /// </summary>
    private void OnDestroy()
    {
        GameOverLeaderboardPopup.OnContinueButtonClicked -= ContinuePostLeaderboardAnimation;
        GameOverLeaderboardPopupV2.OnContinueButtonClicked -= ContinuePostLeaderboardAnimation;
        GameOverLeaderboardPopupV2.OnGemAnimationSequenceComplete -= OnGemAnimationSequenceComplete;
        // Removing a delegate that was never added has no effect, so this is fine even if the W2E
        // button was never tapped.
        GamesAdsManager.OnSuccessfullRewardedVideoWatched -= RewardedVideoWatched;
        GamesAdsManager.OnRewardedVideoClosedEvent -= RewardedVideoClosed;
    }


}
