/*
 * Step card that shows two-step word progress with page indicators, or the definition once the
 * word is done. Init picks the view from the progress status. InProgress shows step 1 and
 * Collected shows step 2, while any other status hides the instructions and shows the meaning.
 * Swipes broadcast by WotdInstructionSectionScroll switch between the step views. The subscription
 * lasts from Awake until OnDestroy.
 */
using System.Collections.Generic;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

public class WotdStepSection : MonoBehaviour
{
    [SerializeField]
    private WELRERENText _stepCounterText;
    [SerializeField]
    private WELRERENText _stepStatusText;
    [SerializeField]
    private WELRERENText _meaningText;
    [SerializeField]
    private GameObject _instructionsSection;

    [SerializeField]
    private List<GameObject> activeIndicators;
    [SerializeField]
    private List<GameObject> inActiveIndicators;
    
    /// <summary>
    /// Its integer value is used as a 1-based indicator index, so Step1 and Step2 must map to
    /// values of 1 or more within the lists.
    /// </summary>
    private WotdInstructionSectionScrollPosition _scrollPosition;
    private const string IN_PROGRESS_TEXT = "Play WOTD tiles to earn the word";
    private const string STEP_COMPLETED_TEXT = "Completed";
    private const string PLAY_WOTD_LETTERS_TEXT = "Use WOTD to reveal meaning";
    private void Awake()
    {
        WotdInstructionSectionScroll.OnStepSectionScrolled += OnScroll;
    }

    public void Init()
    {
        if (WotdDataManager.instance.WotdData.WotdProgressStatus == WotdProgressStatus.InProgress)
        {
            ShowStep1UI();
        }
        else if (WotdDataManager.instance.WotdData.WotdProgressStatus == WotdProgressStatus.Collected)
        {
            ShowStep2UI();
        }
        else
        {
            ShowMeaningText();
        }
    }

    private void SetIndicators(int index)
    {
        // Turns every pair to its inactive look, then activates the chosen one. For example, index
        // 2 activates element 1. inActiveIndicators must be at least as long as activeIndicators.
        for (int i = 0; i < activeIndicators.Count; i++)
        {
            activeIndicators[i].SetActive(false);
            inActiveIndicators[i].SetActive(true);
        }
        
        inActiveIndicators[index-1].SetActive(false);
        activeIndicators[index-1].SetActive(true);
    } 
    
    /// <summary>
    /// Rightward swipes go to step 1 and all others to step 2. This still runs after
    /// ShowMeaningText has hidden the instructions.
    /// </summary>
    public void OnScroll(bool isPositiveDirectionScroll)
    {
        if (isPositiveDirectionScroll)
        {
            ShowStep1UI();
        }
        else
        {
            ShowStep2UI();
        }
    }

    private void ShowStep1UI()
    {
        // A Played status keeps the old texts but still moves the indicators to step 1.
        if (WotdDataManager.instance.WotdData.WotdProgressStatus == WotdProgressStatus.InProgress)
        {
            _stepCounterText.text = "Step 1/2";
            _stepStatusText.text = IN_PROGRESS_TEXT;
        }
        else if (WotdDataManager.instance.WotdData.WotdProgressStatus == WotdProgressStatus.Collected)
        {
            _stepCounterText.text = "Step 1/2";
            _stepStatusText.text = STEP_COMPLETED_TEXT;
        }

        _scrollPosition = WotdInstructionSectionScrollPosition.Step1;
        SetIndicators((int)_scrollPosition);
    }
    
    private void ShowStep2UI()
    {
        // An InProgress status keeps the old texts but still moves the indicators to step 2.
        if (WotdDataManager.instance.WotdData.WotdProgressStatus == WotdProgressStatus.Collected)
        {
            _stepCounterText.text = "Step 2/2";
            _stepStatusText.text = PLAY_WOTD_LETTERS_TEXT;
        }
        else if (WotdDataManager.instance.WotdData.WotdProgressStatus == WotdProgressStatus.Played)
        {
            _stepCounterText.text = "Step 2/2";
            _stepStatusText.text = STEP_COMPLETED_TEXT;
        }

        _scrollPosition = WotdInstructionSectionScrollPosition.Step2;
        SetIndicators((int)_scrollPosition);
    }

    private void ShowMeaningText()
    {
        _instructionsSection.SetActive(false);
        
        var wotd = WotdDataManager.instance.WotdData.Wotd;
        // When there are no examples, the meaning text keeps its previous value.
        if (wotd.Examples != null && wotd.Examples.Length > 0)
        {
            _meaningText.text = WotdDataManager.instance.WotdData.Wotd.Examples[0].Defintion;
        }
    }
    
    private void OnDestroy()
    {
        // Removing the handler keeps the static event from calling a destroyed component.
        WotdInstructionSectionScroll.OnStepSectionScrolled -= OnScroll;
    }
}
