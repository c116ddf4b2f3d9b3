/*
 * Provides static rules that decide whether the edit-profile prompt should appear and which popup
 * version to open. A forced flag gives it priority 0 and skips every check. Otherwise the prompt
 * depends on the current screen, an experiment, a cooldown, login type, games played this session
 * and a view count. A passing check also stores the show time and count, so the check itself uses
 * up the prompt's budget.
 */
using UnityEngine;
public class EditProfileDummyPopup : MonoBehaviour
{
    /// <summary>
    /// When true, the checks pass without recording metrics and the priority becomes 0 instead of
    /// -1.
    /// </summary>
    public static bool ShowPopup = false;
    public static bool ComingFromProfilePopup = false;
    
    public static event System.Action<bool, string> OnChangeProfileButtonState;
    
    public static void RaiseOnChangeProfileButtonState(bool enable, string sprite = "")
    {
        OnChangeProfileButtonState?.Invoke(enable, sprite);
    }

    public static int PriorityOverride()
    {
        // MAX_PRIORITY_OF_POPUP is 0, declared at the bottom of the class.
        return ShowPopup ? MAX_PRIORITY_OF_POPUP : -1;
    }

    /// <summary>
    /// The checks run in order, and the first rule that decides wins. The forced flag comes first,
    /// then the profile screen being on top, then the interruption experiment once the coin-grant
    /// tutorial has played.
    /// </summary>
    public static bool CheckPopupRequirements()
    {
        if (ShowPopup)
        {
            return true;
        }
        if (PSScreenManager.IsTopTweenedScreenOfType(typeof(ProfileScreen)))
        {
            return false;    
        }
        if (Experiments.PopupInterruptionsExp == 1 && FTUEManager.Instance.isFTUEPlayed("updateProfileCoinGrant"))
        {
            return false;
        }
        
        // The cooldown value is multiplied by SECONDS_IN_AN_HOUR before it is compared with the
        // timestamp difference. The comparison is strict, so an elapsed time exactly equal to the
        // cooldown still fails.
        bool isCorrectTimeToShowPopup = PSUtil.GetCurrentTimestamp() - Game.GameInstance.LastProfilePopupShownTs
                                        > RuntimeWrapper.ProfilePopupPrompts.homeScreenPromptCooldown * Constants.SECONDS_IN_AN_HOUR;
        // The count must be 0 or 1, so this path can succeed at most twice. It also needs no
        // Facebook login, a login type other than Apple, and at least one win or loss game played
        // this session.
        bool shouldShowPopup = (!Util.IsFbLoggedIn() 
                                && UserWrapper.Instance.LoginType != UserWrapper.LoginTypeEnum.LOGIN_TYPE_APPLE 
                                && EngagementMetrics.Instance.GetTotalSuccessfulWinLossGamesPlayedInCurrentSession() > 0 
                                && Game.GameInstance.ProfilePopupViewCount >= 0 
                                && Game.GameInstance.ProfilePopupViewCount < 2) 
                               && isCorrectTimeToShowPopup;

        if (shouldShowPopup)
        {
            // Recording here sets the cooldown start, so a second check right after a success
            // fails unless the cooldown is zero.
            SetPopupShownMetrics();
            return true;
        }

        return false;
    }

    public static void SetPopupShownMetrics()
    {
        Game.GameInstance.LastProfilePopupShownTs = PSUtil.GetCurrentTimestamp();
        Game.GameInstance.ProfilePopupViewCount++;
        PSGameUtil.RequestSaveContent(Game.GameInstance, false);
    }

    public static void TriggerAlternateCallback()
    {
        // PopupUi 0 opens V2, and every other value opens V3.
        if (Experiments.PopupUi == 0)
        {
            PSScreenManager.ShowPopup<EditProfilePopupV2>();
        }
        else
        {
            PSScreenManager.ShowPopup<EditProfilePopupV3>();
        }
    }
    
    private const int MAX_PRIORITY_OF_POPUP = 0;
}
