/*
 * A popup showing an opponent's stats. Initialize stores the game passed as the first parameter.
 * PostShow looks up the opponent's profile, fills in the name, the two average scores, the picture
 * and, when it applies, the best word, and then tracks a view. Both close routes track their own
 * event and go through HardwareBackButtonPressed, which raises the popup-closed game action before
 * the base close.
 */
using WELREREN;
using WellaLor;
using UnityEngine;
using UnityEngine.EventSystems;

public class OpponentProfileStatsPopup : PopupScreen
{
    [SerializeField] WELRERENText opponentName;
    [SerializeField] WELRERENText averageWordScore;
    [SerializeField] WELRERENText averageGameScore;
    [SerializeField] ProfileImage profileImage;
    [SerializeField] LetterTileLayout highestScoringWord;
    [SerializeField] GameObject highestScoreSection;

    MultiPlayerGame _multiPlayerGame;

    public override BaseScreen Initialize(params object[] parameters)
    {
        // The first parameter must be a MultiPlayerGame; the explicit cast throws for any other
        // type.
        _multiPlayerGame = (MultiPlayerGame)parameters[0];
        return base.Initialize(parameters);
    }

    public override void PostShow()
    {
        base.PostShow();
        SetOpponentProfileValues();
        Track.TrackCounter("dialog", "", "", "opp_stats_check", "view", "", "", "", "");
    }

    private void SetOpponentProfileValues()
    {
        ProfileData opponentProfile = ProfileManager.profileManager.GetProfile(_multiPlayerGame.GetOpponentRefId(), false);

        averageGameScore.text = opponentProfile.AvgGameScore.ToString();
        averageWordScore.text = opponentProfile.AvgWordScore.ToString();
        opponentName.text = opponentProfile.Name;
        profileImage.Setup(opponentProfile, false, false);

        string bestWord = WordListManager.GetWordForIndex(opponentProfile.BestWordId);
        string bestWordScore = opponentProfile.BestWordScore.ToString();

        // This reduces to "is a bot, or has a non-zero best-word score". Only then is the
        // best-word section shown; otherwise this method leaves it untouched.
        if (opponentProfile.IsBot || (opponentProfile.BestWordScore != 0 && !opponentProfile.IsBot))
        {
            highestScoreSection.SetActive(true);
            highestScoringWord.Init(bestWord, bestWordScore, false);
        }
    }

    public void PopupBackgroundTapped()
    {
        // A tap on the background closes the popup only when the PopupUi experiment is Type1; in
        // any other variant the tap is ignored.
        if (Experiments.PopupUi == (int)PopupType.Type1)
        {
            Track.TrackCounter("dialog", "", "", "opp_stats_check", "tap_out_close", "", "", "", "");
            HardwareBackButtonPressed();
        }
    }

    public void CloseButtonClicked()
    {
        Track.TrackCounter("dialog", "", "", "opp_stats_check", "close", "", "", "", "");
        HardwareBackButtonPressed();
    }

    public override void HardwareBackButtonPressed()
    {
        // The closed action is raised before the base class handles the back press.
        GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnOpponentProfilePopupClosed);
        base.HardwareBackButtonPressed();
    }
}
