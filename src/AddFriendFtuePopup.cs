/*
 * Shows a first-time prompt that spotlights one friends-related element, points an arrow at it and
 * places a text prompt beside it. The static CheckPopupRequirements gates the popup on an
 * experiment value and on GetAddFriendFtuePopupType, which picks one of five variants from the
 * topmost screen, PlayerPrefs keys and FTUE flags. Initialize stores that variant, and every later
 * switch reads it. PostShow starts layout directly for the two home-screen variants, while
 * FriendsSectionSetupDone, subscribed in Awake, starts it when the friends section reports it is
 * set up. SetupUi reads target transforms through static request events, then records the popup as
 * shown, sends view tracking and plays the intro.
 */
using System.Collections;
using WELREREN;
using TMPro;
using UnityEngine;

public class AddFriendFtuePopup : BaseFtuePopup
{
    [SerializeField] private RectTransform _promptRectTransform;
    [SerializeField] private WELRERENText _promptText;
    
    /// <summary>
    /// SetupUi treats the unscaled spotlight as 128 units tall, so a y scale of 1.804688 gives a
    /// half-height of 1.804688 * 128 / 2 = 115.5.
    /// </summary>
    private Vector3 SPOTLIGHT_SCALE_HOMESCREEN = new Vector3(1.960938f, 1.804688f, 1);
    private Vector3 SPOTLIGHT_SCALE_RECOMMENDED_SECTION = new Vector3(9.335938f, 4.6875f, 1);
    /// <summary>
    /// Multiplied by the friends scroll viewport's own scale in SetupUi, so the spotlight follows
    /// any scaling of that viewport.
    /// </summary>
    private Vector3 SPOTLIGHT_SCALE_FRIENDS_SECTION = new Vector3(4f, 4.96875f, 1);
    
    private Quaternion ARROW_DOWN_LEFT_ROTATION = Quaternion.Euler(0, 0, 52);
    private Vector3 ARROW_DOWN_LEFT_POSITION = new Vector3(-29f, -152f, 0);
    
    /// <summary>
    /// A 180 degree turn about Y mirrors the arrow horizontally; both home-screen variants use this
    /// pose.
    /// </summary>
    private Quaternion ARROW_DOWN_RIGHT_ROTATION = Quaternion.Euler(0, 180f, 0);
    private Vector3 ARROW_DOWN_RIGHT_POSITION = new Vector3(139f, -177.5f, 0);

    /// <summary>
    /// Turning 180 degrees about both Y and Z flips the arrow vertically, for the friends-card
    /// variant where the prompt sits below the spotlight.
    /// </summary>
    private Quaternion ARROW_TOP_ROTATION = Quaternion.Euler(0f, 180f, 180f);
    private Vector3 ARROW_TOP_POSITION = new Vector3(139.5f, 169.5f, 0);
    
    // Gap between spotlight TOP and prompt BOTTOM in HOMESCREEN / FRIENDS GB OUTRO POPUP
    private int OFFSET1 = 106; // 32 + 74
    
    // Gap between spotlight TOP and prompt BOTTOM in FRIENDS RECOMMENDED SECTION / ORGANIC EXPERIENCE POPUP
    private int OFFSET2 = 303; // 295 + 8
    
    // Gap between spotlight BOTTOM and prompt TOP in FRIENDS SCREEN FRIEND CARD POPUP
    private int OFFSET3 = -60;
    
    /// <summary>
    /// Added to the gap so that the prompt's centre, not its edge, is what gets positioned.
    /// </summary>
    private int PROMPT_HEIGHT_HALF = 143; // 286 / 2
    
    private const string ADD_FRIEND_GB_OUTRO_PROMPT_HOMESCREEN_TEXT = "Find your newly added friend here!";
    private const string ADD_FRIEND_GB_OUTRO_PROMPT_FRIENDSSCREEN_TEXT = "Start games with your friends here!";
    private const string HOMESCREEN_FRIENDS_TAB_PROMPT_TEXT = "Check out your friend recommendations here!";
    private const string RECOMMENDED_SECTION_PROMPT_TEXT = "Add friends from here to play with them!";

    /// <summary>
    /// Stored once in Initialize, because UpdatePopupShownFields later writes the very keys that
    /// would change a fresh evaluation.
    /// </summary>
    private AddFriendFtuePopupType _popupType;
    /// <summary>
    /// Set only in the friends-card variant; SpotlightTapped uses it only for that variant.
    /// </summary>
    private FriendPanelV2 _friendPanel;
    
    /// <summary>
    /// These static request events let other components hand over the transforms to spotlight. Each
    /// Raise method returns null when nothing is subscribed. With several subscribers, the
    /// multicast call returns the last handler's result.
    /// </summary>
    public delegate Transform OnFriendsCardPositionRequested();

    public static event OnFriendsCardPositionRequested onFriendsCardPositionRequested;

    public Transform RaiseOnFriendsCardPositionRequested()
    {
        return onFriendsCardPositionRequested?.Invoke();
    }

    public delegate Transform OnFriendsScrollViewportTransformRequested();

    public static event OnFriendsScrollViewportTransformRequested onFriendsScrollViewportTransformRequested;

    public Transform RaiseOnFriendsScrollViewportTransformRequested()
    {
        return onFriendsScrollViewportTransformRequested?.Invoke();
    }
    
    public delegate Transform OnRecommendedSectionPositionRequested();

    public static event OnRecommendedSectionPositionRequested onRecommendedSectionPositionRequested;

    public Transform RaiseOnRecommendedSectionPositionRequested()
    {
        return onRecommendedSectionPositionRequested?.Invoke();
    }
    
    public delegate Transform OnRecommendedCardTransformRequested();

    public static event OnRecommendedCardTransformRequested onRecommendedCardTransformRequested;

    public Transform RaiseOnRecommendedCardTransformRequested()
    {
        return onRecommendedCardTransformRequested?.Invoke();
    }
    
    /// <summary>
    /// This subscription is dropped after the first notification in FriendsSectionSetupDone, or in
    /// OnDestroy if the event never fires.
    /// </summary>
    private void Awake()
    {
        FriendsSectionScroll.OnFriendsSectionSetupComplete += FriendsSectionSetupDone;
    }

    /// <summary>
    /// Left empty so the base intro does not play at show time; SetupUi calls base.IntroAnimation
    /// once the layout is finished.
    /// </summary>
    public override void IntroAnimation()
    {
        // Overriding so that scripts not got stuck since we are fading in UI
    }
    
    /// <summary>
    /// Returns false when the experiment value is 0 or no variant matches the current state.
    /// </summary>
    public static bool CheckPopupRequirements()
    {
        // Experiments check.
        if (Experiments.AddFriendOpts == 0)
        {
            return false;
        }
        
        // Conditions check.
        if (GetAddFriendFtuePopupType() == AddFriendFtuePopupType.None)
        {
            return false;
        }

        return true;
    }

    private static AddFriendFtuePopupType GetAddFriendFtuePopupType()
    {
        AddFriendFtuePopupType addFriendFtuePopupType = AddFriendFtuePopupType.None;
        // Only the home and friends screens can yield a variant; any other topmost screen leaves
        // None.
        var screen = PSScreenManager.GetTopMostTweenedScreen();
        if (screen is HomeScreenV2)
        {
            // Home screen conditions.
            // If the player has come back after accepting an OUTRO and hasn't been shown the HOMESCREEN FRIENDS TAB POPUP.
            if (PlayerPrefs.HasKey("ADD_FRIEND_GB_OUTRO") && !PlayerPrefs.HasKey("FRIENDS_GB_OUTRO_POPUP") && !FTUEManager.Instance.isFTUEPlayed("ffgop"))
            {
                // Outro chain: once shown, this variant sets FRIENDS_GB_OUTRO_POPUP, which stops
                // it repeating and enables the friends-screen outro variant.
                addFriendFtuePopupType = AddFriendFtuePopupType.FTUEAddFriendGbOutroPopup;
            }
            else if (Game.GameInstance.TotalTurnCount >= 15 // If the player has played at least 15 games.
                     && EngagementMetrics.Instance.GetNumberOfSessionsForLast30Days(true) >= 2 // If he has played at least 2 sessions in the last 30 days.
                     && !PlayerPrefs.HasKey("FRIENDS_HOMESCREEN_POPUP") // If the player has not been shown the HOMESCREEN FRIENDS TAB POPUP. 
                     && FriendsDataManager.FriendsDataManagerInstance.GetTotalFriendsCount() == 0 // If the player has no friends
                     && LastScreenShownTimes.Instance.GetTotalShownCountForScreen<FriendsScreenV2>() == 0 // If the player has not been on the friends screen before.
                     && !FTUEManager.Instance.isFTUEPlayed("ffhp"))
            {
                // Reached only if the outro branch fails and all the engagement, no-friends and
                // never-visited conditions hold; shown, it sets FRIENDS_HOMESCREEN_POPUP.
                addFriendFtuePopupType = AddFriendFtuePopupType.FTUEHomeScreenFriendsTabPopup;
            }
        }
        else if (screen is FriendsScreenV2)
        {
            // Friends screen conditions.
            if (PlayerPrefs.HasKey("FRIENDS_GB_OUTRO_POPUP") // If we have shown the HomeScreen Popup
                && !FTUEManager.Instance.isFTUEPlayed("ffgop")) // And we haven't shown the Friends Screen Popup for OUTRO
            {
                // Shown, this variant marks ffgop as played, which ends the outro chain on both
                // screens.
                addFriendFtuePopupType = AddFriendFtuePopupType.FTUEAddFriendFriendsScreenPopup;
            }
            else if (PlayerPrefs.HasKey("FRIENDS_HOMESCREEN_POPUP") // If we have shown the HomeScreen Popup
                && !FTUEManager.Instance.isFTUEPlayed("ffhp"))  // And we haven't shown the Friends Screen Popup
            {
                // Follows the home tab popup; shown, it marks ffhp as played.
                addFriendFtuePopupType = AddFriendFtuePopupType.FTUEFriendsScreenRecommendedSectionPopup;
            }
            else if (!FTUEManager.Instance.isFTUEPlayed("ffgop") && !FTUEManager.Instance.isFTUEPlayed("ffhp") && LastScreenShownTimes.Instance.GetTotalShownCountForScreen<FriendsScreenV2>() == 1)
            {
                // Organic path: neither chain is played, and the recorded show count for the
                // friends screen is exactly 1.
                addFriendFtuePopupType = AddFriendFtuePopupType.FTUEOrganicFriendsScreenPopup;
            }
        }

        return addFriendFtuePopupType;
    }

    public void FriendsSectionSetupDone()
    {
        // Unsubscribes first so that a later notification cannot start a second layout pass.
        FriendsSectionScroll.OnFriendsSectionSetupComplete -= FriendsSectionSetupDone;
        StartCoroutine(SetupUi());
    }

    public override WellaLor.BaseScreen Initialize(params object[] parameters)
    {
        _popupType = GetAddFriendFtuePopupType();
        return base.Initialize(parameters);
    }

    public override void PostShow()
    {
        // Friends-screen variants are skipped here because their target cards are laid out by the
        // friends section, whose completion event starts SetupUi instead.
        if (_popupType == AddFriendFtuePopupType.FTUEAddFriendGbOutroPopup || _popupType == AddFriendFtuePopupType.FTUEHomeScreenFriendsTabPopup)
        {
            StartCoroutine(SetupUi());
        }
        base.PostShow();
    }

    private IEnumerator SetupUi()
    {
        // Waits until the end of the frame so the positions read from other transforms reflect
        // that frame's layout.
        yield return new WaitForEndOfFrame();
        
        switch (_popupType)
        {
            case AddFriendFtuePopupType.FTUEAddFriendGbOutroPopup:
                _promptText.text = ADD_FRIEND_GB_OUTRO_PROMPT_HOMESCREEN_TEXT;
                
                spotLightRect.localScale = SPOTLIGHT_SCALE_HOMESCREEN;
                spotLightRect.position = UIController.instance.GetBottomNavFriendsButtonTransform().position;
                
                arrowImageRect.anchoredPosition = ARROW_DOWN_RIGHT_POSITION;
                arrowImageRect.localRotation = ARROW_DOWN_RIGHT_ROTATION;
                
                // Prompt centre sits above the spotlight: y + 106 + 143 + 115.5, so 364.5 units
                // above the spotlight's y.
                _promptRectTransform.anchoredPosition = new Vector3(_promptRectTransform.anchoredPosition.x, spotLightRect.anchoredPosition.y + OFFSET1 + PROMPT_HEIGHT_HALF + (spotLightRect.localScale.y * 128f / 2f), 0f);
                
                trackO = "new_friends_prompt";
                break;
            case AddFriendFtuePopupType.FTUEAddFriendFriendsScreenPopup:
                _promptText.text = ADD_FRIEND_GB_OUTRO_PROMPT_FRIENDSSCREEN_TEXT;
                
                Transform friendsCardRt = RaiseOnFriendsCardPositionRequested();
                
                Transform friendsScrollViewportTransform = RaiseOnFriendsScrollViewportTransformRequested();
                // For example, a viewport scale of 0.9 gives a spotlight scale of 3.6 by 4.471875.
                spotLightRect.localScale = new Vector3(SPOTLIGHT_SCALE_FRIENDS_SECTION.x * friendsScrollViewportTransform.localScale.x, SPOTLIGHT_SCALE_FRIENDS_SECTION.y * friendsScrollViewportTransform.localScale.y, 1);
                spotLightRect.position = friendsCardRt.position;
                
                _friendPanel = friendsCardRt.GetComponent<FriendPanelV2>();

                arrowImageRect.anchoredPosition = ARROW_TOP_POSITION;
                arrowImageRect.localRotation = ARROW_TOP_ROTATION;
                // Prompt centre sits below the spotlight: with a viewport scale of 1 the
                // half-height is 4.96875 * 64 = 318, so y - 60 - 143 - 318 = y - 521.
                _promptRectTransform.anchoredPosition = new Vector3(_promptRectTransform.anchoredPosition.x, spotLightRect.anchoredPosition.y + OFFSET3 - PROMPT_HEIGHT_HALF - (spotLightRect.localScale.y * 128f / 2f), 0);
                
                trackO = "start_game_friends_prompt";
                break;
            
            case AddFriendFtuePopupType.FTUEHomeScreenFriendsTabPopup:
                _promptText.text = HOMESCREEN_FRIENDS_TAB_PROMPT_TEXT;
                
                spotLightRect.localScale = SPOTLIGHT_SCALE_HOMESCREEN;
                spotLightRect.position = UIController.instance.GetBottomNavFriendsButtonTransform().position;
                
                arrowImageRect.anchoredPosition = ARROW_DOWN_RIGHT_POSITION;
                arrowImageRect.localRotation = ARROW_DOWN_RIGHT_ROTATION;
                
                _promptRectTransform.anchoredPosition = new Vector3(_promptRectTransform.anchoredPosition.x, spotLightRect.anchoredPosition.y + OFFSET1 + PROMPT_HEIGHT_HALF + (spotLightRect.localScale.y * 128f / 2f), 0f);
      
                trackO = "friends_intro_prompt";
                break;
            
            case AddFriendFtuePopupType.FTUEFriendsScreenRecommendedSectionPopup:
            case AddFriendFtuePopupType.FTUEOrganicFriendsScreenPopup:
                _promptText.text = RECOMMENDED_SECTION_PROMPT_TEXT;

                // Calculating up scale factor.
                float scale = 9.335938f;
                // Widths are only widened: at 0.6 the factor is 0.6 / 0.56 ≈ 1.0714, giving ≈
                // 10.003, while ratios at or below 0.56 keep 9.335938.
                float aspectRatio = PSUtil.GetAspectRatio();
                if (aspectRatio > 0.56f)
                {
                    float percent = aspectRatio / 0.56f;
                    scale = percent * scale;
                }
                
                spotLightRect.position = RaiseOnRecommendedSectionPositionRequested().position;

                Transform cardTransform = RaiseOnRecommendedCardTransformRequested();
                spotLightRect.localScale = new Vector3(scale * cardTransform.localScale.x, 4.6875f * cardTransform.localScale.y, 1);

                arrowImageRect.anchoredPosition = ARROW_DOWN_LEFT_POSITION;
                arrowImageRect.localRotation = ARROW_DOWN_LEFT_ROTATION;
                // With a card scale of 1 the half-height is 4.6875 * 64 = 150, so the prompt
                // centre sits 303 + 143 + 150 = 596 units above the spotlight's y.
                _promptRectTransform.anchoredPosition = new Vector3(_promptRectTransform.anchoredPosition.x, spotLightRect.anchoredPosition.y + OFFSET2 + PROMPT_HEIGHT_HALF + (spotLightRect.localScale.y * 128f / 2f), 0f);
                
                trackO = "add_friends_prompt";
                break;
        }

        // Runs after the switch because the tracking call reads the trackO value set there; for
        // None the switch sets nothing.
        UpdatePopupShownFields();
        SendPopupTracking("view");

        base.IntroAnimation();
    }

    /// <summary>
    /// Routes a tap on the spotlight by variant: home variants open the friends screen, and the
    /// friends-card variant presses that card's challenge button.
    /// </summary>
    public void SpotlightTapped()
    {
        switch (_popupType)
        {
            case AddFriendFtuePopupType.FTUEAddFriendGbOutroPopup:
            case AddFriendFtuePopupType.FTUEHomeScreenFriendsTabPopup:
                FriendsUIController.instance.ShowFriendsScreen();
                break;
            
            case AddFriendFtuePopupType.FTUEAddFriendFriendsScreenPopup:
                _friendPanel.ChallengeButtonClicked();
                break;
            
            case AddFriendFtuePopupType.FTUEFriendsScreenRecommendedSectionPopup: 
            case AddFriendFtuePopupType.FTUEOrganicFriendsScreenPopup:
                // Recommended-section variants just close the popup through the back-button path.
                HardwareBackButtonPressed();
                break;
        }
    }

    /// <summary>
    /// Persists which step was shown, feeding the conditions in GetAddFriendFtuePopupType.
    /// </summary>
    private void UpdatePopupShownFields()
    {
        switch (_popupType)
        {
            case AddFriendFtuePopupType.FTUEAddFriendGbOutroPopup:
                PlayerPrefs.SetInt("FRIENDS_GB_OUTRO_POPUP", 1);
                PlayerPrefs.Save();
                break;
            
            case AddFriendFtuePopupType.FTUEAddFriendFriendsScreenPopup:
                FTUEManager.Instance.SetFTUEPlayed("ffgop");
                break;
            
            case AddFriendFtuePopupType.FTUEHomeScreenFriendsTabPopup:
                PlayerPrefs.SetInt("FRIENDS_HOMESCREEN_POPUP", 1);
                PlayerPrefs.Save();
                break;
            
            case AddFriendFtuePopupType.FTUEFriendsScreenRecommendedSectionPopup:
                FTUEManager.Instance.SetFTUEPlayed("ffhp");
                break;
            
            case AddFriendFtuePopupType.FTUEOrganicFriendsScreenPopup:
                // Setting both markers blocks the home tab variant, which needs
                // FRIENDS_HOMESCREEN_POPUP unset, and the recommended variant, which needs ffhp
                // unplayed.
                PlayerPrefs.SetInt("FRIENDS_HOMESCREEN_POPUP", 1);
                PlayerPrefs.Save();
                FTUEManager.Instance.SetFTUEPlayed("ffhp");
                break;
        }
    }

    /// <summary>
    /// Sends a "dialog" counter with trackO as the prompt name, trackF as the action and the
    /// topmost screen's type name.
    /// </summary>
    private void SendPopupTracking(string trackF)
    {
        Track.TrackCounter("dialog",
            "",
            "",
            trackO,
            trackF,
            PSScreenManager.GetTopMostTweenedScreen().GetType().ToString(),
            "",
            "",
            "");
    }

    public override void DismissPopup()
    {
        // Dismissal takes the same path as the hardware back button.
        HardwareBackButtonPressed();
    }

    public override void DoBeforeHide()
    {
        // Close tracking is sent before the base hide runs.
        SendPopupTracking("close");
        base.DoBeforeHide();
    }
    
    private void OnDestroy()
    {
        // Drops the static subscription if the setup event never fired, so the event does not keep
        // a reference to this destroyed object.
        FriendsSectionScroll.OnFriendsSectionSetupComplete -= FriendsSectionSetupDone;
    }
}
