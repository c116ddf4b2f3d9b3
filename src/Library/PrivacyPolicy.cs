/*
 * Decides whether the player must accept the privacy policy, shows the policy popup when needed,
 * and records acceptance. State lives in static fields: the accepted version, compared against
 * PRIVACY_VERSION, and the applicable law. RecheckAndTriggerPrivacyPolicy is the main check, using
 * GetCountry, IsPrivacyAcceptanceRequired and the popup state. Acceptance arrives through
 * AcceptPrivacyPolicy or an age answer of 16 via UpdateAgeRange. Both paths end in
 * PrivacyPolicyAccepted, which saves and raises the consent event.
 */
using System;
using System.Collections.Generic;
using WellaLor;
using UnityEngine;

namespace Library
{
	public class PrivacyPolicy
	{
		private const string PLAYERPREF_SCREEN_TRIGGERED = "privacy_policy_trigger";
		private const string PRIVACY_POLICY_ANDROID_CLASS = "com.eldavex.wordpal.PrivacyPolicy";

		public const string COUNTRY_US     = "us";
		public const string COUNTRY_OTHERS = "others";
		private static string privacyVersionChecked = "0";
		/// <summary>
		/// Starts as LAW_UNKNOWN; CheckAndRequestForPrivacyStatus sends its request only while it
		/// is still unknown, and LAW_NONE makes acceptance not required.
		/// </summary>
		private static string applicablePrivacyLaw = LAW_UNKNOWN;

		/// <summary>
		/// Acceptance counts only when this equals PRIVACY_VERSION, so a stored 1 stops counting if
		/// PRIVACY_VERSION becomes 2.
		/// </summary>
		private static       int               privacyPolicyAcceptedVersion = 0;
		public const         int               PRIVACY_VERSION = 1;
		private const        string            LAW_NONE        = "";
		private const        string            LAW_UNKNOWN     = "unknown";
		/// <summary>
		/// Countries that never need acceptance; List.Contains is case-sensitive, so only these
		/// exact lowercase codes from GetCountry match.
		/// </summary>
		private static readonly List<string> ExcludedCountryList = new List<string>()
		                                                              {
			                                                              "ng",
			                                                              "au",
			                                                              "in",
			                                                              "ca",
			                                                              "nz"
		                                                              };

		public static string PrivacyVersionChecked
		{
			get => privacyVersionChecked;
			set => privacyVersionChecked = value;
		}

		public static string ApplicablePrivacyLaw
		{
			get => applicablePrivacyLaw;
			set => applicablePrivacyLaw = value;
		}

		public static int PrivacyPolicyAcceptedVersion
		{
			get => privacyPolicyAcceptedVersion;
			set => privacyPolicyAcceptedVersion = value;
		}

		private static bool IsPrivacyPolicyPopupOpen
		{
			get
			{
				// Counts as open only when the topmost screen is exactly PrivacyPolicyPopup; a
				// popup hidden under another screen counts as closed.
				WellaLor.BaseScreen topMostScreen = PSScreenManager.GetTopMostBaseScreen();
				if (topMostScreen != null)
				{
					var isGDPRPopupOpen =
						topMostScreen.GetType() == typeof(PrivacyPolicyPopup);

					return isGDPRPopupOpen;
				}
				return false;
			}
		}

		public static bool RecheckAndTriggerPrivacyPolicy()
		{
			// A user state of "accepted" is promoted to the current version and saved before the
			// checks below, so such users return early.
			if (User.UserInstance.PrivacyPolicyState == "accepted")
			{
				SetPrivacyPolicyAcceptedVersion();
				PSGameUtil.RequestSaveContent(User.UserInstance, false);
			}

			if (IsCurrentPrivacyAccepted() || IsPrivacyAcceptanceRequired() == false)
			{
				// With no popup needed, an empty consent status still gets a consent-true event so
				// listeners are not left waiting.
				if(string.IsNullOrEmpty(User.UserInstance.ConsentStatus))
				{
					common_infra.Unity.PSPrivacyHelper.RaiseOnUserConsentUpdated(true, "");
				}
				
				return false;
			}

			if (IsPrivacyPolicyPopupOpen == false)
			{
				// With the experiment off, nothing is shown and false is returned even though
				// acceptance is required.
				if (Experiments.CCPA != 0)
				{
					var country = GetCountry();

					// Any non-empty code other than "us" becomes "others", e.g. "de" shows the
					// gdpr variant.
					if (string.IsNullOrEmpty(country) == false && country.Equals(COUNTRY_US) == false)
					{
						country = COUNTRY_OTHERS;
					}

					TriggerPrivacyPolicyScreen(country);

					return true;
				}
			}

			return false;
		}

		private static void TriggerPrivacyPolicyScreen(string country)
		{
			if (country.Equals(COUNTRY_US))
			{
				Track.TrackCounter("dialog", "", "", "ccpa", "view", "", "", "", "");
			}
			else
			{
				Track.TrackCounter("dialog", "", "", "gdpr", "view", "", "", "", "");
			}

			PSScreenManager.ShowPopup<PrivacyPolicyPopup>().Init();
		}

		public static void UpdateCountry(JSONObject j)
		{
			// The reported country is stored on the user; "us" moves on to the age question, all
			// others to gdpr.
			string cc = j.GetField("cc").str;
			Track.TrackCounter("dialog", "", "", "ask_country", cc, "", "", "", "");
			User.UserInstance.UpdateCountry(cc);

			if (cc.Equals(COUNTRY_US))
			{
				Track.TrackCounter("dialog", "", "", "ask_age", "view", "", "", "", "");
			}
			else
			{
				Track.TrackCounter("dialog", "", "", "gdpr", "view", "", "", "", "");
			}
		}

		/// <summary>
		/// Holds the last age bucket between calls.
		/// </summary>
		private static string trackAge = "";
		
		public static void UpdateAgeRange(JSONObject j)
		{
			string cmin = j.GetField("cmin").str;
			string cmax = j.GetField("cmax").str;
			// Buckets by cmin: "0" gives "12", "13" gives "13", anything else gives "16"; only
			// "16" accepts the policy directly.
			if (cmin == "0")
			{
				trackAge = "12";
			}
			else if (cmin == "13")
			{
				trackAge = "13";
			}
			else
			{
				trackAge = "16";
			}
			Track.TrackCounter("dialog", "", "", "ask_age", trackAge, "", "", "", "");

			User.UserInstance.UpdateAgeRange(cmin, cmax);

			Track.TrackCounter("dialog", "", "", "ccpa" + "_" + trackAge, "view", "", "", "", "");

			if (trackAge == "16")
			{
				PrivacyPolicyAccepted();
			}
		}

		public static void AcceptPrivacyPolicy()
		{
			string country = Util.getCountry();
			// Unlike GetCountry, this ignores the demo country and falls back to the user's chosen
			// country.
			if (string.IsNullOrEmpty(country))
			{
				country = User.UserInstance.ChosenCountry;
			}
			if (country.Equals(COUNTRY_US))
			{
				Track.TrackCounter("dialog", "", "", "ccpa", "accept", "", "", "", "");
			}
			else
			{
				Track.TrackCounter("dialog", "", "", "gdpr", "accept", "", "", "", "");
			}

			PrivacyPolicyAccepted();
		}

		private static void PrivacyPolicyAccepted()
		{
			// The version is set before the event is raised, so listeners see
			// IsCurrentPrivacyAccepted as true.
			SetPrivacyPolicyAcceptedVersion();

			PSGameUtil.RequestSaveContent(User.UserInstance, false);

			common_infra.Unity.PSPrivacyHelper.RaiseOnUserConsentUpdated(true, "");
		}

		public static bool IsCurrentPrivacyAccepted()
		{
			return privacyPolicyAcceptedVersion == PRIVACY_VERSION;
		}

		private static void SetPrivacyPolicyAcceptedVersion()
		{
			privacyPolicyAcceptedVersion = PRIVACY_VERSION;
		}
		
		private static string GetCountry()
		{
			var country = Util.getCountry();

			if (PSUtil.IsStagingOrDevEnvironment())
			{
				var tempCountry = Util.GetDemoCountry();
				Debug.Log("Country passed ahead: " + tempCountry);
				// In staging or dev, a non-empty demo country overrides the real one unless it is
				// a lone null character.
				if (string.IsNullOrEmpty(tempCountry) == false && tempCountry != "\0") country = tempCountry;
			}

			return country;
		}

		public static bool IsPrivacyAcceptanceRequired()
		{
			string country = GetCountry();

			if (ExcludedCountryList.Contains(country)) return false;

			if (applicablePrivacyLaw == LAW_NONE)
			{
				return false;
			}

			return true;
		}

		public static void CheckAndRequestForPrivacyStatus()
		{
			// Once accepted or once the law is known, no further status request is sent.
			if (IsCurrentPrivacyAccepted() || applicablePrivacyLaw != LAW_UNKNOWN)
			{
				return;
			}

			if (IsPrivacyAcceptanceRequired() == false)
			{
				return;
			}

			// The request carries an empty "d" object and is sent to the login server.
			var j = new JSONObject();

			var keyValues = new JSONObject();
			keyValues.AddField("d", j);
			keyValues.AddField("c", "ip");
			keyValues.AddField("a", "privacy");

			ConnectionWrapper conn = ConnectionWrapper.Conn;
			conn.SendRequest(PSConstants.LOGIN_SERVER_REST, keyValues);
		}
	}
}
