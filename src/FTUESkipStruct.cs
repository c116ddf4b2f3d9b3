/*
 * Holds a single screen number as a plain value struct.
 */
using Facebook.Unity;
using WellaLor;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public struct FTUESkipStruct
{
    public int screenNo;
}
