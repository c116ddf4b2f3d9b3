/*
 * Shows the local player's own stats screen. PostShow loads the profile by the user's sync id and
 * then fills the frame and image section, the averages and win/loss percentages, the joined date,
 * the best word and the win/loss meter. It then forces one layout rebuild of the content. A
 * coroutine places the meter's curved cap at the end of the frame. Awake subscribes to profile
 * changes so the picture and name refresh while the screen is open, and OnDestroy unsubscribes and
 * clears any toaster. Tapping a stat area opens one info toaster, placed at an anchor transform
 * for that area.
 */
using System.Collections;
using System.Text;
using DG.Tweening;
using I2.Loc;
using ZallaVan;
using WELREREN;
using WellaLor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Local player's stats screen: frame, joined date, averages, win/loss meter and tap-for-info
/// toasters.
/// </summary>
public class ProfileScreenV2 : TweenedScreen
{
    [SerializeField] private WELRERENText _playerName;
    [SerializeField] private GameObject _frameContainer;
    [SerializeField] private WELRERENText _profileframeName;
    [SerializeField] private WELRERENImage _dbhTagImage;
    [SerializeField] private ProfileImage _profileImage;
    [SerializeField] private RectTransform _contentRectTransform;
    [SerializeField] private VerticalLayoutGroup _profileSectionVerticalLayoutGroup;
    [SerializeField] private WELRERENText _joinedText;
    [SerializeField] private LetterTileLayout _highestScoringWord;
    [SerializeField] private GameObject _highestScoringWordSection;
    [SerializeField] private WELRERENText _avgGameScoreText;
    [SerializeField] private WELRERENText _avgWordScoreText;
    [SerializeField] private WELRERENText _bingoAchievedText;
    [SerializeField] private WELRERENText _winPercentageText;
    [SerializeField] private WELRERENText _lossPercentageText;
    [SerializeField] private WELRERENText _totalGamesText;
    [SerializeField] private WELRERENImage _winProgressBarImage;
    [SerializeField] private RectTransform _progressBarCurve;
    /// <summary>
    /// Anchors for the info toasters. The click handlers read fixed indexes 0 to 4, so the array
    /// needs at least five entries in that order.
    /// </summary>
    [SerializeField] private RectTransform[] _profileToasterRectTransforms;
    /// <summary>
    /// Center of the semicircle that SetupWinIndicator places the curve cap on.
    /// </summary>
    [SerializeField] private Transform centerPoint;
    [SerializeField] private GameObject _debugButtonGameObject;
    [SerializeField] private WELRERENImage _winMeterImage;
    [SerializeField] private WELRERENImage _lossMeterImage;
    [SerializeField] private GameObject statsScreenLine;

    [SerializeField] private AssetBundleReference<Sprite> _dbhTagBaseAssetBundleReference;
    [SerializeField] private AssetBundleReference<GameObject> _profileScreenToasterAssetBundleReference;
    [SerializeField] private AssetBundleReference<Sprite> _winMeterAssetBundleReference;
    [SerializeField] private AssetBundleReference<Sprite> _lossMeterAssetBundleReference;
    /// <summary>
    /// Set only in PostShow by SetupProfileData, so every Setup step that reads it must run after
    /// that call.
    /// </summary>
    private ProfileData _profileData;
    /// <summary>
    /// Holds only the newest toaster; older ones are removed through the static hide event, not
    /// through this field.
    /// </summary>
    private ProfileScreenToaster _profileScreenToaster;
    /// <summary>
    /// %date% is replaced in SetupJoinedText.
    /// </summary>
    private const string JOINED_TEXT = "Joined on %date%";

    private void Awake()
    {
        // Paired with the removal in OnDestroy; without it the static event would keep calling
        // into a destroyed screen.
        GameEvents.OnProfileDataChanged += ProfileDataChanged;
        _debugButtonGameObject.GetComponent<Button>().onClick.AddListener(() => WordOnAssetLoader.instance.CreateDebugDashboard());
    }
    
    private void OnDestroy()
    {
        // Clears any open toaster, which lives on the animation canvas and would outlive this
        // screen.
        ProfileScreenToaster.RaiseOnHideProfileToasterPrompt();
        GameEvents.OnProfileDataChanged -= ProfileDataChanged;
    }
    
    public override void PostShow()
    {
        base.PostShow();
        // Must come first, because each following Setup call reads _profileData.
        SetupProfileData();
        SetupProfileImageSection();
        SetupProfileMetricsText();
        SetupJoinedText();
        SetupHighestScoringWordSection();
        SetupWinLossProgressBar();
        // A single rebuild after all sections have changed visibility and padding, so sizes are
        // correct in this frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(_contentRectTransform);
        Track.TrackCounter("dialog", "", "", "profile", "view", "", "", "", "");
    }

    private void SetupWinLossProgressBar()
    {
        // Meter sprites come from asset bundle references and are assigned again on every show.
        _winMeterImage.sprite = _winMeterAssetBundleReference.GetAsset();
        _lossMeterImage.sprite = _lossMeterAssetBundleReference.GetAsset();
        
        if (_profileData.TotalWins == 0 && _profileData.TotalLosses == 0)
        {
            // With no games yet the win bar is shown full and the curve indicator is not
            // positioned.
            _winProgressBarImage.fillAmount = 1f;
        }
        else
        {
            // Cast before dividing to avoid integer division; e.g. 3 wins, 1 loss gives 0.75.
            var progress = (float) _profileData.TotalWins /(_profileData.TotalWins + _profileData.TotalLosses);
            _winProgressBarImage.fillAmount = progress;
            // Only started when games exist; with no games the cap is left where it was.
            StartCoroutine(SetupWinIndicator(progress));
        }

    }

    private IEnumerator SetupWinIndicator(float progress)
    {
        // Waits past the rebuild done in PostShow before reading centerPoint's world position.
        yield return new WaitForEndOfFrame();
        // Maps progress 0..1 to an angle of -π/2..π/2 on a semicircle of radius 115 canvas units,
        // scaled to screen space; 0.5 sits straight above the center.
        var fill = progress - 0.5f;
        // Worked example: progress 0.75 gives fill 0.25 and angle π/4, so x and y are both about
        // 81.3 times the scale factor, placing the cap up and to the right of center.
        var angle = Mathf.PI * fill;
        var x = 115 * Mathf.Sin(angle) * ScreenManager.Instance.GetPopCanvas().rootCanvas.scaleFactor;
        var y = 115 * Mathf.Cos(angle) * ScreenManager.Instance.GetPopCanvas().rootCanvas.scaleFactor;

        // Rotation runs 0..180 degrees over progress 0..1; e.g. 0.75 gives 135, turned to 45 with
        // the left pivot so the cap follows the arc.
        var percent = progress / 0.5f;
        float rotation = percent * 90;

        _progressBarCurve.position = centerPoint.position + new Vector3(x, y, 0);
        if (progress > 0.5)
        {
            _progressBarCurve.pivot = new Vector2(0, 0.5f);
            rotation = 180f - rotation;
        }
        else if (progress <= 0.5)
        {
            // Example: progress 0.25 gives percent 0.5 and rotation 45, turned to -45 with the
            // right pivot so the cap tilts along the left half of the arc.
            _progressBarCurve.pivot = new Vector2(1, 0.5f);
            rotation = -1 * rotation;
        }
        _progressBarCurve.rotation = Quaternion.Euler(0, 0, rotation);
    }

    private void SetupProfileMetricsText()
    {
        _avgWordScoreText.text = _profileData.AvgWordScore.ToString();
        _avgGameScoreText.text = _profileData.AvgGameScore.ToString();
        // The bingo count comes from the Game instance, not from the profile data used for the
        // other metrics.
        _bingoAchievedText.text = Game.GameInstance.BingoGames.ToString();
        int totalGames = _profileData.TotalWins + _profileData.TotalLosses;
        _totalGamesText.text = totalGames.ToString();
        
        var winPercentage = 0f;
        var lossPercentage = 0f;
        // Zero games leaves both at 0% instead of dividing by zero.
        if (totalGames != 0)
        {
            // Example: 2 wins and 1 loss give 66.67 and 33.33, shown as 67% and 33%.
            winPercentage = (float)_profileData.TotalWins / totalGames * 100f;
            lossPercentage = (float) _profileData.TotalLosses / totalGames * 100f;
        }
        
        StringBuilder sb = new StringBuilder(); 
        // Each side is rounded on its own, so the two can sum to 99 or 101.
        sb.Append(Mathf.RoundToInt(winPercentage));
        sb.Append("%");
        _winPercentageText.text = sb.ToString();
        
        sb = new StringBuilder(); 
        sb.Append(Mathf.RoundToInt(lossPercentage));
        sb.Append("%");
        _lossPercentageText.text = sb.ToString();
    }

    private void SetupJoinedText()
    {
        System.DateTime created = PSUtil.ConvertTimestampToDateTime(_profileData.Created);
        // Day without a leading zero, abbreviated month name and four-digit year; the month name
        // follows the current culture.
        string date = created.ToString("d MMM, yyyy");
        _joinedText.text = JOINED_TEXT.Replace("%date%", date);
    }

    private void SetupProfileData()
    {
        // Fetched again on every show, so reopening the screen reflects the latest profile.
        _profileData = ProfileManager.profileManager.GetProfile(UserWrapper.Instance.SyncId, true);
    }

    private void SetupProfileImageSection()
    {
        SetupPlayerName(_profileData);
        _dbhTagImage.sprite = _dbhTagBaseAssetBundleReference.GetAsset();
        _profileImage.Setup(_profileData, false, false);
        string currentFrameName = DbhDataManager.instance.GetCurrentFrameName();
        // No frame, or the default frame name, hides the frame label and adds top padding to fill
        // its space.
        if (string.IsNullOrEmpty(currentFrameName) || currentFrameName == "ProfleFrame_0")
        {
            _frameContainer.SetActive(false);
            _profileSectionVerticalLayoutGroup.padding.top = 154;
        }
        else
        {
            _frameContainer.SetActive(true);
            _profileSectionVerticalLayoutGroup.padding.top = 10;
            // The label shows the frame name string exactly as the data manager returns it.
            _profileframeName.text = currentFrameName;
        }
    }

    private void SetupPlayerName(ProfileData pd)
    {
        StringBuilder sb = new StringBuilder();
        
        // Takes the profile as a parameter so the change event can pass updated data instead of
        // _profileData.
        sb.Append(pd.Name);
        sb.Append("'s Stats");
        _playerName.text = sb.ToString();
    }

    public void BackButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        // Same close path as the hardware back button, with a tap sound added first.
        HardwareBackButtonPressed();
    }

    public void EditProfileClicked()
    {
        Track.TrackCounter("dialog", "", "", "profile", "edit_profile", "", "", "", "");
        SoundController.instance.PlayTapSound();
        // Removes any open toaster before the popup opens, since the toaster lives on the
        // animation canvas and is not closed with this screen.
        ProfileScreenToaster.RaiseOnHideProfileToasterPrompt();
        PSScreenManager.ShowPopup<EditProfilePopupV3>();
    }

    private void SetupHighestScoringWordSection()
    {
        // Reads the best word from the Game instance; a score of 0 means there is no word to show.
        if (Game.GameInstance.BestWordScore != 0)
        {
            _highestScoringWordSection.SetActive(true);
            string word = WordListManager.GetWordForIndex(Game.GameInstance.BestWordId);
            string score = Game.GameInstance.BestWordScore.ToString();
            _highestScoringWord.Init(word, score, false);
            // The separator line is shown only when the highest-word section is hidden, and the
            // reverse.
            statsScreenLine.gameObject.SetActive(false);
        }
        else
        {
            _highestScoringWordSection.SetActive(false);
            statsScreenLine.gameObject.SetActive(true);
        }
    }
    
    private void ProfileDataChanged(ProfileData pd)
    {
        // Only the picture and name refresh here; stats and percentages stay as they are until the
        // next PostShow.
        _profileImage.Setup(pd, false, false);
        SetupPlayerName(pd);
    }

    private void ShowProfileToaster(ProfileScreenToaster.ProfileScreenToasterType profileScreenToasterType,
        RectTransform pos)
    {
        // Only one toaster at a time: any existing one is destroyed before the new one is created.
        ProfileScreenToaster.RaiseOnHideProfileToasterPrompt();
        // Parented to the animation canvas so it draws above the scroll content; placed at the
        // tapped area's world position.
        var prompt = Instantiate(_profileScreenToasterAssetBundleReference.GetAsset(),
            ScreenManager.GetAnimationCanvasTransform());
        prompt.SetActive(true);
        RectTransform promptRectTransform = prompt.GetComponent<RectTransform>();
        // World position is copied once, so the toaster does not follow the area if the content
        // scrolls afterwards.
        promptRectTransform.position = pos.position;
        _profileScreenToaster = prompt.GetComponent<ProfileScreenToaster>();
        // Which text the toaster shows is chosen by the type passed in from the click handler.
        _profileScreenToaster.ShowPrompt(profileScreenToasterType);
    }

    /// <summary>
    /// Index into _profileToasterRectTransforms must match the inspector order: 0 total games, 1
    /// avg game score, 2 avg word score, 3 bingos, 4 highest word.
    /// </summary>
    public void AvgWoreScoreAreaClicked()
    {
        ShowProfileToaster(ProfileScreenToaster.ProfileScreenToasterType.AvgWordScore, _profileToasterRectTransforms[2]);
    }

    public void AvgGameScoreAreaClicked()
    {
        ShowProfileToaster(ProfileScreenToaster.ProfileScreenToasterType.AvgGameScore, _profileToasterRectTransforms[1]);
    }

    public void BingosAchievedAreaClicked()
    {
        ShowProfileToaster(ProfileScreenToaster.ProfileScreenToasterType.BingosAchieved, _profileToasterRectTransforms[3]);
    } 
    
    public void TotalGamesAreaClicked()
    {
        ShowProfileToaster(ProfileScreenToaster.ProfileScreenToasterType.TotalGames, _profileToasterRectTransforms[0]);
    }
    
    public void HighestScoreAreaClicked()
    {
        ShowProfileToaster(ProfileScreenToaster.ProfileScreenToasterType.HighestScoringWord, _profileToasterRectTransforms[4]);
    }

    public override void DoBeforeHide()
    {
        // Records the back event when the screen is about to hide.
        Track.TrackCounter("dialog", "", "", "profile", "back", "");
    }
}
