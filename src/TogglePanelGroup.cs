/*
 * Tracks which of a fixed set of toggle panels are on. The constructor indexes the panels by
 * UniqueID and subscribes to the static TogglePanel event. Each event updates the active ID list
 * and reports the new count. The two getters split the panels into on and off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TogglePanelGroup <T> where T : TogglePanel
{
    Dictionary<string, T> _toggles = null;
    List<string> _activeToggleIDs = null;

    public event Action<int> OnActiveTogglesChanged;

    public TogglePanelGroup(List<T> toggles)
    {
        _toggles = new Dictionary<string, T>();
        foreach(T toggle in toggles)
        {
            // The panels' Init must have run so UniqueID is set, and a repeated ID makes
            // Dictionary.Add throw.
            _toggles.Add(toggle.UniqueID, toggle);
        }
        _activeToggleIDs = new List<string>();

        // The static event keeps this group reachable until its owner calls Release.
        TogglePanel.OnToggled += ToggleToggled;
    }

    public void Release()
    {
        TogglePanel.OnToggled -= ToggleToggled;
    }

    ~TogglePanelGroup()
    {
        TogglePanel.OnToggled -= ToggleToggled;
    }

    /// <summary>
    /// Receives events from every TogglePanel, not only this group's, and a repeated on or off
    /// leaves the list unchanged.
    /// </summary>
    private void ToggleToggled(string toggleID, bool isOn)
    {
        if (isOn)
        {
            if(!_activeToggleIDs.Contains(toggleID))
            {
                _activeToggleIDs.Add(toggleID);
            }
        }
        else
        {
            if(_activeToggleIDs.Contains(toggleID))
            {
                _activeToggleIDs.Remove(toggleID);
            }
        }

        // Raised after every event, even when nothing changed.
        OnActiveTogglesChanged?.Invoke(_activeToggleIDs.Count);
    }

    public List<T> GetActiveTogglesList()
    {
        List<T> outList = new List<T>();

        var keyCollection = _toggles.Keys;

        // Output order follows the dictionary's enumeration, not the order in which toggles turned
        // on.
        foreach(string key in keyCollection)
        {
            if(_activeToggleIDs.Contains(key))
            {
                outList.Add(_toggles[key]);
            }
        }

        return outList;
    }

    public List<T> GetNonActiveTogglesList()
    {
        List<T> outList = new List<T>();

        foreach(string key in _toggles.Keys)
        {
            if(!_activeToggleIDs.Contains(key))
            {
                outList.Add(_toggles[key]);
            }
        }

        return outList;
    }
}
