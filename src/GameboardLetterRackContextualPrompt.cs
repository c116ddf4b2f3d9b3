/*
 * Shows or hides a rack prompt. The text and two gradient colors come from the first inspector
 * mapping that matches the requested prompt type, and a non-empty caller text overrides the
 * mapping's text.
 */
using System.Collections.Generic;
using UnityEngine;
using WELREREN;

public class GameboardLetterRackContextualPrompt : MonoBehaviour
{
    [SerializeField] private WELRERENText prompt;
    [SerializeField] private WELRERENGradient _gradient;
    [SerializeField] private List<PromptMapping> _mapping;

    public enum ContextualPromptType { MAX_LENGTH, FORM_VALID_WORD};

    public void ShowPrompt(string promptText, ContextualPromptType promptType = ContextualPromptType.MAX_LENGTH)
    {
        PromptMapping mapping = null;
        // The first matching entry wins; later entries with the same type are never reached.
        foreach (PromptMapping promptMapping in _mapping)
        {
            if (promptMapping.PromptType == promptType)
            {
                mapping = promptMapping;
                break;
            }
        }

        // The object is activated even when no mapping matches, and in that case the text and
        // colors keep their previous values.
        gameObject.SetActive(true);

        if (mapping != null)
        {
            // A null or empty promptText falls back to the mapping's text.
            if (!string.IsNullOrEmpty(promptText))
            {
                prompt.text = promptText;
            }
            else
            {
                prompt.text = mapping.text;
            }

            _gradient.color1 = mapping.color1;
            _gradient.color2 = mapping.color2;
        }
    }


    public void HidePrompt()
    {
        gameObject.SetActive(false);
    }

    [System.Serializable]
    private class PromptMapping
    {
        public Color color1;
        public Color color2;
        public string text;
        public ContextualPromptType PromptType;
    }

}
