/*
 * Sets the text shown on a chat disable prompt.
 */
using TMPro;
using UnityEngine;

public class ChatDisablePrompt : MonoBehaviour
{
    [SerializeField] private WELREREN.WELRERENText promptText;
    public void SetPromptText(string text)
    {
        promptText.text = text;
    }    
}
