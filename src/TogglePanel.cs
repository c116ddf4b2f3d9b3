/*
 * Re-raises each value change of the attached Toggle on one static event, tagged with this panel's
 * UniqueID. Listeners can then tell panels apart. Init must run before any change, because it
 * fetches the Toggle and adds the listener.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class TogglePanel : MonoBehaviour
{
    public static event Action<string, bool> OnToggled;

    Toggle _toggle = null;

    public string UniqueID { get; private set; }

    public virtual void Init(string uniqueID, params System.Object[] args)
    {
        _toggle = GetComponent<Toggle>();
        UniqueID = uniqueID;
        _toggle.onValueChanged.AddListener(RaiseOnToggled);
    }

    protected virtual void OnDestroy()
    {
        // _toggle is assigned only in Init.
        _toggle.onValueChanged.RemoveAllListeners();
    }

    private void RaiseOnToggled(bool isOn)
    {
        OnToggled?.Invoke(UniqueID, isOn);
    }
}
