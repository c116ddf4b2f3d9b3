/*
 * Drives the bottom HUD of the tutorial gameboard through two static events. One sets HUD
 * visibility from the round number and a state string; the other swaps the shuffle and recall
 * buttons based on the rack slots. Awake sets the static instance and subscribes, and OnDestroy
 * unsubscribes. Button handlers forward clicks to BaseGameboardScreen events and record tracking
 * counters.
 */
using System;
using UnityEngine;

public class GameboardFtueBottomHud : MonoBehaviour
{
    public static GameboardFtueBottomHud instance;
    public delegate void OnTilePlaced(params object[] args);
    public static OnTilePlaced onTilePlaced;
    /// <summary>
    /// Private, so only RaiseOnToggleGameboardBottomHud can fire it.
    /// </summary>
    static Action<string> OnToggleGameboardBottomHud;

    [Space]
    [Header("GAMEOBJECT_REFERENCES")]
    [SerializeField]
    GameObject shuffleButton;
    [SerializeField]
    GameObject recallButton;
    [SerializeField]
    CanvasGroup _bottomHudCanvasGroup;

    public static void RaiseOnTilePlaced(params object[] args)
    {
        onTilePlaced?.Invoke(args);
    }

    public static void RaiseOnToggleGameboardBottomHud(string status)
    {
        OnToggleGameboardBottomHud?.Invoke(status);
    }

    private void Awake()
    {
        instance = this;
        onTilePlaced += CheckForShuffleRecallStatus;
        OnToggleGameboardBottomHud += ToggleBottomHUD;
    }

    private void OnDestroy()
    {
        onTilePlaced -= CheckForShuffleRecallStatus;
        OnToggleGameboardBottomHud -= ToggleBottomHUD;
    }

    void ToggleBottomHUD(string state)
    {
        int roundNo = OnboardingFtueManager.GetCurrentRoundNumber();

        // Rounds 0 and 1 hide the HUD, and round 2 shows it. In round 3, showAnimation hides both
        // buttons and leaves alpha as is, while any other state shows the HUD and shuffle. Other
        // rounds change nothing.
        switch (roundNo)
        {
            case 0:
            case 1:
                _bottomHudCanvasGroup.alpha = 0;
                break;

            case 2:
                _bottomHudCanvasGroup.alpha = 1;
                break;

            case 3:
                if (!state.Equals("showAnimation"))
                {
                    _bottomHudCanvasGroup.alpha = 1;
                    ToggleShuffleButton(true);
                }
                else
                {
                    ToggleShuffleButton(false);
                    ToggleRecallButton(false);
                }
                break;
        }
    }

    void CheckForShuffleRecallStatus(params object[] args)
    {
        int roundNo = OnboardingFtueManager.GetCurrentRoundNumber();
        // Button swapping only applies from round 3 on.
        if (roundNo < 3)
            return;

        // Reacts only when the raised argument array is itself a TileRackSlot array; anything else
        // leaves the buttons as they are.
        if (args is TileRackSlot[])
        {
            TileRackSlot[] currentSlots = args as TileRackSlot[];

            // Any filled slot shows recall and hides shuffle. An all-empty or zero-length rack
            // shows shuffle only.
            bool isRecallButtonActive = false;
            for (int i = 0; i < currentSlots.Length; i++)
            {
                if (!currentSlots[i].IsEmpty)
                {
                    isRecallButtonActive = true;
                    break;
                }
            }

            ToggleShuffleButton(!isRecallButtonActive);
            ToggleRecallButton(isRecallButtonActive);
        }
    }

    void ToggleShuffleButton(bool showButton)
    {
        shuffleButton.SetActive(showButton);
    }
    void ToggleRecallButton(bool showButton)
    {
        recallButton.SetActive(showButton);
    }

    //SHUFFLE AND RECALL IMPLEMENTATION
    public void SwapButtonClicked()
    {
        BaseGameboardScreen.RaiseOnSwapClicked(false);
    }
    
    public void ShuffleButtonClicked()
    {
        BaseGameboardScreen.RaiseOnShuffleClicked();
        Track.TrackCounter("ftue", "step_3", "", "shuffle");
    }

    public void RecallButtonClicked()
    {
        BaseGameboardScreen.RaiseOnRecallClicked();
        Track.TrackCounter("ftue", "step_3", "", "recall");
    }

}
