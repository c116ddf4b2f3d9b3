/*
 * Declares two plain settings structs. One holds lower and upper limits for an instant bot
 * response, plus multipliers for open games and moves and a time in seconds. The other holds one
 * multiplier with lower and upper limits.
 */
using DG.Tweening;
using JuicedPackage.StateMachine;
using Newtonsoft.Json;
using WellaLor;
using StateMachine;
using UI;
using UnityEngine;
using UnityEngine.UI;

public struct BotResponseRate
{
    public int instantBotResponseLowerLimit;
    public int instantBotResponseUpperLimit;
    public float dynamicBotOpenGamesMultiplier;
    public float dynamicBotMovesMultiplier;
    public float dynamicBotTimeInSeconds;
}

public struct BotResponseThreshold
{
    public float multiplier;
    public int lowerLimit;
    public int upperLimit;
}
