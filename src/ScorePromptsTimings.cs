/*
 * Defines a plain struct of four float delays with no behavior.
 */
using BugsnagUnity;
using Com.LuisPedroFonseca.ProCamera2D;
using ObsaRio;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Models;
using Obsario.Analytics;
using Obsario.Platforms.Runtime.MegaCrush.GameEvents;
using Obsario.Scripts;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

/// <summary>
/// As a value type it is copied on assignment, and its default instance holds all zeros.
/// </summary>
public struct ScorePromptsTimings {
    public float buttonDelayTillMove10;
    public float handIconDelayTillMove10;

    public float buttonDelayMove10Above;
    public float handIconDelayMove10Above;
}
