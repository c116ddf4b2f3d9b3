/*
 * Turns one row of string columns into popup configuration and screen data, then resolves that
 * configuration's callbacks at run time by reflection. ParsePopupData fills a PopupConfigData and
 * a TweenedScreenData from fixed column positions. The Evaluate and Trigger methods each read a
 * method name from a config field. They invoke it as a public static, parameterless method on the
 * type named by PopupScreen, choosing the lookup route by Experiments.ReflectionOpts. Failures
 * there are logged and replaced by a default result rather than thrown to the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using PS;
using PS.Attributions;
using UnityEngine;

[Serializable]
public class PopupListData
{
    public TweenedScreenData ScreenData;
    public PopupConfigData popupConfigData;

    /// <summary>
    /// Expects at least 11 columns in fixed order, and fewer throws IndexOutOfRangeException.
    /// Int32.Parse throws on a non-numeric priority, while the bool and enum TryParse calls leave
    /// false or the enum's default value on text they cannot parse.
    /// </summary>
    public static PopupListData ParsePopupData(string[] values)
    {
        PopupListData popupData = new PopupListData();
        PopupConfigData popupConfigData = new PopupConfigData();
        TweenedScreenData screenData = new TweenedScreenData();

        screenData.TweenedScreen = values[0];
        popupConfigData.PopupScreen = values[1];
        popupConfigData.requirements = values[2];
        popupConfigData.priority = Int32.Parse(values[3]);
        popupConfigData.priorityOverride = values[4];
        popupConfigData.initParameters = values[5];
        popupConfigData.alternateCallback = values[6];
        bool.TryParse(values[7], out popupConfigData.globalCooldownApplicable);
        popupData.popupConfigData = popupConfigData;
        Enum.TryParse(values[8], out screenData.TweenedScreenState);
        popupData.ScreenData = screenData;
        // An empty platform column means both Android and iPhone. Otherwise the single parsed
        // platform is the only entry in the list.
        if (!string.IsNullOrEmpty(values[9]))
        {
            RuntimePlatform value;
            Enum.TryParse(values[9], out value);
            popupConfigData.clientsApplicable = new List<RuntimePlatform>() { value };
        }
        else
        {
            popupConfigData.clientsApplicable = new List<RuntimePlatform>() { 
            RuntimePlatform.Android    ,
            RuntimePlatform.IPhonePlayer
             };
        }
        bool.TryParse(values[10], out popupConfigData.globalMoveCoolDownApplicable);
        return popupData;
    }
}

/// <summary>
/// Treats two entries as equal when both the screen name and the state match, so these can key sets
/// or dictionaries by value; the hash is the sum of the two parts' hashes.
/// </summary>
public class TweenedScreenComparer : IEqualityComparer<TweenedScreenData>
{
    public bool Equals(TweenedScreenData x, TweenedScreenData y)
    {
        return x.TweenedScreen == y.TweenedScreen && x.TweenedScreenState == y.TweenedScreenState;
    }

    public int GetHashCode(TweenedScreenData obj)
    {
        return obj.TweenedScreen.GetHashCode() + obj.TweenedScreenState.GetHashCode();
    }
}

[Serializable]
public class TweenedScreenData
{
    public string TweenedScreen;
    public TweenedScreenState TweenedScreenState;

    public TweenedScreenData()
    {

    }

    public TweenedScreenData(string tweenedScreen, TweenedScreenState state)
    {
        TweenedScreen = tweenedScreen;
        TweenedScreenState = state;
    }
}

[Serializable]
public class PopupConfigData
{
    public string PopupScreen;
    public string requirements;
    public int priority;
    public string priorityOverride;
    public string initParameters;
    public string alternateCallback;
    public bool globalCooldownApplicable;
    public List<RuntimePlatform> clientsApplicable;
    public bool globalMoveCoolDownApplicable;

    public PopupConfigData()
    {

    }

    public PopupConfigData(string popupScreen, bool requirements, int priority, object[] parameters, string alternateCallback)
    {

    }

    public bool IsGlobalCooldownApplicableForPopup()
    {
        return globalCooldownApplicable;
    }

    public bool IsGlobalMoveCooldownApplicableForPopup()
    {
        return globalMoveCoolDownApplicable;
    }

    public void TriggerAlternateCallback()
    {
        if (string.IsNullOrEmpty(alternateCallback))
            return;
        try
        {
            // Trim writes back into the field, so later calls reuse the trimmed name.
            alternateCallback = alternateCallback.Trim();
            MethodInfo method = null;
            // With ReflectionOpts at 0 the type is resolved directly from the PopupScreen string
            // by Type.GetType; any other value hands the lookup to ReflectionHandler.
            if (Experiments.ReflectionOpts == 0)
            {

                Type t = Type.GetType(PopupScreen);
                method = t.GetMethod(alternateCallback, BindingFlags.Static | BindingFlags.Public);
            }
            else
            {
                method = ReflectionHandler.GetPublicMethodInfo(PopupScreen, alternateCallback, true, true);
            }

            // Invoke with a null target and no arguments fits only a static method taking no
            // parameters; a type or method that cannot be found ends in an exception that the
            // catch below logs.
            method.Invoke(null, null);
        }
        catch (Exception e)
        {
            PSGameUtil.LogException(nameof(PopupManager), nameof(TriggerAlternateCallback), "Exception in TriggerAlternateCallback: ", e);
        }
    }

    /// <summary>
    /// Returns -1 when no override is set, and also when lookup, invocation or the int cast fails,
    /// so -1 covers both an empty field and any failure.
    /// </summary>
    public int EvalulatePriorityOverride()
    {
        if (string.IsNullOrEmpty(priorityOverride))
            return -1;

        int outInt = -1;
        try
        {
            priorityOverride = priorityOverride.Trim();
            MethodInfo method = null;
            if (Experiments.ReflectionOpts == 0)
            {

                Type t = Type.GetType(PopupScreen);
                method = t.GetMethod(priorityOverride, BindingFlags.Static | BindingFlags.Public);
            }
            else
            {
                method = ReflectionHandler.GetPublicMethodInfo(PopupScreen, priorityOverride, true, true);
            }

            outInt = (int)method.Invoke(null, null);
        }
        catch (Exception e)
        {
            PSGameUtil.LogException(nameof(PopupManager), nameof(EvalulatePriorityOverride), "Exception in priority override: ", e);
        }
        return outInt;
    }

    /// <summary>
    /// Returns null for an empty field, for a method that returns null or an empty array, and after
    /// any failure, because parameters then stays the empty array; only a non-empty array is passed
    /// back.
    /// </summary>
    public object[] EvaluateInitParameters()
    {
        object[] parameters = new object[] { };

        if (string.IsNullOrEmpty(initParameters))
            return null;

        try
        {
            initParameters = initParameters.Trim();
            MethodInfo method = null;
            if (Experiments.ReflectionOpts == 0)
            {
                Type t = Type.GetType(PopupScreen);
                method = t.GetMethod(initParameters, BindingFlags.Static | BindingFlags.Public);
            }
            else
            {
                method = ReflectionHandler.GetPublicMethodInfo(PopupScreen, initParameters, true, true);
            }

            parameters = (object[])method.Invoke(null, null);
        }
        catch (Exception e)
        {

            PSGameUtil.LogException(nameof(PopupManager), nameof(EvaluateInitParameters), "Exception in EvaluateInitParameters: ", e);
        }

        return parameters != null && parameters.Length > 0 ? parameters : null;
    }

    /// <summary>
    /// Empty text means false. Text containing true in any letter case yields true before any
    /// lookup, and true is checked first, so text holding both words counts as true. Text
    /// containing false yields false. Anything else is treated as a method name whose bool result
    /// is returned, with false on failure.
    /// </summary>
    public bool EvaluateRequirements()
    {
        if (String.IsNullOrEmpty(requirements))
            return false;

        if (requirements.ToLower().Contains("true"))
            return true;

        if (requirements.ToLower().Contains("false"))
            return false;

        bool outBool = false;
        try
        {
            requirements = requirements.Trim();
            MethodInfo method = null;
            if (Experiments.ReflectionOpts == 0)
            {
                Type t = Type.GetType(PopupScreen);
                method = t.GetMethod(requirements, BindingFlags.Static | BindingFlags.Public);
            }
            else
            {
                method = ReflectionHandler.GetPublicMethodInfo(PopupScreen, requirements, true, true);
            }


            outBool = (bool)method.Invoke(null, null);
        }
        catch (Exception e)
        {
            PSGameUtil.LogException(nameof(PopupManager), "CheckRequirements", "Exception in Requirements check in EvaluateRequirements: ", e);
        }

        return outBool;
    }
}
