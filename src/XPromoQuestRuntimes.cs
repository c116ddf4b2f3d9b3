/*
 * Holds one lazily created shared instance of XPromoQuestRuntimes, reached through a static
 * property.
 */
using System;
using Com.LuisPedroFonseca.ProCamera2D;
using ObsaRio;
using Random = System.Random;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Models;
using Newtonsoft.Json.Linq;
using Obsario.Analytics;
using Obsario.Platforms.Runtime.MegaCrush.GameEvents;
using UnityEngine.EventSystems;
using Firebase.Analytics;
using Debug = UnityEngine.Debug;
using TMPro;

public class XPromoQuestRuntimes {
    /// <summary>
    /// Stays null until the property is first read.
    /// </summary>
    private static XPromoQuestRuntimes xPromoQuestRuntimesObj;

    public static XPromoQuestRuntimes XPromoQuestRuntimesObj {
        get {
            // Creates the instance only on the first read, and later reads return the stored
            // object.
            if (xPromoQuestRuntimesObj == null) {
                xPromoQuestRuntimesObj = new XPromoQuestRuntimes();
            }

            return xPromoQuestRuntimesObj;
        }
    }

    public void HandleFetchRuntimes(long curTimestamp, JSONObject data) {
    }
}
