/*
 * Shows one letter of a rack word. Init makes the slot visible and sets its text, and
 * ToggleSlotVisibility shows or hides the whole slot object.
 */
using UnityEngine;

public class ContextualRackSlot : MonoBehaviour
{
    #region GAMEOBJECT_REFERENCES
    [Space, Header("GAMEOBJECT REFERENCES")]

    [SerializeField] 
    private WELREREN.WELRERENText letterText;              // Stores the reference to the letter text field
    #endregion

    #region METHODS
    public void Init(string letter)
    {
        ToggleSlotVisibility(true);
        letterText.text = letter;
    }

    public void ToggleSlotVisibility(bool showSlot)
    {
        gameObject.SetActive(showSlot);
    }
    #endregion
}
