/*
 * Declares enums for daily quest status and quest type.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using ObsaRio;
using UnityEngine;
using UnityEngine.UI;
using Models;
using DG.Tweening;
using Obsario.Analytics;
using Obsario.Platforms.Runtime.MegaCrush.GameEvents;
using UnityEngine.SceneManagement;
using Firebase.Analytics;

/// <summary>
/// Explicit values keep each status's integer fixed if the members are reordered.
/// </summary>
public enum DAILY_QUEST_STATUS {
    NOT_STARTED = 0,
    STARTED = 1,
    COMPLETED = 2,
    CLAIMED = 3,
    QUEST_COMPLETED_BEFORE_START = 4,
    QUEST_FAILED = 5
}

/// <summary>
/// NONE is 0, the default of an unset value.
/// </summary>
public enum DAILY_QUEST_TYPES {
    NONE,
    USE_SWAPS,
    WIN_GAMES,
    PLAY_MOVES
}
