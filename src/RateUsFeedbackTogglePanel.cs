/*
 * A toggle panel that, after base initialisation, shows and stores its first Init argument as
 * feedback text when that argument is a string.
 */
using TMPro;
using UnityEngine;

public class RateUsFeedbackTogglePanel : TogglePanel
{
    [SerializeField] private TMP_Text feedbackText;

    public string FeedbackText { get; private set; }
    
    public override void Init(string uniqueID, params object[] args)
    {
        base.Init(uniqueID, args);
        if (args != null && args.Length >= 1 && args[0] is string)
        {
            feedbackText.text = FeedbackText = (string)args[0];
        }
    }
}
