/*
 * Runs the first-task-complete popup for the quest center, pointing a spotlight, dialogue and
 * arrow at the bottom-nav quest button. CheckPopupRequirements decides whether it may show, based
 * on experiments, the static showPopup flag and QuestCenterController. PostShow clears that flag,
 * marks the FTUE as played and loads sprites, then a coroutine positions the spotlight once layout
 * has settled.
 */
using System.Collections;
using UnityEngine;
using WellaLor;
using WELREREN;
using ZallaVan;

public class QcFirstTaskCompletedPopupNew : BaseFtuePopup
{
    /// <summary>
    /// Static, so the flag persists across popup instances until PostShow clears it.
    /// </summary>
    public static bool showPopup = false;
    private const float DIALOGUE_Y_OFFSET = 514;
    private const float ARROW_X_OFFSET = 338;
    private const float ARROW_Y_OFFSET = 100;

    [SerializeField] private WELRERENImage qcPanelIcon;
    [SerializeField] private WELRERENImage owlImage;
    [SerializeField] private WELRERENImage featherImage;
    [SerializeField] private WELRERENImage coinStack1;
    [SerializeField] private WELRERENImage coinStack2;
    [SerializeField] private RectTransform spotlightRectTransform;
    [SerializeField] private RectTransform panelRectTransform;
    [SerializeField] private RectTransform arrowRectTransform;

    [SerializeField] private AssetBundleReference<Sprite> swapIconBundleReference;
    [SerializeField] private AssetBundleReference<Sprite> owlImageBundleReference;
    [SerializeField] private AssetBundleReference<Sprite> featherImageBundleReference;
    [SerializeField] private AssetBundleReference<Sprite> coinStack1BundleReference;
    [SerializeField] private AssetBundleReference<Sprite> coinStack2BundleReference;

    public static bool CheckPopupRequirements()
    {
        // A PopupUi value of 0 blocks the popup before the flag is touched.
        if (Experiments.PopupUi == 0)
        {
            return false;
        }
        
        // This experiment sets the flag on every check; otherwise it must have been set to true
        // elsewhere for the popup to pass.
        if (Experiments.PopupInterruptionsExp == 1)
        {
            showPopup = true;
        }
        
        return showPopup && QuestCenterController.instance != null && QuestCenterController.instance.CanShowQCFirstTaskCompletePopup();
    }

    public override BaseScreen Initialize(params object[] parameters)
    {
        trackO = "qc_intro";
        return base.Initialize(parameters);
    }

    public override void PostShow()
    {
        base.PostShow();
        // Clearing the flag after showing stops the popup from qualifying again unless something
        // sets it anew.
        showPopup = false;
        FTUEManager.Instance.SetFTUEPlayed("QC_FIRST_TASK_COMPLETE");
        SetupUI();
        StartCoroutine(PositionSpotlight());
        Track.TrackCounter("dialog", "", "", "qc_intro", "view", "", "", "", "");
    }
    
    private IEnumerator PositionSpotlight()
    {
        // Waiting to the end of the frame lets UI layout settle, so the quest button's position is
        // final when it is read.
        yield return new WaitForEndOfFrame();

        Vector3 questButtonTransform = UIController.instance.GetBottomNavQuestButtonTransform();
        spotlightRectTransform.position = questButtonTransform;
        // Setting the world position first and then reading anchoredPosition yields the
        // spotlight's location in its parent's space, which the offsets below are added to.
        Vector2 spotLightAnchoredPosition = spotlightRectTransform.anchoredPosition;

        // Example: a spotlight at anchored (-200, 150) puts the dialogue at y 664, keeping its x.
        Vector3 dialoguePosition = new Vector3(panelRectTransform.anchoredPosition.x, spotLightAnchoredPosition.y + DIALOGUE_Y_OFFSET);
        panelRectTransform.anchoredPosition = dialoguePosition;
        
        // The arrow's x tracks the spotlight plus 338, while its y is raised 100 from wherever it
        // currently sits, so each run of this coroutine lifts it further.
        arrowRectTransform.anchoredPosition = new Vector3(spotLightAnchoredPosition.x + ARROW_X_OFFSET, arrowRectTransform.anchoredPosition.y + ARROW_Y_OFFSET);

    }

    private void SetupUI()
    {
        qcPanelIcon.sprite = swapIconBundleReference.GetAsset();
        owlImage.sprite = owlImageBundleReference.GetAsset();
        featherImage.sprite = featherImageBundleReference.GetAsset();
        coinStack1.sprite = coinStack1BundleReference.GetAsset();
        coinStack2.sprite = coinStack2BundleReference.GetAsset();
    }

    public void QuestButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        Track.TrackCounter("dialog", "", "", "qc_intro", "quest_center", "", "", "", "");
        QuestCenterController.instance.ShowQuestCenterScreen();
    }
}
