/*
 * Enumerates the bottom panel's buttons, with None meaning no button.
 */
using Facebook.Unity;
using Newtonsoft.Json;
using WellaLor;
using PSR.Scripts.Util;
using StateMachine;
using UnityEngine;
using UnityEngine.UI;




public enum BottomPanelButtonType
{
	None,
	Store,
	Leaderboard,
	Friends,
	Quests,
	Games
}
