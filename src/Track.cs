/*
 * Queues analytics events as Tracking records and uploads them in batches through
 * ConnectionWrapper. TrackCounter cleans each field and drops repeats by comparing the record's
 * printed JSON with recently scheduled strings. It then appends the record to the static
 * trackingData list. SyncPendingTracking sends up to 500 records from the head of that list, and
 * HandleServerResponse removes the acknowledged ones from the head. The queue is saved and
 * restored as "[*]"-joined compressed strings, and Start schedules a sync and a save every 10
 * seconds plus a delayed dau_mapping request, which is also sent when the app pauses.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;

public class Track : BaseMonoGameDataManager
{	 public static Track instance;

	private static int trackClient = -1;
	private static int versionCode = 0;
	private static int origin = 0;
	/// <summary>
	/// Rolling counter from GetNextTrackingIndex, kept in 0..9999 and saved, so numbering continues
	/// after a restart.
	/// </summary>
	private static int trackingIndex = 0;
	/// <summary>
	/// Overwritten with the server's lastSync on each upload acknowledgement and saved with the
	/// queue.
	/// </summary>
	private static long lastUpdate = 0;
	/// <summary>
	/// Pending records, oldest first; sends read from index 0 and acknowledgements remove from
	/// index 0, so the order must be kept.
	/// </summary>
	private static List<Tracking> trackingData = new List<Tracking>();
	/// <summary>
	/// Printed JSON of records accepted by TrackCounter, used to reject exact repeats;
	/// ClearOldScheduledTracking prunes it by timestamp.
	/// </summary>
	private static List<string> scheduledTracking = new List<string>();
	/// <summary>
	/// Holds records created while trackingData is null; RestoreContent appends them to
	/// trackingData and clears this list.
	/// </summary>
	private static List<Tracking> tempTracking = new List<Tracking>();
	/// <summary>
	/// Shared across calls and cleared at the start of each batch, so only one batch is built in it
	/// at a time.
	/// </summary>
	private static StringBuilder sendPendingTrackingStringBuilder = new StringBuilder();

	private const char _TRACKING_SEPERATOR = '^';
	/// <summary>
	/// TrackCounter rejects a record whose printed JSON is 600 characters or longer.
	/// </summary>
	private const int _MAX_TRACKING_LENGTH = 600;
	/// <summary>
	/// At most 500 records go into one request, and RestoreContent keeps only the newest 5000 saved
	/// records.
	/// </summary>
	private const int _MAX_TRACKING_ONE_SHOT = 500;
	private const int _MAX_TRACKING_COUNT_LOAD = 5000;
	private const int _SAMPLING_LIMIT = 100;
	private const int _TRACK_MOD_VALUE = 10000;
	/// <summary>
	/// Exclusive upper bound for the random origin, so a generated origin falls in 1..99998.
	/// </summary>
	private const int _TRACK_ORIGIN_MAX = 99999;
	private const int _TRACK_SYNC_INTERVAL = 10;
	private const int _TRACK_SAVE_INTERVAL = 10;

	/// <summary>
	/// The field pattern also replaces ':' and '^', so a cleaned field can never contain the
	/// separators; the data pattern keeps them, so the joined batch survives its own cleaning.
	/// </summary>
	private const string _REGEX_PATTERN_SANATIZE_TRACKING_FIELD = @"[^a-zA-Z0-9_.]";
	private const string _REGEX_PATTERN_SANATIZE_TRACKING_DATA = @"[^a-zA-Z0-9_:^.]";
	/// <summary>
	/// Also the controller name that HandleServerResponse matches to recognise upload
	/// acknowledgements.
	/// </summary>
	private const string _S3_UPLOAD_FILE_PREFIX = "track";

	// Tracking values used by the game over screen.
	public const string DIALOG = "dialog";
	public const string GAME = "game";
	public const string GAME_OVER = "game_over";
	public const string VIEW = "view";
	public const string GRANT = "grant";
	public const string FAILED = "failed";



	public const char TRACK_FIELD_SEPERATOR = ':';

	public override void Awake()
	{
		instance = this;
		base.Awake();
		// Same 10-second interval that Start uses for the repeating sync.
		SyncDuration = _TRACK_SYNC_INTERVAL;
		// Paired with the unsubscribe in OnDestroy, so the static event stops calling this
		// instance once it is destroyed.
		PSAppLifecycleEvents.OnApplicationPaused += OnAppPause;
	}

	/**
     * To be called when application pauses
     */
	void OnAppPause()
	{
		//Send the dau_mapping for user ID -> device_id mapping
		SendUpdateToDauMapping();
	}

	//IDEALLY THIS SHOULD BE CALLED AT AWAKE BUT GAME MANAGER NEEDS A LITTLE DELAY
	void Start()
	{
		// The first sync fires at once and then every 10 seconds; saving starts after 10 seconds
		// and repeats at the same interval. Both are called by string name, so renaming
		// TriggerNormalSync or Save silently stops them.
		InvokeRepeating("TriggerNormalSync", 0, _TRACK_SYNC_INTERVAL);
		InvokeRepeating("Save", _TRACK_SAVE_INTERVAL, _TRACK_SAVE_INTERVAL);
		// Registers this instance for "dau_mapping"/"sync", the pair that HandleServerResponse
		// handles in its second branch.
		ConnectionWrapper.Conn.RegisterConnection("dau_mapping", "sync", instance);
		SendDauMappingRequest();
	}

	public static void RaiseForceSave()
	{
		instance.Save();
	}

	void Save()
	{
		PSEngineEvents.RaiseForceSave(this, true);
	}

	void SendDauMappingRequest()
	{
		// Sends dau_mapping 45 seconds after Start; the method is invoked by name.
		Invoke("SendUpdateToDauMapping", 45);
	}

	/**
     * Get next tracking index for string join
     */
	public static int GetNextTrackingIndex()
	{
		// Wraps at 10000, so values run 1..9999 and then 0: 9999 + 1 = 10000, and 10000 % 10000 =
		// 0.
		trackingIndex++;
		trackingIndex = trackingIndex % _TRACK_MOD_VALUE;

		return trackingIndex;
	}

	/// <summary>
	/// Writes the queue as one "[*]"-joined string of compressed records, plus lastUpdate, origin
	/// and trackingIndex as strings, under the keys RestoreContent reads back. On any exception it
	/// returns JSONObject.nullJO in place of jObj, so the fields added by base.SaveContent are
	/// dropped too.
	/// </summary>
	JSONObject GetTrackingObj(JSONObject jObj)
    {
        try 
        {
            List<string> strList = new List<string>();
            for (int i = 0, cnt = trackingData.Count; i < cnt; i++)
            {
                strList.Add(trackingData[i].GetCompressedString());
            }

            jObj.AddField("data", PSUtil.ConvertStringListToString(strList, "[*]"));
            jObj.AddField("lastUpdate", lastUpdate.ToString());
            jObj.AddField("origin", origin.ToString());
            jObj.AddField("trackingIndex", trackingIndex.ToString());

            return jObj;
        }


        catch (Exception e)
        {
            PSGameUtil.LogException("Track", "GetTrackingObj", "Exception while saving the tracking locally..", e);
            return JSONObject.nullJO;
        }
    }

    public void TriggerNormalSync()
    {
		PSEngineEvents.RaiseSyncToServer(this, true);
	}

	/**
	 * Remove duplicate entries from tracking (Probably some Analytics bug!)
	 */
	 private static void CleanupTrackingData()
	 {
	 	// Keys are each record's printed JSON; the first occurrence is kept and later identical
	 	// ones are skipped, preserving queue order, e.g. [A, B, A] becomes [A, B].
	 	HashSet<string> jsonMap = new HashSet<string>();
	 	List<Tracking> cleanedList = new List<Tracking>();

	 	for (int i = 0; i < trackingData.Count; i++)
	 	{
	 		Tracking tr = trackingData[i];
	 		string jsonString = tr.GetJsonObj().Print(false);

	 		if (jsonMap.Contains(jsonString))
	 		{
	 			continue;
	 		}

	 		jsonMap.Add(jsonString);
	 		cleanedList.Add(tr);
	 	}

	 	trackingData = new List<Tracking>(cleanedList);
	 }

	public bool SyncPendingTracking(bool fromServerAck = false, bool force = false)
	{
		// No upload happens until all entities have been read and a tracking id exists; returning
		// false also keeps SyncToServer from running the base sync.
		if (!PSGameManager.gameManager.AllEntitiesRead || UserWrapper.Instance.TrackingId == "")
		{
			return false;
		}

		ConnectionWrapper conn = ConnectionWrapper.Conn;
		if (conn == null)
			return false;


		// Removes duplicates before the count is taken, so the batch and trackingData[0].TrackId
		// both come from the cleaned list.
		CleanupTrackingData();

		bool timeToSync = CheckForSync();

		// Needs at least one queued record and one trigger: the interval check from CheckForSync,
		// a server acknowledgement, or force.
		if ((trackingData.Count > 0 && (timeToSync || fromServerAck || force)))
		{				
			int count = trackingData.Count;
			sendPendingTrackingStringBuilder.Clear();
			StringBuilder sb = new StringBuilder();
			int i;
			// Takes at most the first 500 records; nothing is removed here, so any remaining
			// records wait for later batches.
			for (i = 0; i < _MAX_TRACKING_ONE_SHOT && i < count; i++)
			{
				Tracking tData = trackingData[i];	

				string ridToSend =tData.Rid;

				// A record stored without a request id takes the current user's tracking id.
				if(ridToSend == "") 
				{
					ridToSend = UserWrapper.Instance.TrackingId;
				}

				//sb -> join these values with TRACK_FIELD_SEPERATOR : ridToSend,K,P,C,O,F,G,S,B,Cc,Oid,Co
				sb.Clear();
				sb.Append(ridToSend);
				sb.Append(TRACK_FIELD_SEPERATOR);//':'
					sb.Append(tData.K);
				sb.Append(TRACK_FIELD_SEPERATOR);//':'
					sb.Append(tData.P);
				sb.Append(TRACK_FIELD_SEPERATOR);//':'
					sb.Append(tData.C);
				sb.Append(TRACK_FIELD_SEPERATOR);//':'
					sb.Append(tData.O);
				sb.Append(TRACK_FIELD_SEPERATOR);//':'
					sb.Append(tData.F);
				sb.Append(TRACK_FIELD_SEPERATOR);//':'
					sb.Append(tData.G);
				sb.Append(TRACK_FIELD_SEPERATOR);//':'
					sb.Append(tData.S);
				sb.Append(TRACK_FIELD_SEPERATOR);//':'
					sb.Append(tData.B);
				sb.Append(TRACK_FIELD_SEPERATOR);//':'
					sb.Append(tData.Cc);
				sb.Append(TRACK_FIELD_SEPERATOR);//':'
					sb.Append(tData.Oid);
				sb.Append(TRACK_FIELD_SEPERATOR);//':'
					sb.Append(tData.Co);
				sb.Append(TRACK_FIELD_SEPERATOR);//':'					
				// Each record ends with ':' and then '^'; rid "r1", K "dialog", B "12", Cc "99"
				// and the other fields empty give "r1:dialog:::::::12:99:::^".
				sb.Append(_TRACKING_SEPERATOR);//'^'

				sendPendingTrackingStringBuilder.Append(sb);
			}

			// Cleans the joined batch; ':' and '^' survive, and any character other than letters,
			// digits, '_', ':', '^' and '.' becomes '-'.
			string dataToSend = SanitizeTrackingData(sendPendingTrackingStringBuilder.ToString());
			JSONObject msg = new JSONObject();

			msg.AddField("rid", UserWrapper.Instance.TrackingId);
			msg.AddField("gps", UserWrapper.Instance.PsId);
			msg.AddField("gid", "20");
			msg.AddField("cli", PSUtil.GetTrackingClient().ToString());
			msg.AddField("ori", origin.ToString());
			// Build and tid come from the head record; HandleServerResponse compares the returned
			// trackId with trackingData[0].TrackId before it removes anything.
			msg.AddField("b", trackingData[0].B);
			msg.AddField("tr", dataToSend);
			msg.AddField("tid", trackingData[0].TrackId.ToString());

			conn.SendRequest("https://track.example/tracking/rest", "sync", _S3_UPLOAD_FILE_PREFIX, msg);

			// true means a request was sent, not that it succeeded; the records stay queued until
			// the acknowledgement arrives.
			return true;
		}


		return false;
	}

    public static string SanitizeTrackingField(string f)
    {
        // null becomes empty before Regex.Replace, which throws on null input. Then any character
        // outside letters, digits, '_' and '.' becomes '-', e.g. "level 2:boss" becomes
        // "level-2-boss".
        if(string.IsNullOrEmpty(f))
        {
            f = "";
        }

        return Regex.Replace(f, _REGEX_PATTERN_SANATIZE_TRACKING_FIELD, "-");
    }

    public static string SanitizeTrackingData(string f)
    {
        return Regex.Replace(f, _REGEX_PATTERN_SANATIZE_TRACKING_DATA, "-");
    }

    public static void TrackCounter(Tracking t)
    {
        // Only the nine event fields are forwarded; Rid, Cc, B and TrackId are generated again by
        // the overload.
        TrackCounter(t.K, t.P, t.C, t.O, t.F, t.G, t.S, t.Co, t.Oid);
    }

    public static void TrackCounter(string k = "", string p = "", string c = "", string o = "", string f = "", string g = "", string s = "", string co = "", string oppId="")
    {   

        if(trackingData == null && instance != null)
        {
            //For prerestore level tracking
            return;
        }


		// The index is used up before any of the rejections below, so dropped or duplicate events
		// still leave gaps in TrackId.
		int trackingIndex = GetNextTrackingIndex();

        // The version code is fetched once and cached for all later records.
        if (versionCode == 0)
        {
            versionCode = PSUtil.GetVersionCode();
        }

        Tracking track = new Tracking();

        track.K = SanitizeTrackingField(k);
        track.P = SanitizeTrackingField(p);
        track.C = SanitizeTrackingField(c);
        track.O = SanitizeTrackingField(o);
        track.F = SanitizeTrackingField(f);
        track.G = SanitizeTrackingField(g);
        track.S = SanitizeTrackingField(s);

        track.Co = SanitizeTrackingField(co);
        track.Oid = SanitizeTrackingField(oppId);

        track.Cc = PSUtil.GetCurrentTimestamp().ToString();
        track.Rid = UserWrapper.Instance.TrackingId;
        track.B = versionCode.ToString();
        track.TrackId = trackingIndex;

        string jsonString = track.GetJsonObj().Print(false);

        if (string.IsNullOrEmpty(jsonString))
        {
            return;
        }

        // Exact repeats of a record still held in scheduledTracking are dropped; that list is
        // pruned by age, so the same event can be queued again later.
        if (CheckIfTrackingScheduled(track))
        {
            Debug.Log("<color=red>not sending duplicate tracking: " + track.GetJsonObj().Print(false) + "</color>");
            return;
        }


        // Records of 600 characters or more are rejected outright, not shortened.
        if (jsonString.Length < _MAX_TRACKING_LENGTH)
        {
            if(trackingData != null)
            {
                trackingData.Add(track);
            }
            else
            {
                tempTracking.Add(track);
            }
            // The printed JSON is kept for duplicate checks only when the record is accepted.
            scheduledTracking.Add(jsonString);
			PSGameUtil.LoggerUtil("Track",jsonString);
        }
        else
        {
            Debug.LogWarning("Tracking rejected coz it's too long");
        }
    }

    /**
     * Immediate tracking for some events who cannot be trusted to be sent later
     * Boot/Exit
     */
    public static void TrackCounterImmediate(string k = "", string p = "", string c = "", string o = "", string f = "", string g = "", string s = "", string co = "", string oppId = "")
    {
        // Sends one record at once and bypasses trackingData, so the record is neither saved
        // locally nor added to scheduledTracking.
        if (UserWrapper.Instance.TrackingId == "")
        {
            return;
        }

		ConnectionWrapper conn = ConnectionWrapper.Conn;
		if (conn == null)
			return;

        Tracking track = new Tracking();

        track.K = SanitizeTrackingField(k);
        track.P = SanitizeTrackingField(p);
        track.C = SanitizeTrackingField(c);
        track.O = SanitizeTrackingField(o);
        track.F = SanitizeTrackingField(f);
        track.G = SanitizeTrackingField(g);
        track.S = SanitizeTrackingField(s);

        track.Co = SanitizeTrackingField(co);
        track.Oid = SanitizeTrackingField(oppId);

        track.Cc = PSUtil.GetCurrentTimestamp().ToString();
        track.Rid = UserWrapper.Instance.TrackingId;
        track.B = versionCode.ToString();

        string jsonString = track.GetJsonObj().Print(false);

        if (string.IsNullOrEmpty(jsonString))
        {
            return;
        }

        if (CheckIfTrackingScheduled(track))
        {
            Debug.LogWarning("not sending duplicate tracking: " + track.GetJsonObj().Print(false));
            return;
        }

        StringBuilder sb = new StringBuilder();
        string ridToSend =UserWrapper.Instance.TrackingId;
        //sb -> join these values with TRACK_FIELD_SEPERATOR : ridToSend,K,P,C,O,F,G,S,B,Cc,Oid,Co
        sb.Clear();
        sb.Append(ridToSend);
        sb.Append(TRACK_FIELD_SEPERATOR);//':'
            sb.Append(track.K);
        sb.Append(TRACK_FIELD_SEPERATOR);//':'
            sb.Append(track.P);
        sb.Append(TRACK_FIELD_SEPERATOR);//':'
            sb.Append(track.C);
        sb.Append(TRACK_FIELD_SEPERATOR);//':'
            sb.Append(track.O);
        sb.Append(TRACK_FIELD_SEPERATOR);//':'
            sb.Append(track.F);
        sb.Append(TRACK_FIELD_SEPERATOR);//':'
            sb.Append(track.G);
        sb.Append(TRACK_FIELD_SEPERATOR);//':'
            sb.Append(track.S);
        sb.Append(TRACK_FIELD_SEPERATOR);//':'
            sb.Append(track.B);
        sb.Append(TRACK_FIELD_SEPERATOR);//':'
            sb.Append(track.Cc);
        sb.Append(TRACK_FIELD_SEPERATOR);//':'
            sb.Append(track.Oid);
        sb.Append(TRACK_FIELD_SEPERATOR);//':'
            sb.Append(track.Co);
        sb.Append(TRACK_FIELD_SEPERATOR);//':'					
        // Same record layout as the batched send in SyncPendingTracking.
        sb.Append(_TRACKING_SEPERATOR);//'^'


        string dataToSend = SanitizeTrackingData(sb.ToString());

        JSONObject d = new JSONObject();
        d.AddField("rid", UserWrapper.Instance.TrackingId);
        d.AddField("gps", UserWrapper.Instance.PsId);
        d.AddField("gid", "20");
        d.AddField("cli", PSUtil.GetTrackingClient().ToString());
        // ori and tid are fixed to "1" here, not the stored origin or a queue TrackId.
        d.AddField("ori", "1");
        d.AddField("b", track.B);
        d.AddField("tr",dataToSend);
        d.AddField("tid", "1");

        // Unlike the batched send, controller and action travel inside the message as "c" and "a",
        // next to the payload "d".
        JSONObject msg = new JSONObject();
        msg.AddField("d", d);
        msg.AddField("c", _S3_UPLOAD_FILE_PREFIX);
        msg.AddField("a", "sync");
        conn.SendRequest("https://track.example/tracking/rest", msg);
    }

    public static void TrackCounterSampled(string k, string p, string c, string o, string f, string g, string s, string co, string oppId)
    {
        // Random.Range with ints excludes the upper bound, so the result is 0..99 and about one
        // call in 100 records the event.
        if(UnityEngine.Random.Range(0, _SAMPLING_LIMIT) == 1)
        {
            TrackCounter(k, p, c, o, f, g, s, co, oppId);
        }
    }

    public static void TrackDialog(string o, string f, string g, string s, string co, string oppId)
    {
        // K is always "dialog", and P and C stay empty.
        TrackCounter("dialog", "", "", o, f, g, s, co, oppId);
    }


    public static bool CheckIfTrackingScheduled(Tracking t)
    {
        // Compares the full printed JSON, so any field that differs, including the Cc timestamp,
        // makes a record distinct.
        if (scheduledTracking.Contains(t.GetJsonObj().Print(false)))
        {
            return true;
        }

        return false;
    }

    public static void ClearOldScheduledTracking()
    {
        long currentTime = PSUtil.GetCurrentTimestamp();
        // Entries whose Cc is more than 120 below the current timestamp are removed.
        long offset = currentTime - 120; //track older than 2 mins
		// Removal waits for a second loop, because removing from scheduledTracking while indexing
		// it would shift the entries.
		List<string> removalCandidates = new List<string>();

        for (int i = 0, cnt = scheduledTracking.Count; i < cnt; i++)
        {			 
            // Each stored string is parsed back into a Tracking only to read its Cc timestamp.
            Tracking s = new Tracking(new JSONObject(scheduledTracking[i], -2, false, false));

            long tTime = Convert.ToInt64(s.Cc);

            if (tTime < offset)
            {
                removalCandidates.Add(scheduledTracking[i]);
            }
        }

        foreach (string s in removalCandidates)
        {
            scheduledTracking.Remove(s);
        }
    }

    public void SendTracking(string trackData)
    {
        // Parts map in order to K, P, C, O, F, G and S; missing parts stay empty and extra ones
        // are ignored, e.g. "level[*]start" gives K "level" and P "start".
        string[] data = trackData.Split(new string[] { "[*]" }, StringSplitOptions.None);
        // An empty first part, which includes an empty input string, records nothing.
        if (string.IsNullOrEmpty(data[0]))
        {
            return;
        }

        string k = "";
        string p = "";
        string c = "";
        string o = "";
        string f = "";
        string g = "";
        string s = "";

        k = data[0];
        if (data.Length > 1)
        {
            p = data[1];
        }
        if (data.Length > 2)
        {
            c = data[2];
        }
        if (data.Length > 3)
        {
            o = data[3];
        }
        if (data.Length > 4)
        {
            f = data[4];
        }
        if (data.Length > 5)
        {
            g = data[5];
        }
        if (data.Length > 6)
        {
            s = data[6];
        }

        TrackCounter(k, p, c, o, f, g, s);
    }


    /**
     * Send "dau_mapping" request to server
     * This is used to store 
     * 
     * gid -> tracking_id, adid, user_id, device_id, adv_id, idfa APIs
     * 
     * on server
     */
    public void SendUpdateToDauMapping()
    {
        // Nothing is sent until a PsId exists.
        if (string.IsNullOrEmpty(UserWrapper.Instance.PsId))
        {
            return;
        }

        int trackClient = PSUtil.GetTrackingClient();
        JSONObject msg = new JSONObject();

        msg.AddField("gid", "20");
        msg.AddField("cli", PSUtil.GetTrackingClient().ToString());
        msg.AddField("ps_id", UserWrapper.Instance.PsId);
        msg.AddField("tracking_id", UserWrapper.Instance.TrackingId);
        msg.AddField("gpsid", UserWrapper.Instance.Gpsid);
        msg.AddField("sync_id", UserWrapper.Instance.SyncId);
        msg.AddField("xpromo_id", UserWrapper.Instance.XpromoId);
        msg.AddField("adid", UserWrapper.Instance.AdjustDeviceId);

        // The advertiser id goes under "adv_id" for client 0 and under "idfa" for client 1; other
        // clients send neither.
        if (trackClient == 0)
        {
			msg.AddField("adv_id", UserWrapper.Instance.AdvertiserId);
        }
        else if (trackClient == 1)
        {
			msg.AddField("idfa", UserWrapper.Instance.AdvertiserId);
        }

        msg.AddField("device_id", UserWrapper.Instance.DeviceId);
        msg.AddField("fbbid", UserWrapper.Instance.Fbbid);
        msg.AddField("appleid", UserWrapper.Instance.Appleid);
        msg.AddField("googleid", UserWrapper.Instance.Googleid);
        msg.AddField("firebase_app_ins_id", UserWrapper.Instance.FirebaseAppInstanceId);

        ConnectionWrapper conn = ConnectionWrapper.Conn;
        // Uses controller "dau_mapping", matching the registration in Start and the branch in
        // HandleServerResponse that ignores the reply.
        conn.SendRequest("https://track.example/tracking/pipeline", "sync", "dau_mapping", msg, true);
    }

	public override JSONObject SaveContent(int index)
	{
		// The base content is kept, and the tracking fields are added onto it.
		JSONObject jObj = base.SaveContent(index);
        jObj = GetTrackingObj(jObj);

		return jObj;
	}

    public override void RestoreContent(JSONObject obj, int index)
    {
        base.RestoreContent(obj, index);

        if (!PSUtil.IsJsonObjectNull(obj))
        {
            try
            {
                string data = obj.GetField("data").str;

				List<string> strList = PSUtil.ConvertStringToStringList(data, "[*]");

				//Restrict the Trackings
				if(strList.Count > _MAX_TRACKING_COUNT_LOAD)
				{
					// Keeps only the newest 5000: with 5200 saved records, GetRange(200, 5000)
					// drops the oldest 200.
					strList = strList.GetRange(strList.Count - _MAX_TRACKING_COUNT_LOAD, _MAX_TRACKING_COUNT_LOAD);
				}

				foreach (string s in strList)
				{
					// Restored records are appended to whatever trackingData already holds.
					trackingData.Add(new Tracking(s));
				}

                // Reads "lastUpdate" as GetTrackingObj writes it; a throw here skips
                // the origin and trackingIndex reads below, since they sit in the same try.
                lastUpdate = Convert.ToInt64(obj.GetField("lastUpdate").str);

                // Saves that have no origin get a new random origin in 1..99998.
                if (obj.HasField("origin"))
                {
                    origin = Convert.ToInt32(obj.GetField("origin").str);
                }
                else
                {
                    origin = UnityEngine.Random.Range(1, _TRACK_ORIGIN_MAX);
                }

                trackingIndex = Convert.ToInt32(obj.GetField("trackingIndex").str);
            }
            catch (Exception e)
            {
                // When parsing fails, records added before the throw stay in trackingData, and the
                // error is reported and logged together with the raw saved object.
                FirebaseEvents.FireFirebaseEvent("track_load_error", false);
                PSGameUtil.LogException("Track", "RestoreContent", "Tracking Load Exception for Rid : " + UserWrapper.Instance.SyncId + " And Data from local File is: " + obj.Print(false), e);
            }
        }
        else
        {
            origin = UnityEngine.Random.Range(1, _TRACK_ORIGIN_MAX);
        }

        //MergeTracking
        foreach(Tracking tracking in tempTracking)
        {
            trackingData.Add(tracking);
        }
        tempTracking.Clear();
    }

    public override void SyncToServer(string actionController = "none", bool forceSync = false)
    {
        bool pendingToSend = SyncPendingTracking(false, forceSync);
        // Prunes scheduledTracking on every call, whether or not a batch was sent.
        ClearOldScheduledTracking();

        // The base sync runs only when a batch request went out.
        if(pendingToSend)
        {
            base.SyncToServer(actionController, forceSync);
        }
    }

    public override void HandleServerResponse(string data)
    {
        JSONObject jsonObj = new JSONObject(data, -2, false, false);
        // A response that cannot be parsed, or one with no fields, goes to the else branch.
        if (jsonObj != null && !jsonObj.IsNull && jsonObj.Count > 0)
        {            
            string action = jsonObj.GetField("a").str;
            string controller = jsonObj.GetField("c").str;
            bool success = jsonObj.GetField("s").b;

            if (controller == _S3_UPLOAD_FILE_PREFIX && action == "sync")
            {
                //These line should stay together
                base.HandleServerResponse(data);
                JSONObject serverResponseObj = jsonObj.GetField("d");
                lastUpdate = serverResponseObj.GetField("lastSync").i;
				int trackId = Convert.ToInt32(serverResponseObj.GetField("trackId").str);

				int itemsToRemoveCount = 0;

				// On failure one head record is discarded, and on success savedCount records are;
				// e.g. 500 sent, savedCount 500 and trackId 42 matching the head's TrackId removes
				// indices 0..499.
				if(!success)
				{
					itemsToRemoveCount = 1;
				}
				else
				{
                	itemsToRemoveCount = Convert.ToInt32(serverResponseObj.GetField("savedCount").str);
				}
				// Removal happens only if the acknowledged trackId equals the current head's
				// TrackId, so an acknowledgement for a batch whose head is already gone removes
				// nothing.
				if (trackingData.Count > 0  && trackId == trackingData[0].TrackId)
				{
					trackingData.RemoveRange(0, itemsToRemoveCount);
				}

                PSJobManager.RaiseManagerSyncComplete(this);
            }
            else if (controller == "dau_mapping" && action == "sync")
            {
                //Generally Don't do anything                
            }
        }
        else
        {
            // The raw response is recorded in the S field, where cleaning turns every character
            // other than letters, digits, '_' and '.' into '-'.
            TrackCounter("debug", "", "", "response_error", "Track", "", data);
        }
    }

	public override JSONObject ResetContent()
    {
        // Returns a new empty object; the value returned by base.ResetContent is not used.
        JSONObject jsonObj = new JSONObject();

        base.ResetContent();
        return jsonObj;
    }

	void OnDestroy()
	{
		PSAppLifecycleEvents.OnApplicationPaused -= OnAppPause;
	}
}
