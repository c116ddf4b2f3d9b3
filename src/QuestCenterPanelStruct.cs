/*
 * Bundles the text, image, button, transform and canvas group references of one quest center panel
 * into a single serializable value, so they are kept together.
 */
using System;
using WELREREN;
using UnityEngine;
using Button = UnityEngine.UI.Button;

[Serializable]
public struct QuestCenterPanelStruct
{
    public WELRERENText descriptionText;
    public WELRERENText rewardValueText;
    public WELRERENText progressText;
    public WELRERENImage questIcon;
    public WELRERENImage rewardButtonImage;
    public WELRERENImage questPanelBgImage;
    public QuestCenterProgressBar questProgressBar;
    public WELRERENGradient rewardButtonWelreRenGradient;
    public GameObject rewardButtonJewelNotif;
    public GameObject timer;
    public WELRERENText timerText;
    public Button qcPanelButton;
    public WELRERENImage questIconContainerImage;
    public RectTransform descriptionTextRT;
    public Button rewardButton;
    public Transform rewardCoinTransform;
    public GameObject dailyQuestTickObj;
    public CanvasGroup canvasGroup;
    public RectTransform panelRT;
}
