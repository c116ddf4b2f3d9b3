/*
 * Runs the scripted DBH tutorial steps by enabling one tile or button at a time and reporting each
 * step done through GameEvents. Step 1 walks the player through the given word letter by letter.
 * Step 2 enables one score button and waits for a word to be selected. Step 3 enables the hint
 * button and waits for a click. Each step removes its own event handlers when it finishes, and
 * PerformFtueCompleteActions restores dragging, the hint button and the FTUE state flags.
 */
using System;
using WellaLor;

public class DailyBingoHuntFtueManager
{
    /// <summary>
    /// Created lazily on first access.
    /// </summary>
    private static DailyBingoHuntFtueManager instance;

    public static DailyBingoHuntFtueManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new DailyBingoHuntFtueManager();
            }
            return instance;
        }
    }

    private bool dbhFtueInProgress = false;

    /// <summary>
    /// -1 until step 1 starts; it is incremented before each letter, so the first letter uses index
    /// 0.
    /// </summary>
    private int currentActiveLetterIndex = -1;

    private string currentActiveWord = string.Empty;

    public static Action<bool> OnDbhFtueState;

    private static void RaiseOnDbhFtueState(bool state)
    {
        OnDbhFtueState?.Invoke(state);
    }

    public static Action<bool> OnToggleDbhHintButtonState;

    private static void RaiseOnToggleDbhHintButtonState(bool state)
    {
        OnToggleDbhHintButtonState?.Invoke(state);
    }

    public bool DbhFtueInProgress
    {
        get { return dbhFtueInProgress; }
    }

    public void FtueStep1(string word)
    {
        currentActiveWord = word;

        DbhUITile.OnDbhTilePlacedOnRackSlot += PerformFtueStep1;
        DbhUITile.OnDbhTilePlacedOnUISlot += RepeatHandAnimation;

        // The first call passes no tile, which enables the word's first letter.
        PerformFtueStep1(null, false);

        RaiseOnDbhFtueState(false);
        RaiseOnToggleDbhHintButtonState(false);
    }

    private void PerformFtueStep1(DbhUITile dbhUITile, bool fromHint)
    {
        if (dbhUITile != null)
        {
            dbhUITile.IsDraggable = false;
        }

        // For "CAT" (length 3), placements move the index to 1 and 2; the placement after index 2
        // completes the step and unsubscribes.
        if (currentActiveLetterIndex == currentActiveWord.Length - 1)
        {
            GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnButtonPressed);

            DbhUITile.OnDbhTilePlacedOnRackSlot -= PerformFtueStep1;
            DbhUITile.OnDbhTilePlacedOnUISlot -= RepeatHandAnimation;
            return;
        }

        currentActiveLetterIndex++;

        // Only the tile matching the current letter is made draggable.
        DbhGameboardScreen.RaiseOnEnableDragOnSpecificUiTile(currentActiveWord[currentActiveLetterIndex].ToString(), true);

        Track.TrackCounter("ftue", "dbh_step_" + (int)DbhAdaptiveFTUE.DBHFtueSteps.ONE, currentActiveWord[currentActiveLetterIndex].ToString());
    }

    private void RepeatHandAnimation(DbhUITile dbhUITile)
    {
        // Re-enables the current letter when a tile lands on a UI slot.
        DbhGameboardScreen.RaiseOnEnableDragOnSpecificUiTile(currentActiveWord[currentActiveLetterIndex].ToString(), true);
    }

    public void FtueStep2(string submitButtonIndex)
    {
        int arrayIndex;
        // TryParse leaves arrayIndex at 0 when the text isn't a number, so the first button is
        // enabled.
        int.TryParse(submitButtonIndex, out arrayIndex);

        DbhGameboardScreen.RaiseOnEnableClickOnSpecificScoreButton(arrayIndex);

        DbhGameboardScreen.onWordSelected += CompleteFtueStep2;
    }

    private void CompleteFtueStep2(object[] args)
    {
        GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnButtonPressed);
        Track.TrackCounter("ftue", "dbh_step_" + (int)DbhAdaptiveFTUE.DBHFtueSteps.TWO, "tick");

        DbhGameboardScreen.onWordSelected -= CompleteFtueStep2;
    }

    public void FtueStep3()
    {
        // Tile dragging is turned off so the hint button is the only action.
        DbhGameboardScreen.RaiseOnToggleDragOnUiTiles(false);

        RaiseOnToggleDbhHintButtonState(true);

        DbhHintButton.OnHintButtonClicked += CompleteFtueStep3;
    }

    private void CompleteFtueStep3()
    {
        RaiseOnToggleDbhHintButtonState(false);

        GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnButtonPressed);
        Track.TrackCounter("ftue", "dbh_step_" + (int)DbhAdaptiveFTUE.DBHFtueSteps.THREE, "hint");

        DbhHintButton.OnHintButtonClicked -= CompleteFtueStep3;
    }

    public void PerformFtueCompleteActions()
    {
        // Re-enables the hint button and tile dragging turned off during the steps, and marks the
        // FTUE as no longer in progress.
        RaiseOnDbhFtueState(true);
        RaiseOnToggleDbhHintButtonState(true);
        SetFtueInProgress(false);

        DbhGameboardScreen.RaiseOnToggleDragOnUiTiles(true);
    }

    public void SetFtueInProgress(bool value)
    {
        dbhFtueInProgress = value;
    }
}
