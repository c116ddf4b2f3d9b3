/*
 * Runs the guest login. After an internet check, it gives the player a generated guest name when
 * none is set. It then records the launch time, marks login done, saves user and game data, and
 * raises the login-complete and analytics events. AuthenticateAnonymous builds the name as
 * "Guest_" plus PSUtil.ShuffleString of the UserWrapper SyncId and saves the game record. Login
 * does the rest only when success is true.
 */
using System;
using System.Text;
using UnityEngine;
using Facebook.Unity;

public class GuestLogin
{
	public static void Login(string input = ""){
		// When offline, the flow stops here with a notification, so no name is assigned and
		// nothing is saved.
		if (!UIController.instance.CheckForInternet(false)){
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.");
            return;
        }

		bool success = true;

		//if guest 
		if(string.IsNullOrEmpty(Game.GameInstance.Name)){
			success = AuthenticateAnonymous();
		}

		//To change Guset name
		if(!String.IsNullOrEmpty(input)){
			success = AuthenticateAnonymous(input);
		}
		
		if(success){
			Track.TrackCounter("home", "name_assign", "", Game.GameInstance.Name);

			//Saving Launch Time
			PlayerPrefs.SetString("LAUNCH_TIME",PSUtil.GetCurrentTimestamp().ToString());
            PlayerPrefs.Save();

			UserWrapper.loginDone = true;

			if(UserWrapper.Instance.SyncId != "" && Game.GameInstance != null)
				Game.GameInstance.SyncToServer("none");

			PSGameUtil.RequestSaveContent(UserWrapper.Instance);
			PSGameUtil.RequestSaveContent(Game.GameInstance, true);
			UserWrapper.Instance.RegisterFirstLaunchKey();
			PSEngineEvents.RaiseOnLoginFlowComplete(UserWrapper.EncodeDataForDeepLink(), true);
			AdjustEventManager.FireAdjustEvent("ADJUST_EVENT_TOKEN", "guest_login", null);
		}
	}

	private static bool AuthenticateAnonymous(string input = ""){

		StringBuilder guestName = new StringBuilder();
		guestName.Append("Guest_");
		guestName.Append(PSUtil.ShuffleString(UserWrapper.Instance.SyncId));
        Game.GameInstance.Name = guestName.ToString();
        Game.GameInstance.ProfilePicTypeSet = Game.ProfilePicType.NONE;

		PSGameUtil.RequestSaveContent(Game.GameInstance, true);

		return true;
	}

}
