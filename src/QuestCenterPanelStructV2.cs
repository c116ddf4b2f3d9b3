using System;
using WELREREN;
using UnityEngine;
using Button = UnityEngine.UI.Button;

/// <summary>
/// References of a quest centre panel (V2 layout), set in the inspector. Being a struct, a copy
/// holds the same references but changes to the copy's fields are not seen by the original.
/// </summary>
[Serializable]
public struct QuestCenterPanelStructV2
{
    public WELRERENText DescriptionText;
    public WELRERENText RewardValueText;
    public WELRERENText ProgressText;
    public WELRERENText TimerText;
    public WELRERENImage QuestIcon;
    public WELRERENImage RewardButtonImage;
    public WELRERENImage CoinStackImage;
    public WELRERENImage DailyQuestTickObj;
    public QuestCenterProgressBar ProgressBar;
    public WELRERENGradient RewardButtonWelrerenGradient;
    public PSTrueShadow RewardSectionPsTrueShadow;
    public GameObject ClaimText;
    public GameObject Timer;
    public Button QcPanelButton;
    public Button RewardButton;
    public Transform RewardCoinTransform;
    public CanvasGroup CanvasGroup;
    public RectTransform PanelRt;
}
