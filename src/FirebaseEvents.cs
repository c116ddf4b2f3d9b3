/*
 * Sends analytics events to Firebase Analytics, queuing them while Firebase is not yet initialized
 * and replaying them when FireEventsPostInitialization runs. An event can be marked single, and a
 * PlayerPrefs key then stops it from being logged more than once. Retention events are chosen by
 * the number of days since install.
 */
using Firebase.Analytics;
using System;
using System.Collections.Generic;
using UnityEngine;
using PlayerPrefs = UnityEngine.PlayerPrefs;

public class FirebaseEvents
{
    public static string TURN_PLAY = "turnPlay";
    public static string GAME_START = "gameStart";

    public const string NAME_FIRST_GAME_COMPLETE = "game_complete_1";
    public const string NAME_SECOND_GAME_COMPLETE = "game_complete_2";
    public const string NAME_THIRD_GAME_COMPLETE = "game_complete_3";
    public const string NAME_FOURTH_GAME_COMPLETE = "game_complete_4";
    public const string NAME_FIFTH_GAME_COMPLETE = "game_complete_5";
    public const string NAME_TENTH_GAME_COMPLETE = "game_complete_10";
    public const string NAME_FIFTEENTH_GAME_COMPLETE = "game_complete_15";
    public const string NAME_TWENTIETH_GAME_COMPLETE = "game_complete_20";
    public const string NAME_THIRTIETH_GAME_COMPLETE = "game_complete_30";

    private const string NAME_D1_RETAINED_USER = "D1_retained_user";
    private const string NAME_D2_RETAINED_USER = "D2_retained_user";
    private const string NAME_D3_RETAINED_USER = "D3_retained_user";
    private const string NAME_D7_RETAINED_USER = "D7_retained_user";

    /// <summary>
    /// Holds only each event's name and single flag, so queued events are replayed without
    /// parameters.
    /// </summary>
    public static List<KeyValuePair<string, bool>> eventsToFire = new List<KeyValuePair<string, bool>>();

    /// <summary>
    /// Returns true only when the event was logged. Queuing, an already-fired single event and
    /// exceptions all return false.
    /// </summary>
    public static bool FireFirebaseEvent(string eventName, bool single_event = false, params object[] parameters)
    {
        if (!FirebaseDynamicLinks.firebaseInitialized)
        {
            eventsToFire.Add(new KeyValuePair<string, bool>(eventName, single_event));
            Debug.LogWarning("Still initializing firebase");
            return false;
        }
        try
        {

            if(PSUtil.IsStagingOrDevEnvironment())
            {
                // The suffix is added before the single-event check, so staging and production
                // record their fired flags under different keys.
                eventName += "_st";
            }

            if (single_event)
            {
                if (PlayerPrefs.HasKey(eventName))
                {
                    Debug.LogWarning("single event" + eventName + " already fired");
                    return false;
                }
            }

            // Only exactly two parameters, cast to string name and value, are sent. Any other
            // count logs the bare event name.
            if (parameters.Length > 0 && parameters.Length == 2)
            {
                string key = (string)parameters[0];
                string value = (string)parameters[1];
                FirebaseAnalytics.LogEvent(eventName, key, value);
            }
            else
            {
                FirebaseAnalytics.LogEvent(eventName);
            }

            // The fired flag is written after logging, so a throwing LogEvent leaves the event
            // free to fire again.
            if (single_event)
            {
                PlayerPrefs.SetInt(eventName, 1);
                PlayerPrefs.Save();
            }
        }
        catch (Exception e)
        {
            PSGameUtil.LogException("FirebaseEvents", "FireFirebaseEvent", "Exception in FireFirebaseEvent() : ", e);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Runs only after the initialized flag is set, so each replayed event is logged instead of
    /// queued again.
    /// </summary>
    public static void FireEventsPostInitialization()
    {
        foreach(KeyValuePair<string,bool> entry in eventsToFire)
        {
            FireFirebaseEvent(entry.Key, entry.Value);
        }

        eventsToFire.Clear();
    }

    /// <summary>
    /// Does nothing without a sync id. Only days 1, 2, 3 and 7 since install fire an event, and
    /// these are not single events, so every call on a matching day logs again.
    /// </summary>
    public static void FireFirebaseRetentionEvents(int dayChangeCount)
    {
        if (string.IsNullOrEmpty(UserWrapper.Instance.SyncId))
        {
            return;
        }

        int days = Game.GameInstance.CalculateDaysSinceInstall();

        switch (days)
        {
            case 1:
                FireFirebaseEvent(NAME_D1_RETAINED_USER);
                break;
            case 2:
                FireFirebaseEvent(NAME_D2_RETAINED_USER);
                break;
            case 3:
                FireFirebaseEvent(NAME_D3_RETAINED_USER);
                break;
            case 7:
                FireFirebaseEvent(NAME_D7_RETAINED_USER);
                break;
        }
    }
}
