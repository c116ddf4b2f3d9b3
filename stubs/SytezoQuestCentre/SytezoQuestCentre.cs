// Stand-in for the native quest centre (the Android module with a Flutter UI that the game reaches by static calls
// on the Java class in.obsario.common.flutter.FlutterBridge, method sendDataToFlutterModule): reads the JSON the
// game sends, keeps the quest list (quests.json beside this file), counts each quest's progress from the game
// progress the messages carry (or from the game's incQuestProgress calls for a quest without a progress key), pays
// a completed quest's coins once when claimed, and answers as the module does: percent-encoded JSON sent to the
// game's "SytezoFlutterBridge" object on a later frame, to the handler names the game gave it. What it keeps
// (completed/claimed quests, counted actions, the day of the daily quests) is saved in the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public sealed class SytezoQuestCentre
{
    public const string JavaClass = "in.obsario.common.flutter.FlutterBridge";
    const string JavaMethod = "sendDataToFlutterModule";
    const string Receiver = "SytezoFlutterBridge";
    const string SaveFile = "sytezo_quest_centre.json";
    const int Running = 1, Completed = 2, Claimed = 3;

    public static SytezoQuestCentre Current { get; private set; }

    // A fresh quest centre answers the Java class from now on (a second install replaces the first).
    public static void Install()
    {
        if (Current != null) AndroidJavaObject.UnregisterStaticHandler(JavaClass, Current.OnStaticCall);
        Current = new SytezoQuestCentre();
        AndroidJavaObject.RegisterStaticHandler(JavaClass, Current.OnStaticCall);
    }

    sealed class Quest
    {
        public string questId, questType, description, progressKey;
        public int reqProgress, coinReward;
        public bool isDailyQuest;
    }

    sealed class Saved
    {
        public Dictionary<string, int> status = new Dictionary<string, int>();   // questId -> Completed / Claimed
        public Dictionary<string, int> actions = new Dictionary<string, int>();  // questType -> incQuestProgress count
        public string day;                                                        // the daily quests' day
    }

    readonly List<Quest> _quests = JsonConvert.DeserializeObject<List<Quest>>(File.ReadAllText(DataFile()));
    Saved _saved;
    JObject _callbacks;                       // event name -> {callback, exit}, from the initialize message
    JObject _progress = new JObject(), _unlock = new JObject();

    void OnStaticCall(string method, object[] args)
    {
        if (method != JavaMethod || args == null || args.Length == 0 || !(args[0] is string text)) return;
        JObject msg;
        try { msg = JObject.Parse(text); } catch (JsonException) { return; }
        // Other modules behind the same Java class (contacts, adwall, experiments) are not the quest centre's.
        if ((string)msg["route"] != "sytezo" || (string)msg["controller"] != "quests") return;
        string action = (string)msg["action"];
        Debug.Log("SytezoQuestCentre: " + action);
        if (action == "initialize") { Initialize(msg); return; }
        if (_callbacks == null) { Debug.Log("SytezoQuestCentre: " + action + " before initialize, ignored"); return; }
        switch (action)
        {
            case "getCondensedQuestsViewData":
                Reply(msg, new JObject { { "condensedQuestsViewData", JsonConvert.SerializeObject(Listed().Select(View)) } });
                break;
            case "claimListOfQuests":
                Claim(msg);
                break;
            case "incQuestProgress":
                string type = (string)msg["questType"] ?? "";
                _saved.actions[type] = Count(type) + 1;
                Save();
                TakeProgress(msg);
                break;
            case "updateQuestStatusCounts":
                TakeProgress(msg);
                Send("updateNotifs", Counts());
                break;
            case "shouldResetDailyQuests":
                TryDailyReset();
                break;
            case "resetQuestData":
                _saved = new Saved { day = Today() };
                _callbacks = null;
                Save();
                break;
            default:
                // updateAllQuests, saveProgress, showQuestCenter, views, clicks: the progress they carry.
                TakeProgress(msg);
                break;
        }
    }

    void Initialize(JObject msg)
    {
        _callbacks = msg["init"]?["callbacks"] as JObject ?? new JObject();
        if (_saved == null) _saved = Load();
        Send("initAcknowledge", new JObject { { "initComplete", 1 } });
        TryDailyReset();
        TakeProgress(msg);
        Send("loadComplete", new JObject());
        Send("updateNotifs", Counts());
    }

    // A new day starts the daily quests over; the game is told, except on the first day.
    void TryDailyReset()
    {
        if (_saved.day == Today()) return;
        bool told = _saved.day != null;
        _saved.day = Today();
        foreach (var q in _quests.Where(q => q.isDailyQuest))
        {
            _saved.status.Remove(q.questId);
            _saved.actions.Remove(q.questType);
        }
        Save();
        if (told) Send("resetDailyQuests", new JObject());
    }

    // The game progress and unlock state a message carries; a quest that reaches its target is completed.
    void TakeProgress(JObject msg)
    {
        if (msg["gameProgress"] is JObject progress) _progress = progress;
        if (msg["questUnlockState"] is JObject unlock) _unlock = unlock;
        var done = Listed().Where(q => Status(q) == Running && Progress(q) >= q.reqProgress).ToList();
        if (done.Count == 0) return;
        foreach (var q in done)
        {
            _saved.status[q.questId] = Completed;
            Send("showQuestAnim", new JObject
            {
                { "status", Completed }, { "questId", q.questId }, { "description", q.description }, { "questType", q.questType },
                { "coinReward", q.coinReward }, { "section", q.isDailyQuest ? "DQ" : "LQ" },
                { "curProgress", Progress(q) }, { "reqProgress", q.reqProgress }, { "custom", "" }
            });
        }
        Save();
        Send("updateNotifs", Counts());
    }

    // Completed quests in the list are paid and become claimed; any other id is left as it is.
    void Claim(JObject msg)
    {
        var updated = new List<JObject>();
        foreach (string id in (msg["claimList"] as JArray ?? new JArray()).Select(t => (string)t))
        {
            var q = Listed().FirstOrDefault(x => x.questId == id);
            if (q == null || Status(q) != Completed) continue;
            _saved.status[id] = Claimed;
            Save();
            Send("addCash", new JObject { { "cashReward", q.coinReward }, { "questId", id } });
            Send("deleteQuestFromQuestCompletedConfig", new JObject { { "deleteQuestComepleteToaster", new JObject { { "questId", id } }.ToString(Formatting.None) } });
            updated.Add(View(q));
        }
        Reply(msg, new JObject { { "updatedQuests", JsonConvert.SerializeObject(updated) } });
        Send("updateNotifs", Counts());
    }

    // The quests the game sees: those of unlocked types, without lifetime quests already claimed.
    IEnumerable<Quest> Listed() =>
        _quests.Where(q => _unlock[q.questType]?.Type != JTokenType.Boolean || (bool)_unlock[q.questType])
               .Where(q => q.isDailyQuest || Status(q) != Claimed);

    int Status(Quest q) => _saved.status.TryGetValue(q.questId, out int s) ? s : Running;
    int Count(string type) => _saved.actions.TryGetValue(type, out int n) ? n : 0;

    int Progress(Quest q)
    {
        int value = q.progressKey == null ? Count(q.questType)
            : _progress[q.progressKey]?.Type == JTokenType.Integer ? (int)_progress[q.progressKey] : 0;
        return Status(q) == Running ? Math.Min(value, q.reqProgress) : q.reqProgress;
    }

    JObject View(Quest q) => new JObject
    {
        { "questId", q.questId }, { "description", q.description }, { "questType", q.questType }, { "custom", "" }, { "iconUrl", "" },
        { "status", Status(q) }, { "bucket", 0 }, { "reqProgress", q.reqProgress }, { "curProgress", Progress(q) },
        { "coinReward", q.coinReward }, { "expiry", 0 }, { "isDailyQuest", q.isDailyQuest }, { "isXpromoQuest", false }, { "gameHosted", "" }
    };

    JObject Counts()
    {
        var listed = Listed().ToList();
        string[] Ids(int status) => listed.Where(q => Status(q) == status).Select(q => q.questId).ToArray();
        return new JObject
        {
            { "completedQuests", Ids(Completed).Length }, { "activeQuests", Ids(Running).Length }, { "claimedQuests", Ids(Claimed).Length },
            { "completedQuestIds", new JArray(Ids(Completed)) }, { "activeQuestIds", new JArray(Ids(Running)) }, { "claimedQuestIds", new JArray(Ids(Claimed)) }
        };
    }

    // To the handler the game named for this event at initialize (none named: nothing is sent).
    void Send(string evt, JObject data) => Post((string)_callbacks?[evt]?["callback"], data);

    // To the handler named in the request itself.
    void Reply(JObject msg, JObject data) => Post((string)msg["callback"]?["callback"], data);

    void Post(string handler, JObject data)
    {
        if (string.IsNullOrEmpty(handler)) return;
        string payload = Uri.EscapeDataString(data.ToString(Formatting.None));
        Engine.AddPoller(() =>
        {
            var bridge = GameObject.Find(Receiver);
            if (bridge == null) Debug.Log("SytezoQuestCentre: no " + Receiver + " object for " + handler);
            else { Debug.Log("SytezoQuestCentre: -> " + handler); bridge.SendMessage(handler, payload); }
            return true;
        });
    }

    static string Today() => DateTime.Now.ToString("yyyy-MM-dd");
    static string SavePath => Path.Combine(Application.persistentDataPath, SaveFile);
    static Saved Load() => File.Exists(SavePath) ? JsonConvert.DeserializeObject<Saved>(File.ReadAllText(SavePath)) : new Saved();
    void Save() => File.WriteAllText(SavePath, JsonConvert.SerializeObject(_saved));

    static string DataFile([CallerFilePath] string source = "")
    {
        foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
            for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
            {
                var p = Path.Combine(d.FullName, "stubs", "SytezoQuestCentre", "quests.json");
                if (File.Exists(p)) return p;
            }
        return Path.Combine(Path.GetDirectoryName(source), "quests.json");
    }
}
