/*
 * Shows a first-time tutorial popup that spotlights a challenge card in the active games list.
 * Show sorts and force-refreshes that list, then asks whoever handles
 * onChallengeCardPositionRequested for the card's transform, moves the spotlight and dialogue onto
 * it and hides the card's cross button. After PostShow, each active-games refresh reruns a
 * coroutine that fetches the card and its panel again. A spotlight tap is passed on to the card's
 * panel. DoBeforeHide restores the cross button and marks the tutorial played. The static events
 * are subscribed in Awake and removed in OnDestroy.
 */
using ZallaVan;
using WELREREN;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeRequestFtuePopup : BaseFtuePopup
{
    public delegate Transform OnChallengeCardPositionRequested();

    /// <summary>
    /// Returns null through RaiseOnChallengeCardPositionRequested when nobody has subscribed, and
    /// the callers treat null as "no card".
    /// </summary>
    public static OnChallengeCardPositionRequested onChallengeCardPositionRequested;
    /// <summary>
    /// Private, so outside code reaches it only through RaiseOnActiveGamesRefreshed; every live
    /// popup subscribes to it in Awake.
    /// </summary>
    static System.Action OnActiveGamesRefreshed;
    public static System.Action OnForceRefreshActiveGames;

    private const float DIALOGUE_Y_OFFSET = 430f;

    [SerializeField]
    private WELRERENImage _maskImage;

    [SerializeField]
    private AssetBundleReference<Sprite> _highResolutionCircle;

    Transform _challengeCardRectTransform;
    AcceptDeclinePanelV2 _acceptDeclinePanel;
    Canvas _cardCanvas;
    GraphicRaycaster _graphicRaycaster;

    private bool showComplete = false;

    public static void RaiseOnActiveGamesRefreshed()
    {
        OnActiveGamesRefreshed?.Invoke();
    }

    public Transform RaiseOnChallengeCardPositionRequested()
    {
        return onChallengeCardPositionRequested?.Invoke();
    }

    private static void RaiseOnForceRefreshActiveGames()
    {
        OnForceRefreshActiveGames?.Invoke();
    }

    public static bool CheckPopupRequirements()
    {
        // The turn window includes 25 and excludes 150, so 24 or 150 turns give false. There must
        // also be at least one challenge game, and the tutorial must not be marked played yet.
        if (Game.GameInstance.TotalTurnCount >= 25 && Game.GameInstance.TotalTurnCount < 150 &&
            !FTUEManager.Instance.isFTUEPlayed("FTUE_Challenge_Request") &&
            MultiplayerGameDataManager.instance.GetChallengeGamesCount() > 0)
        {
            return true;
        }
        return false;
    }

    void Awake()
    {
        // These are static events and hold a reference to this instance, so OnDestroy has to
        // remove both handlers.
        OnActiveGamesRefreshed += RefreshChallengeCard;

        //On decline button clicked on the accept decline panel hide ftue
        AcceptDeclinePanelV2.OnDeclineButtonClicked += HardwareBackButtonPressed;
    }

    public override WellaLor.BaseScreen Initialize(params object[] parameters)
    {
        trackO = "challenge_ftue";
        return base.Initialize(parameters);
    }

    private void RefreshChallengeCard()
    {
        // Refreshes before PostShow are ignored, because Show has already placed the spotlight
        // through PositionSpotlight.
        if (showComplete)
        {
            // The coroutine is started by its name string, so renaming
            // RefreshChallengeCardCoroutine would stop this call from finding it.
            StartCoroutine("RefreshChallengeCardCoroutine");
        }
    }

    private IEnumerator RefreshChallengeCardCoroutine()
    {
        yield return new WaitForEndOfFrame();
        // Shows the cross button again on the old panel first, so it does not stay hidden if the
        // refresh moves the card to another panel.
        EnableCrossButtonOnCard();
        yield return new WaitForEndOfFrame();
        // Only the card and panel references are fetched again here; the spotlight and dialogue
        // positions are left as they are.
        _challengeCardRectTransform = RaiseOnChallengeCardPositionRequested();
        // As in PositionSpotlight, a missing card leaves no panel.
        _acceptDeclinePanel = _challengeCardRectTransform != null ? _challengeCardRectTransform.GetComponent<AcceptDeclinePanelV2>() : null;
        DisableCrossButtonOnCard();
    }

    public override void PostShow()
    {
        // From here on, active-games refreshes are handled.
        showComplete = true;
        Track.TrackCounter("dialog", "", "", "challenge_ftue", "view");
    }


    public override void Show()
    {
        // The list is sorted and refreshed before the card is requested, so the transform returned
        // reflects the new order.
        MultiplayerGameDataManager.instance.ForceSortYourMoveGamesList();
        RaiseOnForceRefreshActiveGames();
        PositionSpotlight();
        base.Show();
    }

    private void PositionSpotlight()
    {
        _maskImage.sprite = _highResolutionCircle.GetAsset();
        _challengeCardRectTransform = RaiseOnChallengeCardPositionRequested();
        _acceptDeclinePanel = _challengeCardRectTransform != null ? _challengeCardRectTransform.GetComponent<AcceptDeclinePanelV2>() : null;
        DisableCrossButtonOnCard();
        if (_challengeCardRectTransform != null)
        {
            spotLightRect.position = _challengeCardRectTransform.position;
            // Scales the spotlight by the card's x scale. A card at 0.8 gives a target of 0.8
            // times the spotlight's current local scale.
            spotlightTargetScale = spotLightRect.localScale * _challengeCardRectTransform.localScale.x;
            // Puts the dialogue above the spotlight and keeps the popup's x. With a card scale of
            // 0.8 the offset is 430 × 0.8 = 344 units above the spotlight's anchored y.
            Vector3 dialoguePosition = new Vector3(popupRect.anchoredPosition.x, spotLightRect.anchoredPosition.y + DIALOGUE_Y_OFFSET * _challengeCardRectTransform.localScale.x);
            popupRect.anchoredPosition = dialoguePosition;
        }
    }

    public void SpotlightTapped()
    {
        if (_acceptDeclinePanel != null)
        {
            _acceptDeclinePanel.OnPanelButtonClicked();
            Track.TrackCounter("dialog", _acceptDeclinePanel.MpGame.GetGameIdForTracking(), "", "challenge_ftue", "accept");
        }
        else
        {
            // With no panel there is nothing to pass the tap to, so the popup takes the
            // back-button route and logs the case.
            HardwareBackButtonPressed();

            PSGameUtil.LogException("ChallengeRequestFtuePopup", "SpotlightTapped", "Accept Decline panel was null when spotlight is tapped", new System.Exception("Accept Decline Panel is null"));
        }
    }

    private void DisableCrossButtonOnCard()
    {
        if (_acceptDeclinePanel != null)
        {
            _acceptDeclinePanel.CrossButtonRectTransform.gameObject.SetActive(false);
        }

    }

    private void EnableCrossButtonOnCard()
    {
        if (_acceptDeclinePanel != null)
        {
            _acceptDeclinePanel.CrossButtonRectTransform.gameObject.SetActive(true);
        }
    }

    public override void DoBeforeHide()
    {
        // Restores the card's cross button before hiding. Marking the tutorial played makes
        // CheckPopupRequirements return false from then on.
        EnableCrossButtonOnCard();
        FTUEManager.Instance.SetFTUEPlayed("FTUE_Challenge_Request");
    }

    void OnDestroy()
    {
        OnActiveGamesRefreshed -= RefreshChallengeCard;
        AcceptDeclinePanelV2.OnDeclineButtonClicked -= HardwareBackButtonPressed;
    }

}
