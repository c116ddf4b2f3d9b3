using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Static description of a classic event, from ClassicEventScriptableObject. EventId is also the
/// name of the ClassicEvent subclass that runs it.
/// </summary>
[Serializable]
public class ClassicEventContext
{
    public string EventId;
    public int Duration;
    public int DurationInSecs;
    public bool Repetitive;
    public List<string> RewardsToGrant;
    public List<int> RewardToGrantAmount;
    public List<int> daysToGrantRewards;

    /// <summary>
    /// "TypeName:StaticMethod" returning the duration as an int; see ClassicEvent.
    /// </summary>
    public string DurationOverrideRuntime;

    /// <summary>
    /// Each entry is "Class.Method" naming a public static bool method, with a leading '!' to
    /// invert it, as in GameActionSequence.
    /// </summary>
    public List<string> Requirements;

    /// <summary>
    /// True when every requirement is met; no requirements means the event can start. Any failure
    /// counts as not met.
    /// </summary>
    public bool CheckRequirements()
    {
        if (Requirements == null)
            return true;
        foreach (string requirement in Requirements)
        {
            if (string.IsNullOrEmpty(requirement))
                continue;
            try
            {
                string trimmed = requirement.Trim();
                bool shouldInvert = trimmed[0] == '!';
                string[] parts = trimmed.TrimStart('!').Split('.');
                Type type = Type.GetType(parts[0]);
                MethodInfo method = type.GetMethod(parts[1], BindingFlags.Static | BindingFlags.Public);
                bool met = (bool)method.Invoke(null, null);
                if (met == shouldInvert)
                    return false;
            }
            catch (Exception exception)
            {
                PSGameUtil.LogException("ClassicEventContext", "CheckRequirements",
                    "Exception while checking requirement " + requirement + " of " + EventId, exception);
                return false;
            }
        }
        return true;
    }
}
