/*
 * Runs an end-of-match popup whose outcome is always a win. Initialize computes the reward from
 * the won reward, converted by Economy. PostShow hides the prompt pieces, sets three PlayerPrefs
 * flags and starts a DOTween timeline: the background masks slide in, then the well-done text,
 * spotlight, dialogue and owl pop into view. A longer chain of animation methods passes control
 * along through sequence callbacks: profile images, result text and shine, winner tag, coin burst,
 * result-text exit, profile panel, best word, and finally the next-game button with a replay of
 * the prompt. Scores and the best word come from static delegates that other code subscribes to.
 */
#region NAMESPACES
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using Multiplayer;
using ZallaVan;
using WellaLor;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
#endregion

/// <summary>
/// The animation methods read _gameCompletionStatus, _reward, _showNextGameButton and
/// _canShowBestWordSection, so Initialize and the setup methods must set those before the chain
/// reaches them.
/// </summary>
public class FtueGameOverScreen : PopupScreen {
    #region DELEGATES AND EVENTS
    /// <summary>
    /// Asks the subscriber for a total score; SetupScore passes true for the local user and false
    /// for the opponent. With several subscribers only the last one's return value comes back.
    /// </summary>
    public delegate int OnTotalScoreRequested(bool player);
    public static OnTotalScoreRequested onTotalScoreRequested;

    /// <summary>
    /// Supplies the best word as (word, score); SetupBestWordSection shows Item1 as tiles and Item2
    /// as the score text.
    /// </summary>
    public delegate Tuple<string, int> OnBestWordRequested();
    public static OnBestWordRequested onBestWordRequested;
    #endregion

    #region CONSTANTS
    /// <summary>
    /// Resting spotlight scale; PlayPromptAnimation grows the spotlight from zero to
    /// SPOTLIGHT_SCALE_UP and then settles it here, an overshoot from 3.0 back to 2.72 in x.
    /// </summary>
    private static readonly Vector3 SPOTLIGHT_SCALE = new Vector3(2.72f, 1.06f, 1.0f);
    private static readonly Vector3 SPOTLIGHT_SCALE_UP = new Vector3(3.0f, 1.1f, 1.0f);

    /// <summary>
    /// Overshoot for the dialogue text, which then settles at Vector3.one.
    /// </summary>
    private static readonly Vector3 DIALOGUE_SCALE_UP = new Vector3(1.1f, 1.1f, 1.0f);

    /// <summary>
    /// The owl grows to 1.25 and then settles at 1.17.
    /// </summary>
    private static readonly Vector3 OWL_SCALE_UP = new Vector3(1.25f, 1.25f, 1.0f);
    private static readonly Vector3 OWL_SCALE = new Vector3(1.17f, 1.17f, 1.0f);
    /// <summary>
    /// Local x the shine slides to over 1s in PlayResultTextStartAnimation.
    /// </summary>
    private const float SHINE_OBJ_FINAL_POS_X = 800;
    #endregion

    #region PROFILE ANIMATION TIMINGS/CONSTANTS
    /// <summary>
    /// Offsets in seconds inside PlayProfileSectionAnimation: scaling runs from 0 to 0.2 and the
    /// move from 0.2 to 0.4.
    /// </summary>
    const float PROFILE_ANIM_START_TIME = 0f;
    const float PROFILE_PIC_MOVE_TIME = 0.2f;
    const float PROFILE_PIC_SCALE_TIME = 0.2f;
    #endregion
    #region VIEWS
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private CoinsCounter _coinsCounter;
    [SerializeField] private WELRERENImage _bgImageLeft;
    [SerializeField] private WELRERENImage _bgImageRight;
    [SerializeField] private ProfileImage _userProfileImage;
    [SerializeField] private ProfileImage _oppProfileImage;
    [SerializeField] private WELRERENImage _OwlyImage;
    [SerializeField] private WELRERENText _userScore;
    [SerializeField] private WELRERENText _oppScore;
    [SerializeField] private GameOverResultText _gameOverResultText;
    [SerializeField] private GameOverBestWordSection _gameOverBestWordSection;
    [SerializeField] private GameObject _userWinnerTag;
    [SerializeField] private GameObject _oppWinnerTag;
    [SerializeField] private WELRERENText _coinRewardText;
    [SerializeField] private GameObject _nextGameButton;
    [SerializeField] private WELRERENText _nextGameButtonText;
    [SerializeField] private ProfileImage _nextGameButtonProfileImage;
    [SerializeField] private WELRERENText _bestWordPlayerText;
    [SerializeField] private LetterTileLayout _bestWordLetterTileLayout;
    [SerializeField] private GameObject _welldoneText;
    [SerializeField] private CanvasGroup _wellDoneTextCanvasGroup;
    #endregion

    #region REFERENCES
    [Space]
    [Header("ASSET REFERENNCES")]
    [SerializeField] private AssetBundleReference<Sprite> _bgSpriteBundleReference;
    [SerializeField] private AssetBundleReference<Sprite> _owlSpriteBundleReference;
    #endregion

    #region PROFILE ANIM REFERENCES
    [Space]
    [Header("PROFILE IMAGE ANIMATION REFERENCES")]
    [SerializeField] private Transform _userProfileEndTransform;
    [SerializeField] private Transform _oppProfileEndTransform;
    [SerializeField] private CanvasGroup _userNameCanvasGroup;
    [SerializeField] private CanvasGroup _oppNameCanvasGroup;
    [SerializeField] private CanvasGroup _userScoreCanvasGroup;
    [SerializeField] private CanvasGroup _oppScoreCanvasGroup;
    #endregion

    #region BG ANIMATION REFERENCES
    [Space]
    [Header("BG ANIMATION REFERENCES")]
    [SerializeField] private RectTransform _maskImageLeft;
    [SerializeField] private RectTransform _maskImageRight;
    #endregion

    #region RESULT TEXT ANIMATION
    [Space]
    [Header("RESULT TEXT ANIMATION REFERENCES")]
    [SerializeField] private GameObject _confettiLeft;
    [SerializeField] private GameObject _confettiRight;
    [SerializeField] private GameObject _shine;
    #endregion

    #region COIN ANIMATION
    [Space]
    [Header("COIN ANIMATION")]
    [SerializeField] private CanvasGroup _coinRewardContianerCanvasGroup;
    [SerializeField] private Transform _coinsAnimStartPos;
    [SerializeField] private Transform _coinsRewardTextEndTransformPos;
    #endregion

    #region PROFILE SECTION ANIMATION
    [Space]
    [Header("PROFILE SECTION")]
    [SerializeField] private CanvasGroup _profileSectionCanvasGroup;
    [SerializeField] private Transform _profileSectionTransform;
    [SerializeField] private Transform _profileSectionStartTranformPos;
    [SerializeField] private Transform _profileSectionEndTransformPos;
    #endregion

    #region BEST WORD ANIMATION
    [Space]
    [Header("BEST WORD SECTION")]
    [SerializeField] private Transform _bestWordSectionStartPos;
    [SerializeField] private Transform _bestWordSectionEndPos;
    #endregion

    #region CTA ANIMATION
    [Space]
    [Header("CTA ANIMATION")]
    [SerializeField] private CanvasGroup _nextGameButtonCanvsGroup;
    #endregion
    #region PROMPT REFERENCES
    [Space]
    [Header("Prompt References")]
    [SerializeField] private RectTransform _spotlightRectTransform;
    [SerializeField] private CanvasGroup _popupBackgroundCanvasGroup;
    [SerializeField] private FtueDialogue _ftueDialogue;
    [SerializeField] private RectTransform _ftueDialogueRectTransform;
    [SerializeField] private RectTransform _dialoguePosition;
    #endregion
    #region DATA
    /// <summary>
    /// Fixed to WON by Initialize; it selects the sound, confetti, winner tag and coin amount later
    /// in the chain.
    /// </summary>
    private MultiPlayerGame.GameCompletionType _gameCompletionStatus;
    /// <summary>
    /// Decided by CheckAndShowNextGameOrRandomMatchButton; PlayCTAAnimation fades the button in
    /// only when this is true.
    /// </summary>
    private bool _showNextGameButton = false;
    /// <summary>
    /// Accepted, online your-move games in list order; SetupNextGameButton uses the first one.
    /// </summary>
    private List<MultiPlayerGame> _nextGamesList;
    private bool _canShowBestWordSection;
    /// <summary>
    /// The converted won reward; it is shown in the reward text and subtracted from the current
    /// total to seed the counter.
    /// </summary>
    private int _reward;
    /// <summary>
    /// True from the start of PlayGameOverScreenAnimation until PlayCTAAnimation completes.
    /// </summary>
    private bool _isGameOverAnimInProgress;
    private bool _playGameOverAnim;
    // To store raw profile data for Dynamic Links working flow.
    private ProfileData dynamicLinkUserProfileData;

    #endregion
    #region EVENT RAISERS
    /// <summary>
    /// Returns null when nobody has subscribed; ToString on an empty int? gives an empty string, so
    /// the score text ends up blank rather than throwing.
    /// </summary>
    private static int? RaiseOnTotalScoreRequested(bool player) {
        return onTotalScoreRequested?.Invoke(player);
    }

    /// <summary>
    /// Null when there are no subscribers.
    /// </summary>
    private static Tuple<string, int> RaiseOnBestWordRequested() {
        return onBestWordRequested?.Invoke();
    }
    #endregion

    #region OVERRIDES
    /// <summary>
    /// The parameters pass to the base untouched; the outcome and reward are computed here, before
    /// the screen shows.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters) {
        _playGameOverAnim = true;
        _canShowBestWordSection = true;
        _gameCompletionStatus = GetGameCompletionType();

        // Starts from the won reward, which Economy then converts. PlayCoinsFlyAnimation repeats
        // the same conversion for the burst, so for a win the text and the burst show the same
        // amount.
        _reward = RuntimeWrapper.GameCompleteReward.won;

        _reward = Economy.Instance.GetValueForNewEconomy(_reward);
        return base.Initialize(parameters);
    }

    /// <summary>
    /// Always returns WON, so the win branches are the ones taken in the sound, confetti,
    /// winner-tag and coin steps.
    /// </summary>
    private MultiPlayerGame.GameCompletionType GetGameCompletionType() {
        return MultiPlayerGame.GameCompletionType.WON;
    }

    public override void PostShow() {
        base.PostShow();

        SetupBg();

        // The prompt pieces start at zero scale and zero alpha so PlayPromptAnimation can pop them
        // in from nothing. Without this they would be visible before the timeline reaches 0.7s.
        _spotlightRectTransform.localScale = Vector3.zero;

        _ftueDialogue.DialogueTextRectTransform.localScale = Vector3.zero;
        _ftueDialogue.OwlImageRectTransform.localScale = Vector3.zero;

        _ftueDialogue.DialogueTextCanvasGroup.alpha = 0f;
        _ftueDialogue.OwlImageCanvasGroup.alpha = 0f;
        _popupBackgroundCanvasGroup.alpha = 0f;
        _wellDoneTextCanvasGroup.alpha = 0f;

        // Copies the marker's anchoredPosition, so the dialogue lines up with it only if both use
        // matching anchors.
        _ftueDialogueRectTransform.anchoredPosition = _dialoguePosition.anchoredPosition;
        _welldoneText.SetActive(true);

        // The coroutine runs up to its first yield and then returns, so the prefs writes and the
        // tracking call below still run in this same frame.
        StartCoroutine(PlayGameOverScreenAnimation());

        // Sets the three flags and saves them at once, so they persist even if the app is closed
        // during the animation.
        PlayerPrefs.SetInt("FTUE_GAME_OUTRO", 1);
        PlayerPrefs.SetInt("STEP3_LAST_MOVE", 1);
        PlayerPrefs.SetInt("STEP3_OPPONENT_MOVE", 1);
        PlayerPrefs.Save();
        string category = "ftue";
        string contextParam = "solo";
        // Records a counter with category ftue, action over and context solo; the other positional
        // arguments are empty.
        Track.TrackCounter(category, "", "", "over", contextParam, "", "", "", "");
    }
    #endregion
    #region CUSTOM METHODS
    private void SetupCoinsCounter() {
        // Passes -1 and false; PlayCoinsAnimation later initialises the counter again with the
        // real starting balance.
        _coinsCounter.Init(-1, false);

    }
    private void SetupBg() {
        // One sprite is shared by both background halves.
        _bgImageLeft.sprite = _bgImageRight.sprite = _bgSpriteBundleReference.GetAsset();
    }

    private void SetupProfileImages() {
        // Only the local user's profile image is filled here, looked up by
        // Game.GameInstance.RefId; the owl sprite is loaded into _OwlyImage.
        ProfileData ownProfileData = ProfileManager.profileManager.GetProfile(Game.GameInstance.RefId, false);
        _userProfileImage.Setup(ownProfileData, false);

        _OwlyImage.sprite = _owlSpriteBundleReference.GetAsset();
    }

    private void SetupScore() {
        _userScore.text = RaiseOnTotalScoreRequested(true).ToString();
        _oppScore.text = RaiseOnTotalScoreRequested(false).ToString();
    }

    private void SetupResultText() {
        _gameOverResultText.InitUI(GetGameCompletionType());
    }

    private void SetupBestWordSection() {
        Tuple<string, int> bestWordData = RaiseOnBestWordRequested();

        // The label is fixed to YOU, so the best word is always presented as the local player's.
        _bestWordPlayerText.text = "YOU";

        // Needs an onBestWordRequested subscriber, because the returned tuple is dereferenced
        // directly. The score is passed as text.
        _bestWordLetterTileLayout.Init(bestWordData.Item1, bestWordData.Item2.ToString(), true);
    }
    
    /// <summary>
    /// Builds, for a reward of 50, "+50 &lt;size=60&gt;&lt;sprite index=2&gt;&lt;/size&gt;";
    /// withCoin false gives just "+50". The tag is TextMeshPro rich text that inlines a sprite at
    /// size 60.
    /// </summary>
    private void SetupCoinsRewardText(bool withCoin = true) {
        StringBuilder coinRewardStringBuilder = new StringBuilder();
        coinRewardStringBuilder.Append("+");
        coinRewardStringBuilder.Append(_reward);

        if (withCoin) {
            coinRewardStringBuilder.Append(" <size=60><sprite index=2></size>");
        }

        _coinRewardText.text = coinRewardStringBuilder.ToString();
    }

    private void SetupCTA() {
        CheckAndShowNextGameOrRandomMatchButton();
    }

    private void CheckAndShowNextGameOrRandomMatchButton() {
        // Rebuilt on every call, so repeated checks don't pile up games.
        _nextGamesList = new List<MultiPlayerGame>();
        List<MultiPlayerGame> yourMoveMpGamesList = MultiplayerGameDataManager.instance.GetYourMoveMpGamesList();
        int yourMovesGamecount = yourMoveMpGamesList == null ? 0 : yourMoveMpGamesList.Count;
        for (var gameIndex = 0; gameIndex < yourMovesGamecount; gameIndex++) {
            // Offline games are skipped first; the others qualify only if they have a current
            // player who accepted the game.
            if (MultiplayerGameDataManager.instance.IsGameOffline(yourMoveMpGamesList[gameIndex])) {
                continue;
            }

            if (yourMoveMpGamesList[gameIndex] != null && yourMoveMpGamesList[gameIndex].CurrentPlayer != null
                && yourMoveMpGamesList[gameIndex].CurrentPlayer.AcceptedGame) {
                _nextGamesList.Add(yourMoveMpGamesList[gameIndex]);
            }
        }

        // Any qualifying game turns the button on.
        int gamesCount = _nextGamesList.Count;
        if (gamesCount == 0) {
            _showNextGameButton = false;
        } else {
            _showNextGameButton = true;
        }

        // A received dynamic link forces the button on and stores the parsed profile, so
        // SetupNextGameButton shows that profile instead of the first game's opponent.
        if (FirebaseDynamicLinks.LinkReceived) {
            dynamicLinkUserProfileData = UIController.instance.ParseDynamicLinkData();
            _showNextGameButton = true;
        }

        if (_showNextGameButton) {
            SetupNextGameButton();
        }
    }

    private void SetupNextGameButton() {
        MultiPlayerGame nextGame = _nextGamesList[0];
        ProfileData nextGameOppProfile = ProfileManager.profileManager.GetProfile(nextGame.GetOpponentRefId(), false);

        // Priority order: the dynamic-link profile, then the cached profile, then one built from
        // the game's own opponent ids and name.
        if (dynamicLinkUserProfileData != null) {
            nextGameOppProfile = dynamicLinkUserProfileData;
        }

        //This will happen in case Opponent profile is null 
        if (nextGameOppProfile == null) {
            nextGameOppProfile = new ProfileData(nextGame.GetOpponentRefId(), nextGame.GetOpponentFbId(), nextGame.GetOpponentName());
        }

        _nextGameButtonProfileImage.Setup(nextGameOppProfile, false);

        StringBuilder nextGameButtonStringBuilder = new StringBuilder();
        nextGameButtonStringBuilder.Append("Play with");
        nextGameButtonStringBuilder.Append(" ");
        // The result reads, for example, "Play with Alex".
        nextGameButtonStringBuilder.Append(GetOppNameForNextGameButton(nextGameOppProfile.Name));

        _nextGameButtonText.text = nextGameButtonStringBuilder.ToString();
    }

    /// <summary>
    /// First names of 13 characters or more are cut to 10 plus "...": "Abcdefghijklm" (13) becomes
    /// "Abcdefghij...", while a 12-character name stays as is. A shown name therefore never exceeds
    /// 13 characters.
    /// </summary>
    private string GetOppNameForNextGameButton(string name) {
        StringBuilder oppNameStringBuilder = new StringBuilder(Util.GetFirstName(name));

        if (oppNameStringBuilder.Length >= 13) {
            string first10Chars = oppNameStringBuilder.ToString(0, 10);
            oppNameStringBuilder = new StringBuilder(first10Chars);
            oppNameStringBuilder.Append("...");
        }

        return oppNameStringBuilder.ToString();
    }

    private IEnumerator PlayGameOverScreenAnimation() {
        _isGameOverAnimInProgress = true;

        // The background sequence lasts 0.5s, but its mask tweens run from 0.5 to 0.7s outside
        // that sequence. The prompt is inserted at 0.7 so it begins as the masks land. The prompt
        // lasts 0.8s, so the main sequence ends at 1.5s.
        Sequence mainSequence = DOTween.Sequence();
        mainSequence.Insert(0.0f, PlayBgAnimation());
        mainSequence.Insert(0.7f, PlayPromptAnimation());

        yield return mainSequence.WaitForCompletion();
    }

    /// <summary>
    /// Timeline: the well-done text fades in over 0–0.1s. From 0.2 to 0.45s the backdrop fades in
    /// and the spotlight, dialogue and owl grow to their overshoot scales. From 0.55 to 0.8s they
    /// settle to their resting scales.
    /// </summary>
    private Sequence PlayPromptAnimation() {
        Sequence sequence = DOTween.Sequence();

        sequence.Insert(0.0f, _wellDoneTextCanvasGroup.DOFade(1.0f, 0.1f));
        sequence.Insert(0.2f, _popupBackgroundCanvasGroup.DOFade(1.0f, 0.25f));
        sequence.Insert(0.2f, _spotlightRectTransform.DOScale(SPOTLIGHT_SCALE_UP, 0.25f));
        sequence.Insert(0.55f, _spotlightRectTransform.DOScale(SPOTLIGHT_SCALE, 0.25f));
        sequence.Insert(0.2f, _ftueDialogue.DialogueTextCanvasGroup.DOFade(1.0f, 0.25f));
        sequence.Insert(0.2f, _ftueDialogue.OwlImageCanvasGroup.DOFade(1.0f, 0.25f));

        sequence.Insert(0.2f, _ftueDialogue.DialogueTextRectTransform.DOScale(DIALOGUE_SCALE_UP, 0.25f));
        sequence.Insert(0.2f, _ftueDialogue.OwlImageRectTransform.DOScale(OWL_SCALE_UP, 0.25f));

        sequence.Insert(0.55f, _ftueDialogue.DialogueTextRectTransform.DOScale(Vector3.one, 0.25f));
        sequence.Insert(0.55f, _ftueDialogue.OwlImageRectTransform.DOScale(OWL_SCALE, 0.25f));

        return sequence;
    }

    private Sequence PlayBgAnimation() {
        Sequence sequence = DOTween.Sequence();

        float runTime = 0.5f;
        // Pushes each mask one screen width sideways and half a width vertically, in opposite
        // directions. Screen.width is an int, so the half uses integer division (1080 gives 540).
        // The two-argument Vector3 sets z to 0.
        _maskImageLeft.transform.position = new Vector3(_maskImageLeft.transform.position.x - Screen.width, _maskImageLeft.transform.position.y + Screen.width / 2);
        _maskImageRight.transform.position = new Vector3(_maskImageRight.transform.position.x + Screen.width, _maskImageRight.transform.position.y - Screen.width / 2);

        // The DOAnchorPos tweens are created inside the callback rather than added to the
        // sequence, so the sequence ends at 0.5s while the masks finish at 0.7s.
        sequence.InsertCallback(runTime, () => {
            _maskImageLeft.DOAnchorPos(Constants.VECTOR3_ZERO, 0.2f);
            _maskImageRight.DOAnchorPos(Constants.VECTOR3_ZERO, 0.2f);
        });

        return sequence;
    }

    /// <summary>
    /// Timeline: the images appear and grow to 1.5x over 0–0.2s, move to their end transforms over
    /// 0.2–0.4s, and shrink back to their original scale over 0.4–0.5s. The names and scores then
    /// fade in over 0.5–0.8s. Completion starts the result-text animation.
    /// </summary>
    private void PlayProfileSectionAnimation() {
        Sequence sequence = DOTween.Sequence();

        RectTransform userRectTransform = _userProfileImage.GetComponent<RectTransform>();
        RectTransform oppRectTransform = _oppProfileImage.GetComponent<RectTransform>();

        // Both images start at the top HUD's profile image positions, so they travel from there.
        userRectTransform.position = GameboardFtueTopHud.Instance.UserProfileImageRT.position;
        oppRectTransform.position = GameboardFtueTopHud.Instance.OppProfileImageRT.position;

        // Captured before any tween so the shrink at moveEndTime returns to the true original
        // scale.
        Vector3 userProfileInitialScale = userRectTransform.transform.localScale;

        sequence.InsertCallback(PROFILE_ANIM_START_TIME, () => {
            _userProfileImage.gameObject.SetActive(true);
            _oppProfileImage.gameObject.SetActive(true);
        });
        sequence.Insert(PROFILE_ANIM_START_TIME, userRectTransform.DOScale(userProfileInitialScale * 1.5f, 0.2f));

        Vector3 oppProfileInitialScale = oppRectTransform.transform.localScale;
        sequence.Insert(PROFILE_ANIM_START_TIME, oppRectTransform.DOScale(oppRectTransform.localScale * 1.5f, 0.2f));

        float scaleEndTime = PROFILE_ANIM_START_TIME + PROFILE_PIC_SCALE_TIME;

        sequence.Insert(scaleEndTime, userRectTransform.DOMove(_userProfileEndTransform.position, 0.2f));
        sequence.Insert(scaleEndTime, oppRectTransform.DOMove(_oppProfileEndTransform.position, 0.2f));

        float moveEndTime = scaleEndTime + PROFILE_PIC_MOVE_TIME;

        sequence.Insert(moveEndTime, userRectTransform.DOScale(userProfileInitialScale, 0.1f));
        sequence.Insert(moveEndTime, oppRectTransform.DOScale(oppProfileInitialScale, 0.1f));

        float statsDisplayTime = moveEndTime + 0.1f;

        sequence.Insert(statsDisplayTime, _userNameCanvasGroup.DOFade(1.0f, 0.3f));
        sequence.Insert(statsDisplayTime, _userScoreCanvasGroup.DOFade(1.0f, 0.3f));
        sequence.Insert(statsDisplayTime, _oppNameCanvasGroup.DOFade(1.0f, 0.3f));
        sequence.Insert(statsDisplayTime, _oppScoreCanvasGroup.DOFade(1.0f, 0.3f));

        // Hands control to the next stage only after every tween above has finished.
        sequence.OnComplete(() => {
            PlayResultTextStartAnimation();
        });
    }

    private void PlayResultTextStartAnimation() {
        Sequence sequence = DOTween.Sequence();

        // The text is set to 1.5x, drops to 0.8x by 0.2s, then returns to its own scale between
        // 0.3 and 0.45s.
        Vector3 textScale = _gameOverResultText.transform.localScale;
        _gameOverResultText.transform.localScale = textScale * 1.5f;
        _gameOverResultText.gameObject.SetActive(true);
        sequence.Insert(0f, _gameOverResultText.transform.DOScale(textScale * 0.8f, 0.2f));
        // The sound and confetti fire at the same moment the text appears.
        sequence.InsertCallback(0f, CheckAndPlayGameResultSound);

        if (CanPlayConfettiAnimtion()) {
            sequence.InsertCallback(0f, () => {
                PlayConfettiAnimation();
            });
        }

        sequence.Insert(0.3f, _gameOverResultText.transform.DOScale(textScale, 0.15f));

        sequence.InsertCallback(0.45f, () => _shine.SetActive(true));
        // The shine starts once the text has settled.
        sequence.Insert(0.45f, _shine.transform.DOLocalMoveX(SHINE_OBJ_FINAL_POS_X, 1f));

        // The winner-tag stage starts at 1.15s, overlapping the last 0.3s of the shine.
        sequence.InsertCallback(1.15f, PlayWinnerTagAnimation);
    }

    private void CheckAndPlayGameResultSound() {
        if (_gameCompletionStatus == MultiPlayerGame.GameCompletionType.WON) {
            SoundController.instance.PlayWinSound();
        } else {
            SoundController.instance.PlayLossSound();
        }
    }

    private bool CanPlayConfettiAnimtion() {
        return (_gameCompletionStatus == MultiPlayerGame.GameCompletionType.WON);
    }

    private void PlayConfettiAnimation() {
        _confettiLeft.gameObject.SetActive(true);
        _confettiRight.gameObject.SetActive(true);
    }

    private void PlayWinnerTagAnimation() {
        Sequence sequence = DOTween.Sequence();

        // Outcomes other than WON, LOST and DRAW skip the tag and the coins and go straight to the
        // result-text exit.
        if (_gameCompletionStatus != MultiPlayerGame.GameCompletionType.WON
            && _gameCompletionStatus != MultiPlayerGame.GameCompletionType.LOST
            && _gameCompletionStatus != MultiPlayerGame.GameCompletionType.DRAW) {

            sequence.InsertCallback(0f, PlayResultTextEndAnimation);
        } else {
            bool isPlayerWinner = _gameCompletionStatus == MultiPlayerGame.GameCompletionType.WON ||
                _gameCompletionStatus == MultiPlayerGame.GameCompletionType.WON_BY_RESIGN ||
                _gameCompletionStatus == MultiPlayerGame.GameCompletionType.WON_BY_TIMEOUT;

            // Only WON and LOST show a tag; DRAW still reaches the coin stage below.
            if (CanShowWinnerTag()) {
                GameObject winnerTag = isPlayerWinner ? _userWinnerTag : _oppWinnerTag;
                Vector3 winnerTagInitialScale = winnerTag.transform.localScale;
                // The tag starts at 1.2x, shrinks to 0.96x (1.2 × 0.8) by 0.25s, then returns to
                // its original scale by 0.4s.
                winnerTag.transform.localScale = winnerTag.transform.localScale * 1.2f;
                winnerTag.gameObject.SetActive(true);

                Vector3 winnerTagScale = winnerTag.transform.localScale;
                sequence.Insert(0f, winnerTag.transform.DOScale(winnerTagScale * 0.8f, 0.25f));
                sequence.Insert(0.25f, winnerTag.transform.DOScale(winnerTagInitialScale, 0.15f));

            }

            // The coins start 0.2s into this sequence, during the tag's shrink.
            sequence.Insert(0.2f, PlayCoinsAnimation());
        }
    }

    private bool CanShowWinnerTag() {
        return _gameCompletionStatus == MultiPlayerGame.GameCompletionType.WON || _gameCompletionStatus == MultiPlayerGame.GameCompletionType.LOST;
    }

    private Sequence PlayCoinsAnimation() {
        Sequence sequence = DOTween.Sequence();

        sequence.InsertCallback(0.1f, () => {
            // Starts the counter at the balance before the reward so it can count up to the
            // current total. For example, 500 total with a 50 reward shows 450. This relies on
            // TotalCoins already including the reward.
            int oldBalance = Economy.instance.TotalCoins - _reward;
            _coinsCounter.Init(oldBalance, true);
            _coinsCounter.gameObject.SetActive(true);
        });
        // Preping visibility of the reward text here
        sequence.InsertCallback(0.15f, () => {
            _coinRewardContianerCanvasGroup.gameObject.SetActive(true);
        });
        sequence.Insert(0.15f, _coinRewardContianerCanvasGroup.DOFade(1.0f, 0.15f));

        // The fly animation starts at 0.35s, after the reward container has fully faded in (0.15 +
        // 0.15 = 0.3s).
        sequence.InsertCallback(0.35f, PlayCoinsFlyAnimation);

        return sequence;
    }

    private void PlayCoinsFlyAnimation() {
        int totalCoins = 0;
        // Statuses other than WON, LOST and DRAW leave the amount at 0.
        if (_gameCompletionStatus == MultiPlayerGame.GameCompletionType.WON) {
            totalCoins = RuntimeWrapper.GameCompleteReward.won;
        } else if (_gameCompletionStatus == MultiPlayerGame.GameCompletionType.LOST) {
            totalCoins = RuntimeWrapper.GameCompleteReward.loss;
        } else if (_gameCompletionStatus == MultiPlayerGame.GameCompletionType.DRAW) {
            totalCoins = RuntimeWrapper.GameCompleteReward.draw;
        }

        totalCoins = Economy.Instance.GetValueForNewEconomy(totalCoins);
        // The burst's completion callback, not this method's sequence, drives the rest of the
        // chain through PostCoinsCounterAnimComplete.
        CoinsCounter.RaiseCoinBurstAnimation(totalCoins, _coinsAnimStartPos.position, _coinsCounter, () => PostCoinsCounterAnimComplete());


        Sequence sequence = DOTween.Sequence();
        // Rewrites the reward text without the inline sprite as the coins fly off. The container
        // image then fades, and the text moves to the end marker's y and fades out by 0.6s.
        sequence.InsertCallback(0, () => { SetupCoinsRewardText(false); });
        sequence.InsertCallback(0.5f, () => { SoundController.instance.PlayDLRCoinGrantSound(); });
        sequence.Insert(0.1f, _coinRewardContianerCanvasGroup.GetComponent<WELRERENImage>().DOFade(0f, 0.1f));
        sequence.Insert(0.1f, _coinRewardText.transform.DOMoveY(_coinsRewardTextEndTransformPos.position.y, 0.3f));
        sequence.Insert(0.4f, _coinRewardText.DOFade(0f, 0.2f));
    }

    private void PostCoinsCounterAnimComplete() {
        // Refreshes the economy with false before the exit animation starts.
        CoinsCounter.RaiseOnRefreshEconomy(false);
        PlayResultTextEndAnimation();
    }

    private void PlayResultTextEndAnimation() {
        Sequence sequence = DOTween.Sequence();

        // Waits 1s, then shrinks the result text to zero over 0.5s, ending at 1.5s. The profile
        // panel starts at 1.35s, so the two overlap by 0.15s.
        sequence.PrependInterval(1f);
        sequence.Append(_gameOverResultText.transform.DOScale(0f, 0.5f));
        sequence.InsertCallback(1.35f, PlayProfileBgAnimation);

    }

    private void PlayProfileBgAnimation() {
        Sequence sequence = DOTween.Sequence();

        // Appended to an empty sequence, this callback sits at time 0, so the panel snaps to its
        // start position in the same step the move tween begins.
        sequence.AppendCallback(() => {
            _profileSectionTransform.transform.position = _profileSectionStartTranformPos.position;
        });

        sequence.Insert(0f, _profileSectionTransform.transform.DOMove(_profileSectionEndTransformPos.position, 0.35f));
        sequence.Insert(0f, _profileSectionCanvasGroup.DOFade(1.0f, 0.35f));

        // Initialize sets this flag true.
        if (_canShowBestWordSection) {
            sequence.InsertCallback(0.35f, PlayBestWordAnimation);
        } else {
            sequence.InsertCallback(0.35f, PlayCTAAnimation);
        }
    }

    private void PlayBestWordAnimation() {
        Sequence sequence = DOTween.Sequence();

        sequence.AppendCallback(() => {
            _gameOverBestWordSection.transform.position = _bestWordSectionStartPos.position;
            _gameOverBestWordSection.gameObject.SetActive(true);
        });

        // OutBack overshoots the end position slightly before settling. The CTA stage follows 0.3s
        // after the 0.6s move.
        sequence.Insert(0f, _gameOverBestWordSection.transform.DOMove(_bestWordSectionEndPos.position, 0.6f).SetEase(Ease.OutBack));
        sequence.InsertCallback(0.9f, PlayCTAAnimation);
    }

    private void PlayCTAAnimation() {
        Sequence sequence = DOTween.Sequence();
        // Tracks where the button fade ends so the prompt replay is appended after it; with no
        // button, the prompt starts at once.
        float animDurationTotal = 0f;
        if (_showNextGameButton) {
            sequence.InsertCallback(animDurationTotal, () => ToggleGameObjectVisiblity(_nextGameButton, true));
            sequence.Insert(animDurationTotal, _nextGameButtonCanvsGroup.DOFade(1.0f, 0.2f));
            animDurationTotal += 0.2f;
        }

        // Replays the prompt pop on elements already at their resting scales, so they bounce from
        // there up to the overshoot and back.
        sequence.Append(PlayPromptAnimation());
        // The in-progress flag clears only when the whole chain reaches this point.
        sequence.OnComplete(() => {
            _isGameOverAnimInProgress = false;
        });
    }

    private void ToggleGameObjectVisiblity(GameObject button, bool showButton) {
        button.SetActive(showButton);
    }

    #endregion

    #region UI EVENT CALLBACKS
    /// <summary>
    /// Plays the tap sound, raises an OnButtonPressed game action and records a next_game counter
    /// under game_over_ftue.
    /// </summary>
    public void NextGameButtonClicked() {
        SoundController.instance.PlayTapSound();
        GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnButtonPressed);

        Track.TrackCounter("dialog", "", "", "game_over_ftue", "next_game", "", "", "", "");
    }
    /// <summary>
    /// Overridden with no body and no base call, so the hardware back button does nothing on this
    /// screen.
    /// </summary>
    public override void HardwareBackButtonPressed() {
        //Empty
    }
    #endregion

}
