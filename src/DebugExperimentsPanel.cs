/*
 * Shows one editable row with an experiment name and its value. On confirm, it writes a new
 * integer variant for that experiment into DebugExperiments.ExperimentToChosenVariantMapping.
 */
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DebugExperimentsPanel : MonoBehaviour
{
    [SerializeField]
    private WELRERENText FieldName = null;
    [SerializeField]
    private WELRERENText FieldValue = null;
    [SerializeField]
    private TMP_InputField SetValueTo = null;
    [SerializeField]
    private Button action = null;
    public void Init(string fieldName, string fieldValue)
    {
        FieldName.text = fieldName;
        FieldValue.text = fieldValue;
        action.onClick.RemoveAllListeners();
        // The name is read from the label at click time, not captured from the argument.
        action.onClick.AddListener(() => { OnConfirmClicked(FieldName.text, SetValueTo.text.ToLower()); });
    }
    public void OnConfirmClicked(string fieldName, string value)
    {
        if (string.IsNullOrEmpty(value))
            return;
        // A non-numeric entry fails TryParse and stores 0. The indexer adds the key or overwrites
        // it.
        int.TryParse(value, out int iValue);
        DebugExperiments.ExperimentToChosenVariantMapping[fieldName] = iValue;
    }
}
