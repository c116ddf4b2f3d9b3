/*
 * Carries a single hours count as a plain value struct.
 */
using DG.Tweening;
using JuicedPackage.StateMachine;
using WellaLor;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;
using StateMachine;

public struct MotdAssign
{
    public int hours;
}
