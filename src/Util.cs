/*
 * Static helpers for the game, built on PSUtil, covering file storage, native Android calls, text
 * checks, random picks, time spans, share and support flows, and HMAC signing. File reads and
 * writes share one cached persistent-data path, filled lazily on first use. Writes and storage
 * paths favour a saved internal directory when the "INTERNAL_PATH" preference exists and fall back
 * to the persistent path. Native work goes through AndroidJavaClass calls, and most of it runs
 * only on Android. iOS branches are empty or read Application.version. Version code and tablet
 * status are fetched once and then cached in static fields.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text;
using UnityEngine;
using System.Security.Cryptography;
using Facebook.Unity;
using Newtonsoft.Json;
using TMPro;
using common_infra.Unity;

public class Util :PSUtil {

	/// <summary>
	/// Cache for GetVersionCode; 0 means not fetched yet, so a platform that really reports 0 is
	/// queried again on every call.
	/// </summary>
	static int versionCode = 0;
	/// <summary>
	/// Filled from Application.persistentDataPath the first time a file helper needs it, and never
	/// changed after that.
	/// </summary>
	private static string persistentDataPath = "";
	/// <summary>
	/// Used both ways: SanitizeStringData swaps ":" for "{1}" and "," for "{2}", and
	/// UnsanitizeStringData turns them back.
	/// </summary>
	public static Dictionary<string, string> sanitizerMap = new Dictionary<string, string>() {
        {":","{1}"},
        {",","{2}"}
    };
	/// <summary>
	/// Tri-state cache for IsTablet, so the native query runs at most once per session.
	/// </summary>
	private static int isTablet = -1; // -1 for undecided, 0 for no, 1 for true
	private static String[] hashKeys = { "HASH_KEY_PLACEHOLDER_1", "HASH_KEY_PLACEHOLDER_2", "HASH_KEY_PLACEHOLDER_3" };

	/// <summary>
	/// Returns the file's text, or an empty string if no file exists at the resolved path. With
	/// appendPath false, filename is used as a full path.
	/// </summary>
	public static string LoadTextFromFile(string filename, bool appendPath = true)
	{
		Debug.LogWarning("Reading from file = " + filename);
		string retStr = string.Empty;
		string filePath = string.Empty;
		if (string.IsNullOrEmpty(persistentDataPath))
		{
			SetPersistentDataPath();
		}
		if (appendPath)
		{
			// With appendPath, the path comes from the live internal path first, then from the
			// saved "INTERNAL_PATH" preference, and otherwise from the persistent path.
			if (!string.IsNullOrEmpty(IntentReceiver.internalPath) || PlayerPrefs.HasKey("INTERNAL_PATH"))
			{
				if (!string.IsNullOrEmpty(IntentReceiver.internalPath))
				{
					filePath = IntentReceiver.internalPath + "/" + filename;
				}
				else
				{
					filePath = PlayerPrefs.GetString("INTERNAL_PATH") + "/" + filename;
				}

				// A file missing from the internal directory is then looked for under the
				// persistent path, so reads still work once data has moved there.
				if (!File.Exists(filePath))	// A failsafe for devices where the file is not present in internal directory
				{
					filePath = persistentDataPath + "/" + filename;
				}
			}
			else 
			{
				filePath = persistentDataPath + "/" + filename;
			}	
		}
		else
		{
			filePath = filename;
		}

		if (File.Exists(filePath))
		{
			retStr = File.ReadAllText(filePath);
		}

		return retStr;
	}

	private static void SetPersistentDataPath()
	{
		persistentDataPath = Application.persistentDataPath;
	}

	/// <summary>
	/// Writes into the same directory that GetInternalFilePathForStorage reports. Unlike
	/// LoadTextFromFile, it does not check IntentReceiver.internalPath.
	/// </summary>
	public static void WriteTextToFile(string filename, string dataString)
	{
		Debug.LogWarning("Writing to file = " + filename);
		if (string.IsNullOrEmpty(persistentDataPath))
		{
			SetPersistentDataPath();
		}

		bool isInternalFile = false;
		string filePath = persistentDataPath;
		if (PlayerPrefs.HasKey("INTERNAL_PATH")) 
		{
			// Game not migrated completely. Write to internal directory
			filePath = PlayerPrefs.GetString("INTERNAL_PATH");
			isInternalFile = true;
		}
			
		try 
		{
			File.WriteAllText(filePath + "/" + filename, dataString);
		} 
		catch (Exception) 
		{
			if (isInternalFile) 
			{
				PSGameUtil.LoggerError("Util", "WriteTextToFile", "Cannot write to internal storage: " + filename + "at path " + filePath);
				filePath = persistentDataPath;
				File.WriteAllText(filePath + "/" + filename, dataString);
			}
		}
	}

	/// <summary>
	/// Builds the path with the same directory choice as WriteTextToFile, so callers get the
	/// location a write would use, e.g. "&lt;INTERNAL_PATH&gt;/save.txt".
	/// </summary>
	public static string GetInternalFilePathForStorage(string fileName)
	{
		StringBuilder sb = new StringBuilder();
		if (string.IsNullOrEmpty(persistentDataPath)) 
		{
			SetPersistentDataPath();
		}
		string filePath = persistentDataPath;
		if (PlayerPrefs.HasKey("INTERNAL_PATH")) 
		{
			// Game not migrated completely. Use internal directory
			filePath = PlayerPrefs.GetString("INTERNAL_PATH");
		}
		sb.Append(filePath);
		sb.Append("/");
		sb.Append(fileName);
		return sb.ToString();
	}

	public static bool IsFbLoggedIn()
	{
		// Counts as logged in when the SDK says so, or when a cached access token with a non-empty
		// token string is present.
		return (FB.IsLoggedIn || (AccessToken.CurrentAccessToken != null && !string.IsNullOrEmpty(AccessToken.CurrentAccessToken.TokenString)));
	}

	public static void FireLaunchInstallTracking()
	{
		using (AndroidJavaClass unityUtilClass = new AndroidJavaClass("library.InstallReferrer"))
		{
		    unityUtilClass.CallStatic("sendInstallTimeStampTracking");
		}
	}

	/// <summary>
	/// On iOS the code is the second dot-separated part of the app version: "2.57.1" gives 57.
	/// Android asks the native helper. Any other platform leaves 0.
	/// </summary>
	public static int GetVersionCode()
	{
		if (versionCode != 0)
		{
			return versionCode;
		}

		if (Platform == (int)PSGlobalConstants.Platform.ANDROID)
		{
			// Android platform
			using (AndroidJavaClass unityUtilClass = new AndroidJavaClass("unityutilities.Util"))
			{
				versionCode = unityUtilClass.CallStatic<int>("GetVersionCode");
			}
		}
		else if (Platform == (int)PSGlobalConstants.Platform.IOS)
		{
			// iOS
			string bundleVersion = Application.version;
			string[] versionParts = bundleVersion.Split('.');
			versionCode = (Int32)Convert.ToDouble(versionParts[1]);
		}

		return versionCode;
	}

	/// <summary>
	/// On Android this reads Settings.Secure "android_id" through the current activity's content
	/// resolver. Other platforms get an empty string.
	/// </summary>
	public static string GetDeviceId()
	{
		string deviceId = "";

		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");

			AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");

			AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");

			AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure");
			deviceId = secure.CallStatic<string>("getString", contentResolver, "android_id");
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
		}

		return deviceId;
	}
	/// <summary>
	/// Each character is 'a' shifted by a value from GetRandomIntInRange(0, 26), giving a lowercase
	/// string of len characters.
	/// </summary>
	public static string GenerateRandomString(int len = 5)
	{
		string ret = "";
		for (int i = 0; i < len; i++)
		{
			char c = 'a';
			c += (Char)(GetRandomIntInRange(0, 26));
			ret += c;
		}
		return ret;
	}

	/// <summary>
	/// Reads and trims countryConfig.txt from the persistent path. A missing file or any read error
	/// gives an empty string.
	/// </summary>
	public static string GetDemoCountry(){
		string country = "";
		try
		{
			string countryTextPath = Application.persistentDataPath + "/" + "countryConfig.txt";
			if (File.Exists(countryTextPath))
			{
				country = File.ReadAllText(countryTextPath);
				country = country.Trim();
			}
		}
		catch(Exception)
		{
			// pass
		}
		return country;
	}

	/// <summary>
	/// Rejects null or empty names and any character besides letters, digits, whitespace, "_" and
	/// "-". It also rejects names where any space-separated word, lowercased, is in
	/// Constants.SWEAR_WORDS.
	/// </summary>
	public static bool isNameValid(string name){
		if (string.IsNullOrEmpty(name) || hasSpecialCharacters(name))
			return false;

		// Splitting on single spaces means "a  b" also yields an empty token, which is checked
		// like any other.
		string[] splitNameString = Regex.Split(name, " ");
		if (splitNameString.Length > 0)
		{
			for (int i = 0; i < splitNameString.Length; i++)
			{
				if (Constants.SWEAR_WORDS.Contains(splitNameString[i].ToLower()))
				{
					return false;
				}
			}
		}

		return true;
	}

	public static bool hasSpecialCharacters(string name)
	{
		return Regex.IsMatch(name, @"[^A-Za-z0-9\s_-]");
	}

	public static bool HasGivenSetOfCharacters(string name, string regex)
	{
		return Regex.IsMatch(name, regex);
	}
	

	public static bool HasVowels(string stringToCheck)
	{
		return Regex.IsMatch(stringToCheck, @"[AEIOUaeiou]");
	}

	/// <summary>
	/// Replacements run in dictionary order, and Unsanitize applies the reverse mapping, e.g.
	/// "a:b,c" becomes "a{1}b{2}c" and then "a:b,c" again.
	/// </summary>
	public static string SanitizeStringData(string data)
	{
		string sanitizedData = data;
		foreach (KeyValuePair<string, string> sanitizerTuple in Util.sanitizerMap)
		{
			sanitizedData = sanitizedData.Replace(sanitizerTuple.Key, sanitizerTuple.Value);
		}

		return sanitizedData;
	}

	public static string UnsanitizeStringData(string data)
	{
		string sanitizedData = data;
		foreach (KeyValuePair<string, string> sanitizerTuple in Util.sanitizerMap)
		{
			sanitizedData = sanitizedData.Replace(sanitizerTuple.Value, sanitizerTuple.Key);
		}

		return sanitizedData;
	}

	public static string GetIpAddress()
	{
		return "";
	}

	/// <summary>
	/// Trims, then takes the text before the first space: "  Ann Lee " gives "Ann". Null throws.
	/// </summary>
	public static string GetFirstName(string name)
	{
		return Regex.Split(name.Trim(), " ")[0].Trim();
	}

	public static bool IsStringEmptyOrPresentInHashSet(string str, HashSet<string> hashSet)
	{
		if (string.IsNullOrEmpty(str) || hashSet.Contains(str))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Bot ids are marked by the "%BOT%" token. SanitizeBotRefIdForTracking also knows "%SOLOBOT%",
	/// which this check does not match.
	/// </summary>
	public static bool IsBotRefid(string refid)
	{
		if (refid.Contains("%BOT%"))
		{
			return true;
		}
			return false;
	}

	/// <summary>
	/// Fills the fbId and the current user's SDK access token into a profile-picture URL template.
	/// </summary>
	public static string GetFbImageURL(string fbId)
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append("https://graph.facebook.com/%FB_ID%/picture?type=large&height=200&width=200&access_token=%ACCESS_TOKEN%");
		stringBuilder.Replace("%FB_ID%", fbId);
		stringBuilder.Replace("%ACCESS_TOKEN%", UserWrapper.Instance.FbAccessToken);

		return stringBuilder.ToString();
	}

	/// <summary>
	/// Builds the profile image URL from the configured folder and the player's RefId, with a
	/// ".jpg" suffix.
	/// </summary>
	public static string GetS3ProfileImageURL(ProfileData pd)
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append("https://resources.game-assets.example/");
		stringBuilder.Append(Constants.S3_PROFILE_PIC_FOLDER);
		stringBuilder.Append("/");
		stringBuilder.Append(pd.RefId);
		stringBuilder.Append(".jpg");

		return stringBuilder.ToString();
	}


	public static string GetS3DBhImageURL(ProfileData pd)
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append("https://resources.game-assets.example/");
		stringBuilder.Append(Constants.S3_DBH_SCREENSHOT_FOLDER);
		stringBuilder.Append("/");
		stringBuilder.Append(pd.RefId);
		stringBuilder.Append(".jpg");

		return stringBuilder.ToString();
	}
	/// <summary>
	/// Uses the shared randomObj from PSUtil. An empty list throws, because index 0 is out of
	/// range.
	/// </summary>
	public static T RandomFromList<T>(List<T> listOfItems)
	{
		int randomIndex = randomObj.Next(listOfItems.Count);
		return listOfItems[randomIndex];
	}


	/// <summary>
	/// Returns a uniform value in [0, maxRange) that is not excluded, or -1 when nothing is left.
	/// The exclusions must be sorted ascending, distinct and inside the range for the shifting to
	/// be right.
	/// </summary>
	public static int RandomIntExcept(int maxRange, List<int> excludedNumbersList)
	{
		System.Random RandomNoGen1 = randomObj;
		int randomNumber;
		if (maxRange - excludedNumbersList.Count <= 0)
		{
			randomNumber = -1;
		}
		else
		{
			// Draw among the allowed count, then step past each exclusion at or below it. For
			// maxRange 5 and [1,3]: a draw of 0 stays 0, 1 becomes 2, and 2 becomes 4.
			randomNumber = RandomNoGen1.Next(maxRange - excludedNumbersList.Count);
			for (int i = 0; i < excludedNumbersList.Count; i++)
			{
				if (randomNumber < excludedNumbersList[i])
				{
					return randomNumber;
				}
				else
				{
					randomNumber++;
				}
			}
		}
		return randomNumber;
	}


	/// <summary>
	/// Elapsed time since the given timestamp, treated as seconds. A future timestamp gives a
	/// negative span.
	/// </summary>
	public static TimeSpan GetTimeSpan(long time)
	{
		int deltaTime = (int)(PSUtil.GetCurrentTimestamp() - time);
		return TimeSpan.FromSeconds(deltaTime);
	}

	/// <summary>
	/// Time left until the given timestamp, in seconds. A past timestamp gives a negative span.
	/// </summary>
	public static TimeSpan GetExpiringTimeSpan(long time)
	{
		int deltaTime = (int)(time - PSUtil.GetCurrentTimestamp());
		return TimeSpan.FromSeconds(deltaTime);
	}



	/// <summary>
	/// Counts each letter a to z after lowercasing, ignoring any other character, e.g. "Tree" gives
	/// t=1, r=1, e=2.
	/// </summary>
	public static int[] FindFrequency (string _wordUnderConsideration) 
	{
		_wordUnderConsideration = _wordUnderConsideration.ToLower();
		int[] frequency = new int[26];
		for(int i = 0; i<_wordUnderConsideration.Length; i++ )
		{
			char ch = _wordUnderConsideration[i];
			if((ch-'a'>=0 && ch-'a'<26))
			{
				frequency[(ch-'a')]++;
			}
		}
		return frequency;
	}

	/// <summary>
	/// True when frequency1 has at least as many of every letter as frequency2, i.e. the second
	/// word can be spelled from the first word's letters. Both arrays need 26 entries.
	/// </summary>
	public static bool MatchFrequency (int[] frequency1, int[] frequency2) 
	{
		for(int i = 0; i < 26; i++) 
		{

			if(frequency1[i]==0 && frequency2[i]>0)
				return false;
			
			if(frequency1[i]<frequency2[i])
				return false;

		}

		return true;
	}

	// Share to channels
	public static void ShareTo(string link, string extraText, string application = "", string file = "", string track_g = "")
	{
		// Offline users get an in-game notice and nothing is shared.
		if (!UIController.instance.CheckForInternet(false))
		{
			GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.");
			PSGameUtil.LoggerError(nameof(Util), nameof(ShareTo), "Internet is not available");
			return;
		}

		// Builds a plain-text ACTION_SEND intent with the text and the link on separate lines,
		// then opens a system chooser from the current activity.
		AndroidJavaClass intentClass = new AndroidJavaClass ("android.content.Intent");
		AndroidJavaObject intentObject = new AndroidJavaObject ("android.content.Intent");
		intentObject.Call<AndroidJavaObject> ("setAction", intentClass.GetStatic<string> ("ACTION_SEND"));
		intentObject.Call<AndroidJavaObject> ("setType", "text/plain");
		intentObject.Call<AndroidJavaObject> ("putExtra", intentClass.GetStatic<string> ("EXTRA_SUBJECT"), "Play Word Bingo");
		intentObject.Call<AndroidJavaObject> ("putExtra", intentClass.GetStatic<string> ("EXTRA_TEXT"), extraText + "\n" + link);

		AndroidJavaClass unity = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject> ("currentActivity");

		AndroidJavaObject jChooser = intentClass.CallStatic<AndroidJavaObject> ("createChooser", intentObject, "Share Via");
		currentActivity.Call ("startActivity", jChooser);

		// Logs the share-dialog view with track_g after the chooser is started.
		Track.TrackCounter("dialog", "", "", "invite_channels", "view", track_g, "", "", "");
	}
	public static void FireFirstLaunchTracking(string p)
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			using (AndroidJavaClass unityUtilClass = new AndroidJavaClass("unityutilities.Util"))
			{
			    unityUtilClass.CallStatic("FireFirstLaunchTracking", p);
			}
		}
	}

	/// <summary>
	/// Puts the delimiter between every character: "abc" gives "a,b,c", and an empty string gives
	/// "".
	/// </summary>
	public static string SegregateStringBasedOnDelimiter(string value, string delimiter = ",")
	{
		StringBuilder stringBuilder = new StringBuilder();
		for(int i=0; i<value.Length; i++)
		{
			stringBuilder.Append(value[i].ToString());
			if(i < value.Length - 1)
			{
				stringBuilder.Append(delimiter);
			}
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Sends user, device and progress details to the native help center. Progress is a "key^value"
	/// list joined by ":", appended after any extra data.
	/// </summary>
	public static void ShowHelpCenter(string issueType = "Feedback", bool openHelpCenterSuggestion = false, bool openContactUsPage = false, StringBuilder extraDataToBeAdded = null)
	{
		PSPrivacyHelper.ShowJewelNotifForHelpCenter = false;
		// Only the second part of the version is sent, e.g. "1.42.0" gives "42".
		string version = Application.version.Split('.')[1];
		string areaCodeModel = SystemInfo.deviceName + "," + SystemInfo.deviceModel;

		StringBuilder sb = new StringBuilder();
		string connectType = Util.IsFbLoggedIn() ? "fb" : "g";
		if(extraDataToBeAdded != null)
		{
			sb.Append(extraDataToBeAdded);
		}
		sb.Append("connect_type^").Append(connectType);
		sb.Append(":").Append("coins^").Append(Economy.instance.TotalCoins.ToString());
		sb.Append(":").Append("DaysSinceInstall^").Append(Game.GameInstance.CalculateDaysSinceInstall().ToString());
		sb.Append(":").Append("TotalTurnsPlayed^").Append(Game.GameInstance.TotalTurnCount.ToString());

		// The native call is skipped unless both user and game instances exist.
		if (UserWrapper.Instance != null && Game.GameInstance != null)
		{
			using (AndroidJavaClass unityUtilClass = new AndroidJavaClass("library.SupportUserInfo"))
			{
				unityUtilClass.CallStatic("openHelpCenter", UserWrapper.Instance.SyncId, UserWrapper.Instance.TrackingId,
					UserWrapper.Instance.PsId, UserWrapper.Instance.Name, UserWrapper.Instance.Email, Game.GameInstance.IsPayer,
					issueType, version, Game.GameInstance.Country, SystemInfo.operatingSystem, areaCodeModel, UserWrapper.Instance.AdvertiserId, UserWrapper.Instance.GameUserInfoHash,
					UserWrapper.Instance.Created, openHelpCenterSuggestion, sb.ToString(), openContactUsPage);
			}
		}
	}

	// To fetch devices internal storage path
	public static string GetInternalPath()
	{
		string internalPath = string.Empty;

		if (Application.platform == RuntimePlatform.Android)
		{
			using (AndroidJavaClass unityUtilClass = new AndroidJavaClass("unityutilities.Util"))
			{
				internalPath = unityUtilClass.CallStatic<string>("GetInternalPath");
			}
		}
		else
		{
			internalPath = Application.persistentDataPath;
		}
		return internalPath;
	}

	/// <summary>
	/// Rounds to the nearest multiple with Math.Round's default midpoint-to-even rule: 25 gives 20,
	/// 35 gives 40 and 27 gives 30.
	/// </summary>
	public static int RoundOff(int value, int roundOfValue = 10)
	{
	    return ((int)Math.Round(value / (double)roundOfValue)) * roundOfValue;
	}

	public static bool IsTablet()
	{
		if (isTablet == -1) // try querying for the first time
		{
			bool isScreenTablet = false;

			// Only Android asks the native side. Other platforms cache "not a tablet".
			if (Application.platform == RuntimePlatform.Android)
			{
				using (AndroidJavaClass unityUtilClass = new AndroidJavaClass("unityutilities.Util"))
				{
					isScreenTablet = unityUtilClass.CallStatic<bool>("IsTablet");
				}
			}
			else if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
			}

			if (isScreenTablet)
			{
				isTablet = 1;
			}
			else
			{
				isTablet = 0;
			}

			return isScreenTablet;
		}
		
		if(isTablet == 0) // already predetermined to be not a tablet
			return false;

		return true; // already predetermined to be a tablet	
	}

	private static byte[] StringEncode(string text)
	{
	    var encoding = new System.Text.UTF8Encoding();
	    return encoding.GetBytes(text);
	}
	 
	private static string HashEncode(byte[] hash)
	{
	    return BitConverter.ToString(hash).Replace("-", "").ToLower();
	}
	 
	 
	private static byte[] HashHMAC(byte[] key, byte[] message)
	{
	    var hash = new HMACSHA512(key);
	    return hash.ComputeHash(message);
	}

	/// <summary>
	/// Picks a key by the timestamp modulo the key count, so a given time always maps to the same
	/// key (7 with three keys gives index 1). It then returns the HMAC-SHA512 of the UTF-8 message
	/// as 128 lowercase hex characters.
	/// </summary>
	public static string HashHMACHex(string message, long time)
	{
		int indexToPick = (int)time % hashKeys.Length;

		if(indexToPick >= hashKeys.Length)
			return "";

		String key = hashKeys[indexToPick];

		var hash = HashHMAC(StringEncode(key), StringEncode(message));

		return HashEncode(hash);
	}

	/// <summary>
	/// The body starts with semicolon-separated "Key-Value;" fields, then Progress in the same "^"
	/// and ":" format used by ShowHelpCenter. Any extra data comes next, followed by a divider the
	/// user is asked to keep.
	/// </summary>
	public static void SendSupportEmail(StringBuilder extraData = null, string subject = "")
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append("Type-").Append("SupportMailV1;");
		stringBuilder.Append("Game-").Append("WordBingo;");


		if (Game.GameInstance.IsPayer)
			stringBuilder.Append("PNP-").Append("Payer;");
		else
			stringBuilder.Append("PNP-").Append("NonPayer;");

		stringBuilder.Append("IssueType-").Append("support;");

		// Platforms other than iOS are all labelled Android.
		if (Platform == (int)PSGlobalConstants.Platform.ANDROID)
			stringBuilder.Append("Platform-").Append("Android;");
		else if (Platform == (int)PSGlobalConstants.Platform.IOS)
			stringBuilder.Append("Platform-").Append("IOS;");
		else
			stringBuilder.Append("Platform-").Append("Android;");

		stringBuilder.Append("OS-").Append(SystemInfo.operatingSystem).Append(";");
		stringBuilder.Append("Version-").Append(GetVersionCode()).Append(";");
		stringBuilder.Append("Country-").Append(Game.GameInstance.Country).Append(";");
		stringBuilder.Append("RefId-").Append(UserWrapper.Instance.SyncId).Append(";");
		stringBuilder.Append("TrackingId-").Append(UserWrapper.Instance.TrackingId).Append(";");
		stringBuilder.Append("AdvId-").Append(UserWrapper.Instance.AdvertiserId).Append(";");
		stringBuilder.Append("Progress-");
		string connectType = Util.IsFbLoggedIn() ? "fb" : "g";
		stringBuilder.Append("connect_type^").Append(connectType);
		stringBuilder.Append(":").Append("coins^").Append(Economy.instance.TotalCoins.ToString()).Append(";");
		stringBuilder.Append("Device-").Append(SystemInfo.deviceName).Append(" , ").Append(SystemInfo.deviceModel).Append(";");
		stringBuilder.Append("Email-").Append(Game.GameInstance.Email).Append(";");
		stringBuilder.Append("Name-").Append(Game.GameInstance.Name).Append(";");

		if (extraData != null)
			stringBuilder.Append(extraData);

		// Append this to avoid accidental delete
		stringBuilder.Append("\n-------------------------------------------------------");
		stringBuilder.Append("\n Please don't delete the information above");
		stringBuilder.Append("\n-------------------------------------------------------\n");

		stringBuilder.Append("\n \n");

		SendEmail(stringBuilder.ToString(), subject);
	}

	/// <summary>
	/// An empty subject is replaced with a default support subject. Subject and body are escaped
	/// before building the mailto link.
	/// </summary>
	public static void SendEmail(string body, string subject = "")
	{
		if (subject != "")
		{
			subject = MyEscapeURL(subject);
		}
		else
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("WordBingo support");
			subject = MyEscapeURL(stringBuilder.ToString());
		}

		body = MyEscapeURL(body);
		Application.OpenURL("mailto:support@game-support.example?subject=" + subject + "&body=" + body);
	}

	public static string MyEscapeURL(string url)
	{
	    // EscapeURL turns spaces into "+", which mail clients show literally in a mailto link, so
	    // they are rewritten as "%20".
	    return UnityEngine.Networking.UnityWebRequest.EscapeURL(url).Replace("+", "%20");
	}

	/// <summary>
	/// Cuts text to at most len characters. Null or empty input gives an empty string.
	/// </summary>
	public static string MinifyStringByLength(string responseLog, int len)
	{
		if (string.IsNullOrEmpty(responseLog))
		{
			return "";
		}

		if (responseLog.Length > len)
		{
			responseLog = responseLog.Substring(0, len);
		}
		return responseLog;
	}

	/// <summary>
	/// For bot ids only, every "^" becomes "_"; other ids come back unchanged.
	/// </summary>
	public static string SanitizeBotRefIdForTracking(string botRefId)
	{
		if(botRefId.Contains("%BOT%") || botRefId.Contains("%SOLOBOT%"))
		{
			botRefId = botRefId.Replace("^","_");
		}
		return botRefId;
	}

	public static List<KeyValuePair<string, int>> SortDictionaryByValue(Dictionary<string, int> dict)
	{
		// Sorts by value, highest first. OrderBy is stable, so ties keep the dictionary's
		// enumeration order.
		return dict.OrderBy(kv => -kv.Value).ToList();
	}

	/// <summary>
	/// Gives the English ordinal suffix: 11 to 19 in the last two digits always give "th" (112
	/// gives "th"), otherwise the last digit decides (23 gives "rd", 40 gives "th").
	/// </summary>
	public static string GetNumberSuperscript(int number)
	{
		int tenthDigit = number % 100;
		if(tenthDigit >= 11 && tenthDigit <= 19)
		{
			return "th";
		}
		else
		{
			int lastDigit = number % 10;
			switch (lastDigit)
			{
				case 1:
					return "st";
				case 2:
					return "nd";
				case 3:
					return "rd";
			}
		}
		return "th";
	}


	public static void ChoosePhotoFromGallery()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			try
			{
				// Errors from the native picker are logged, not thrown. Other platforms do
				// nothing.
				AndroidJavaClass nativeUtilityService = new AndroidJavaClass("unityutilities.ImagePickService");
				if(nativeUtilityService != null){
					nativeUtilityService.CallStatic("OpenGalleryToChooseImage");
				}
			}
			catch (Exception e)
			{
				PSGameUtil.LogException(nameof(Util), nameof(ChoosePhotoFromGallery), "Issue in choose photo from gallery", e);
			}
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
		}
	}


	public static void PlayTextToSpeech(string text)
	{
		if (Platform == (int)PSGlobalConstants.Platform.ANDROID)
		{
			// Android platform
			using (AndroidJavaClass speechUnityUtilClass = new AndroidJavaClass("unityutilities.TextToSpeechService"))
			{
				speechUnityUtilClass.CallStatic("PlayTextToSpeech", text);
			}
		}
		else if (Platform == (int)PSGlobalConstants.Platform.IOS)
		{
		}
	}

	public static int GetCurrentDayOfTheWeek()
	{
		// Sunday is 0 and Saturday is 6, using the device's local date.
		return (int)DateTime.Today.DayOfWeek;
	}

	/// <summary>
	/// Longer text is cut to ellipsisTextLength characters plus "...", e.g. "Hello World" at 5
	/// gives "Hello...". Shorter or null text comes back unchanged.
	/// </summary>
	public static string GetStringWithEllipsisAfterLength(string textToBeEdited, int ellipsisTextLength)
	{
		string finalText = string.Empty;
		if (!string.IsNullOrEmpty(textToBeEdited) && textToBeEdited.Length>ellipsisTextLength)
		{
			finalText = textToBeEdited.Substring(0, ellipsisTextLength);
			finalText += "...";
		}
		else
		{
			finalText = textToBeEdited;
		}
		return finalText;
	}
}
