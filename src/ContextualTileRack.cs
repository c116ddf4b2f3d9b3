using UnityEngine;

/// <summary>
/// A small rack that spells out a word one letter per slot. IsShowingWord records whether it
/// currently shows one.
/// </summary>
public class ContextualTileRack : MonoBehaviour
{
    #region GAMEOBJECT_REFERENCES
    [Space, Header("GAMEOBJECT REFERENCES")]

    [SerializeField] 
    private ContextualRackSlot[] _contextualRackSlots;     // Stores the individual tile components
    #endregion

    #region FIELDS
    public bool IsShowingWord = false;
    #endregion
    #region METHODS
    /// <summary>
    /// Displays a given phrase or word on the rack by initializing each rack slot with the character corresponding to the word. 
    /// If no word is provided, hides the rack.
    /// </summary>
    /// <param name="word">The word to display on the rack; empty by default.</param>
    public void ShowWord(string word = "")
    {
        // All slots are cleared first so a shorter word leaves no letters from the previous one.
        for (int i = 0; i < _contextualRackSlots.Length; i++)           // Removes old tile if was visible
        {
            _contextualRackSlots[i].ToggleSlotVisibility(false);
        }

        if (string.IsNullOrEmpty(word))
        {
            IsShowingWord = false;
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);
        // Letters beyond the slot count are dropped. For example, a 9-letter word on 7 slots shows
        // its first 7 letters.
        for (int i = 0; i < _contextualRackSlots.Length && i < word.Length; i++)
        {
            _contextualRackSlots[i].Init((word[i] + ""));
        }
        IsShowingWord = true;
    }

    public void Hide()
    {
        IsShowingWord = false;
        gameObject.SetActive(false);
    }
    #endregion
}
