/*
 * Holds one player's or bot's profile stats and converts them to and from a JSONObject for storage
 * and sync. The constructor registers the profile with ProfileManager once it has both a refId and
 * a name. GetProfileData writes every value as a string, and SetProfileData reads it back in one
 * of two encodings chosen by localCopy. A refId containing "%BOT%" limits both methods to a
 * reduced field set. IsOnline combines the device's internet check, the bot flag and LastSync to
 * decide presence.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class ProfileData
{
	/// <summary>
	/// Compact profile shape for Newtonsoft serialization; several short keys (ls, tl, tw, ags,
	/// aws, bws, ppfn, co, ppts, pname, fbid) match those GetProfileData writes, while name and id
	/// use "nm" and "syncId" rather than "name" and "refId".
	/// </summary>
	public struct MiniProfile
	{
		[JsonProperty("syncId")]
		public string SyncId;
		
		[JsonProperty("nm")]
		public string Name;
		
		[JsonProperty("fnm")]
		public string FirstName;
		
		[JsonProperty("fbid")]
		public string FbId;
		
		[JsonProperty("ls")]
		public long LastSync;
		
		[JsonProperty("ppts")]
		public string ProfilePicTypeSet;
		
		[JsonProperty("pname")]
		public string ProfilePicName;
		
		[JsonProperty("ppfn")]
		public string ProfilePicFrameName;

		[JsonProperty("aws")]
		public int AverageWordScore;
		[JsonProperty("ags")]
		public int AverageGameScore;
		[JsonProperty("tl")]
		public int TotalLosses;
		[JsonProperty("tw")]
		public int TotalWins;
		[JsonProperty("ttc")]
		public int TotalTurnCount;
		[JsonProperty("bws")]
		public int BestWordScore;
		[JsonProperty("co")]
		public string Country;
	}
	
	/// <summary>
	/// Pool for GetRandomTag; the strings are returned as they stand, without going through I2
	/// localization here.
	/// </summary>
	static readonly List<string> playerTagList = new List<string> {"Competitive", "Accepts challenges", "Advanced player", "Intermediate player", "Plays Quickly"};
	
	string refId;					
	int _totalTurnCount;			
	string name;					
	string fbId = "";				
	string _gender;				
	string _details;				
	int _playerLevel = 0;			
	int _total_wins;				
	int _total_losses;				
	int _avgGameScore = 0;			
	int avg_word_score = 0;		
	int total_tiles_used;			
	int highestScore = 0;			
	string country;				
	string pushId;				
	long _created;				
	long _lastSync;				
	string _userName;				
	int _bestWordId;				
	int _bestWordScore;			
	Game.ProfilePicType _profilePicType;	
	string _profilePicName;		
	int mpGameVersion;				
	int _mpGamePushNotifVersion;    
	int _nonPlayingOpenGames;			

	bool isBotOnline = false;
	long lastProfilePicSyncTime = 0;
	int _gbVariationExpVariant = 0;
	string _profilePicFrameName;

	/// <summary>
	/// All parameters are optional, so a profile built with defaults and filled later through
	/// setters is not added to ProfileManager by this constructor.
	/// </summary>
	public ProfileData(string refId = "", string fbId = "", string name="", int mpGameVersion = 3)
	{
		RefId = refId;
		FbId = fbId;
		Name = name;
		MpGameVersion = mpGameVersion;
		MpGamePushNotifVersion = 0;

		
		// Both values must be non-empty to register; for example, ProfileData("abc", "", "") stays
		// out of the map because Name is empty.
		if (!string.IsNullOrEmpty(RefId) && !string.IsNullOrEmpty(Name))
			ProfileManager.profileManager.AddProfileToMap(this);
	}
	
	#region variables

	public string RefId {
		get {
			return refId;		
		}
		
		set {
			refId = value;
		}
	}
	
	public int TotalTurnCount {
		get {
			return _totalTurnCount;		
		}
		
		set {
			_totalTurnCount = value;
		}
	}
	
	public string Name {
		get {
			return name;	
		}
		
		set {
			name = value;
		}
	}

	public string FbId {
		get {
			return fbId;		
		}
		
		set {
			fbId = value;
		}
	}

	public string Gender {
		get {
			return _gender;		
		}
		
		set {
			_gender = value;
		}
	}
	
	public string UserDetails {
		get {
			return _details;		
		}
		
		set {
			_details = value;
		}
	}

	public int PlayerLevel {
		get {
			return _playerLevel;		
		}
		
		set {
			_playerLevel = value;
		}
	}
	
	public int TotalWins {
		get {
			return _total_wins;		
		}
		
		set {
			_total_wins = value;
		}
	}
	
	public int TotalLosses {
		get {
			return _total_losses;		
		}
		
		set {
			_total_losses = value;
		}
	}
	
	public int AvgGameScore {
		get {
			return _avgGameScore;		
		}
		
		set {
			_avgGameScore = value;
		}
	}

	public int AvgWordScore {
		get {
			return avg_word_score;		
		}
		
		set {
			avg_word_score = value;
		}
	}
	
	public int TotalTilesUsed {
		get {
			return total_tiles_used;		
		}
		
		set {
			total_tiles_used = value;
		}
	}
	
	public int HighestScore {
		get {
			return highestScore;		
		}
		
		set {
			highestScore = value;
		}
	}
	
	public string Country {
		get {
			return country;		
		}
		
		set {
			country = value;
		}
	}

	public string PushId
	{
		get
		{
			return pushId;
		}

		set
		{
			pushId = value;
		}
	}
	
	public long Created {
		get {
			return _created;		
		}
		
		set {
			_created = value;
		}
	}
	
	public long LastSync {
		get {
			return _lastSync;		
		}
		
		set {
			_lastSync = value;
		}
	}
	
	public string UserName {
		get {
			return _userName;		
		}
		
		set {
			_userName = value;
		}
	}
	
	public int BestWordId {
		get {
			return _bestWordId;		
		}
		
		set {
			_bestWordId = value;
		}
	}
	
	public int BestWordScore {
		get {
			return _bestWordScore;		
		}
		
		set {
			_bestWordScore = value;
		}
	}
	
	public Game.ProfilePicType ProfilePicTypeSet {
		get {
			return _profilePicType;		
		}
		
		set {
			_profilePicType = value;
		}	
	}
	
	public string ProfilePicName {
		get {
			return _profilePicName;		
		}
		
		set {
			_profilePicName = value;
		}	
	}

	public int MpGameVersion {
		get {
			return mpGameVersion;		
		}
		
		set {
			mpGameVersion = value;
		}
	}
	
	public int MpGamePushNotifVersion
    {
        get
        {
			return _mpGamePushNotifVersion;	
		}
        
        set
        {
			_mpGamePushNotifVersion = value;
		}
    }

	public int NonPlayingOpenGames
    {
		get
        {
			return _nonPlayingOpenGames;
        }
		
		set
        {
			_nonPlayingOpenGames = value;

		}
    }

	public bool IsBotOnline
    {
		get {
			return isBotOnline;
		}
		set {
			isBotOnline = value;
		}
	}
	/// <summary>
	/// Both markers are checked because "%SOLOBOT%" does not contain the substring "%BOT%" (the B
	/// follows an O, not a %).
	/// </summary>
	public bool IsBot
    {
		get {
			return RefId.Contains ("%BOT%") || RefId.Contains("%SOLOBOT%");
		}
    }

	public bool IsSoloBot
    {
		get {
			return RefId.Contains ("%SOLOBOT%");
		}
	}

	public long LastProfilePicSyncTime {
		get {
			return lastProfilePicSyncTime;
		}
		
		set {
			lastProfilePicSyncTime = value;
		}
	}

	public int GbVariationExpVariant
    {
        get
        {
			return _gbVariationExpVariant;
		}
        
        set
        {
			_gbVariationExpVariant = value;
		}
    }

	public string ProfilePicFrameName {
		get {
			return _profilePicFrameName;		
		}
		
		set {
			_profilePicFrameName = value;
		}	
	}
	#endregion	
	
	//sets all the vars in profile from current game
	public void LoadFromCurrentGameCollection(Game game)
	{
		RefId = game.RefId;
		PushId = game.PushId;
		// Name is taken from the shared Game.GameInstance rather than from the game argument,
		// unlike every other field here.
		Name = Game.GameInstance.Name;
		// MpGameVersion, MpGamePushNotifVersion, GbVariationExpVariant, IsBotOnline and
		// LastProfilePicSyncTime are not copied and keep their current values.
		FbId = game.FbId;
		UserName = game.UserName;
		ProfilePicTypeSet = game.ProfilePicTypeSet;
		ProfilePicName = game.ProfilePicName;
		LastSync = game.LastSync;
		NonPlayingOpenGames = game.NonPlayingOpenGames;
		AvgGameScore = game.AvgGameScore;
		AvgWordScore = game.AvgWordScore;
		HighestScore = game.HighestScore;
		TotalLosses = game.TotalLosses;
		TotalWins = game.TotalWins;
		TotalTurnCount = game.TotalTurnCount;
		Country = game.Country;
		Created = game.Created;
		UserDetails = game.UserDetails;
		PlayerLevel = game.PlayerLevel;
		TotalTilesUsed = game.TotalTilesUsed;
		Gender = game.Gender;
		BestWordId = game.BestWordId;
		BestWordScore = game.BestWordScore;
		ProfilePicFrameName = game.ProfilePicFrameName;
	}
	
	/// <summary>
	/// Thin wrapper over GetProfileData, kept as the save half of the SaveContent/RestoreContent
	/// pair.
	/// </summary>
	public JSONObject SaveContent(bool localCopy)
	{
		return GetProfileData(localCopy);
	}
	
	/// <summary>
	/// Thin wrapper over SetProfileData; localCopy defaults to false, which selects the numeric,
	/// "nm"-keyed encoding.
	/// </summary>
	public void RestoreContent(JSONObject obj, bool localCopy = false)
	{
		SetProfileData(obj, localCopy);
	}
	
	public bool IsOnline()
	{
		// No connection means offline for everyone, bots included, so this check runs first.
		if(!UIController.instance.CheckForInternet(false)) //if device does not have internet 
			return false;
		
		// Only "%BOT%" ids take the flag; a "%SOLOBOT%" id falls through to the LastSync test
		// below.
		if(refId.Contains("%BOT%"))
			return IsBotOnline;
		
		// LastSync of 0 means no sync was recorded, which counts as offline.
		if(LastSync > 0)
		{
			// OnlineInterval is multiplied by 60 before comparing with the timestamp difference;
			// with an interval of 5 and LastSync 1000, the profile reads online while the current
			// timestamp is below 1300.
			if((PSUtil.GetCurrentTimestamp() - LastSync) < (RuntimeWrapper.OnlineInterval * 60)) {
				return true;	
			}
			else {
				return false;
			}	
		}
		
		return false;
	}
		
	/// <summary>
	/// Fills a profile from bot stats; only the win percentage is stored for bots, so wins and
	/// losses are derived from it.
	/// </summary>
	public void InitializeBotProfile(Stat bot)
    {
		Gender = bot.gender;
		Name = bot.name;
		RefId = bot.refId;
		// The bot's picture path is kept in FbId.
		FbId = bot.profilePicPath;
		AvgGameScore = bot.averageGameScore;
		AvgWordScore = bot.averageWordScore;
		int totalGames = bot.totalGames;
		int winPer = bot.winPercentage;
		// Integer division truncates: 37 games at 60% gives 2220 / 100 = 22 wins, so losses are 37
		// - 22 = 15 and the two always add up to totalGames.
		int winGames = (totalGames * winPer) / 100;
		TotalWins = winGames;
		TotalLosses = totalGames - winGames;
		MpGameVersion = 3;
		BestWordId = WordListManager.GetWordId(bot.highestScoringWord);
		// int.Parse throws on a non-numeric highestScore, and nothing in this method catches it,
		// so the fields above stay set.
		BestWordScore = int.Parse(bot.highestScore);
		
	}
	/// <summary>
	/// Solo bots only carry an id and a name; every other field keeps its previous or default
	/// value.
	/// </summary>
	public void InitializeBotProfile(SoloStat solobot)
	{
		RefId = solobot.syncId;
		Name = solobot.name;
	}
	
	/// <summary>
	/// Adds one to both wins and losses in the same call.
	/// </summary>
	public void DailyUpdateParams()
    {
		++TotalWins;
		++TotalLosses;
    }

	public void UpdateWinLoss(bool isWin = true)
    {
		if (isWin)
			++TotalWins;
		else
			++TotalLosses;
    }
	
	//return profile data of current player (based on localCopy param)
	public JSONObject GetProfileData(bool localCopy = false)
	{
		// Created before the try so the caller always gets an object, partly filled if an
		// exception is logged midway.
		JSONObject profileData = new JSONObject();	
		try {
			//only save these profiel details for non-bots
			if( !RefId.Contains("%BOT%") )
			{
				// Numbers are written as strings, which is the form the localCopy branch of
				// SetProfileData parses with int.Parse.
				profileData.AddField( "ttc", TotalTurnCount.ToString() );	
				profileData.AddField( "c", Created.ToString() );
				// Written under "name", the key the localCopy branch reads; the other branch reads
				// "nm".
				profileData.AddField( "name", Name );
				profileData.AddField( "pushid", PushId);
				profileData.AddField( "nopg", NonPlayingOpenGames.ToString() );
				profileData.AddField( "fbid", FbId );
				profileData.AddField( "details", UserDetails );
				profileData.AddField( "pl", PlayerLevel.ToString() );
				profileData.AddField( "ttu", TotalTilesUsed.ToString() );
				profileData.AddField( "hs", HighestScore.ToString() );
				profileData.AddField( "co", Country );
				profileData.AddField( "un", UserName );
				profileData.AddField( "ppts", ProfilePicTypeSet.ToString() );		
				profileData.AddField( "pname", ProfilePicName );
				profileData.AddField( "bv", MpGameVersion.ToString() );
				// "mpgpnv" and "gbvev" are written as the constants 1 and 2, not from
				// MpGamePushNotifVersion or GbVariationExpVariant.
				profileData.AddField( "mpgpnv", 1.ToString() );
				profileData.AddField("gbvev", 2.ToString());
			}
			
			//these fields are still required in bots for home page and stuff
			profileData.AddField( "refId", RefId );
			profileData.AddField( "ls", LastSync.ToString() );
			profileData.AddField( "tl", TotalLosses.ToString() );
			profileData.AddField( "tw", TotalWins.ToString() );
			profileData.AddField( "ags", AvgGameScore.ToString() );
			profileData.AddField( "aws", AvgWordScore.ToString() );
			profileData.AddField("bw", BestWordId.ToString());
			
			profileData.AddField("bws", BestWordScore.ToString());
			profileData.AddField("ppfn", ProfilePicFrameName);
			
		}
		catch (System.Exception e) {
			PSGameUtil.LogException("ProfileData", "GetProfileData", "Error in getting profile data ", e);	
		}
		return profileData;
	}	

	//set profile data of current player (based on localCopy param)
	public void SetProfileData(JSONObject gameData, bool localCopy = false)
	{
		// Any exception stops the remaining assignments and is only logged; fields already
		// assigned keep their new values, so a failed restore can leave a mix of old and new data.
		try {
			
			// RefId is read first because it decides which branch, and therefore which keys,
			// apply.
			RefId = gameData.GetField("refId").str;
			
			
			if(!RefId.Contains("%BOT%"))	
			{
				PushId = gameData.GetField("pushid").str;
				FbId = gameData.GetField("fbid").str;
				UserDetails = gameData.GetField("details").str;
				Country = gameData.GetField("co").str;
				UserName = gameData.GetField("un").str;
			    
				// When "ppts" is present it always overwrites the type; a string TryParse cannot
				// match leaves ppts at the enum's default value.
				if(gameData.HasField("ppts")){
					Game.ProfilePicType ppts;
					System.Enum.TryParse<Game.ProfilePicType>(gameData.GetField("ppts").str, out ppts);
					ProfilePicTypeSet = ppts;
				}
				else if(gameData.HasField("ppts") == false)
				{
					// Without "ppts", a non-empty FbId implies a Facebook picture; with an empty
					// FbId the type is left unchanged.
					if(string.IsNullOrEmpty(FbId) == false)
						ProfilePicTypeSet = Game.ProfilePicType.FACEBOOK;
				}
				
				if(gameData.HasField("pname")){
					ProfilePicName = gameData.GetField("pname").str;
				}

				// Not a local copy: numbers are read as JSON numbers through .i and the name comes
				// from "nm".
				if (!localCopy)
				{
					Name = gameData.GetField("nm").str;
					NonPlayingOpenGames = (int)gameData.GetField("nopg").i;
					LastSync = (int)gameData.GetField("ls").i;
					Created = (int)gameData.GetField("c").i;
					PlayerLevel = (int)gameData.GetField("pl").i;
					TotalLosses = (int)gameData.GetField("tl").i;
					TotalWins = (int)gameData.GetField("tw").i;				
					TotalTilesUsed = (int)gameData.GetField("ttu").i;
					AvgGameScore = (int)gameData.GetField("ags").i;
					AvgWordScore = (int)gameData.GetField("aws").i;
					HighestScore = (int)gameData.GetField("hs").i;				
					TotalTurnCount = (int)gameData.GetField("ttc").i;	
					
					// A missing "bv" is treated as version 2.
					if(gameData.HasField("bv")) {
						MpGameVersion = (int)gameData.GetField("bv").i;
					}
					else {
						MpGameVersion = 2;
					}
					
					if(gameData.HasField("bw")) {
						BestWordId = (int)gameData.GetField("bw").i;
					}
					
					if(gameData.HasField("bws")) {
						BestWordScore = (int)gameData.GetField("bws").i;
					}

					if (gameData.HasField("mpgpnv"))
					{
						MpGamePushNotifVersion = (int)gameData.GetField("mpgpnv").i;
					}
					else
					{
						// old profiles will not have push notif version set in it 
						// version 2 of GameCollection will take care of this case as we have GameData in there
						// there is only one profile per GbVariant per Player anyway, so the push version doesnt matter so much here
						MpGamePushNotifVersion = 0;
					}

					// Both outcomes set 2, so GbVariationExpVariant is 2 after any restore that
					// gets this far.
					if (gameData.HasField("gbvev"))
						GbVariationExpVariant = 2;
					else
						GbVariationExpVariant = 2;
					
					if (gameData.HasField("ppfn")){
						ProfilePicFrameName = gameData.GetField("ppfn").str;
					}
				}
				else
				{
					// Local copy: values were stored as strings by GetProfileData, so each is
					// parsed with int.Parse, which throws on a non-numeric value and ends the
					// restore through the catch below.
					Name = gameData.GetField("name").str;
					NonPlayingOpenGames = int.Parse(gameData.GetField("nopg").str);
					TotalTurnCount = int.Parse(gameData.GetField("ttc").str);				
					LastSync = int.Parse(gameData.GetField("ls").str);
					Created = int.Parse(gameData.GetField("c").str);
					PlayerLevel = int.Parse(gameData.GetField("pl").str);
					TotalLosses = int.Parse(gameData.GetField("tl").str);
					TotalWins = int.Parse(gameData.GetField("tw").str);
					TotalTilesUsed = int.Parse(gameData.GetField("ttu").str);
					AvgGameScore = int.Parse(gameData.GetField("ags").str);
					AvgWordScore = int.Parse(gameData.GetField("aws").str);
					HighestScore = int.Parse(gameData.GetField("hs").str);
					
					if(gameData.HasField("bv")){
						MpGameVersion = int.Parse(gameData.GetField("bv").str);
					}
					else{
						MpGameVersion = 2;
					}
					
					if(gameData.HasField("bw")){
						BestWordId = int.Parse(gameData.GetField("bw").str);
					}
					
					if(gameData.HasField("bws")){
						BestWordScore = int.Parse(gameData.GetField("bws").str);
					}

					if (gameData.HasField("mpgpnv"))
					{
						MpGamePushNotifVersion = int.Parse(gameData.GetField("mpgpnv").str);
					}
					else
					{
						// old profiles will not have push notif version set in it 
						// version 2 of GameCollection will take care of this case as we have GameData in there
						// there is only one profile per GbVariant per Player anyway, so the push version doesnt matter so much here
						MpGamePushNotifVersion = 0;
					}

					if (gameData.HasField("gbvev"))
						GbVariationExpVariant = 2;
					else
						GbVariationExpVariant = 2;
					
					if (gameData.HasField("ppfn")){
						ProfilePicFrameName = gameData.GetField("ppfn").str;
					}
				}		
			}
			else
			{
				// Bot data is always read as strings with int.Parse, whatever localCopy says.
				LastSync = int.Parse(gameData.GetField("ls").str);
				TotalLosses = int.Parse(gameData.GetField("tl").str);
				TotalWins = int.Parse(gameData.GetField("tw").str);
				AvgGameScore = int.Parse(gameData.GetField("ags").str);
				AvgWordScore = int.Parse(gameData.GetField("aws").str);
				if (gameData.HasField("ppfn")){
					ProfilePicFrameName = gameData.GetField("ppfn").str;
				}
			}
		}
		catch (System.Exception e) {
			PSGameUtil.LogException("ProfileData", "SetProfileData", "Error in setting profile data ", e);	
		}
	}
	
	public string GetRandomTag()
	{
		// Picks an index from PSUtil's random range over the list size; no tag is weighted above
		// another.
		int randIndex = PSUtil.GetRandomIntInRange(0, playerTagList.Count);
		return playerTagList[randIndex];
	}
	
	public string GetOpponentRefIdForTracking()
    {
	    string refIdForTracking = refId;
		// Only "%BOT%" ids are rewritten, so "%BOT%_12" becomes "%BOT%^12", while human and
		// "%SOLOBOT%" ids are returned unchanged.
		if(refId.Contains("%BOT%") ) //for bot games
		{
		    //remove _ from bot id as we cant use this character in db path in tracking
		    refIdForTracking = refIdForTracking.Replace("_", "^");
		}
		return refIdForTracking;
    }
}
