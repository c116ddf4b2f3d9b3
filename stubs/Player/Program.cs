// The start: stands in for the Unity player. It loads the first scene's objects (StreamingAssets/scene),
// hands the game's server hosts to the in-process server stand-in and runs frames of the stand-in engine;
// a first-time player's taps (guest login) and its leaving the tutorial make the next start a returning user's.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
    // usage: Player [data folder] [max frames]
    public static int Main(string[] args)
    {
        string data = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "wordgame-data");
        int maxFrames = args.Length > 1 ? int.Parse(args[1]) : 3000;
        FirstScene.Start(data);
        bool home = Engine.RunUntil(() => { NewPlayer.Act(); return FirstScene.Current is HomeScreenV2; }, maxFrames);
        Debug.Log(home ? "Player: home screen shown" : "Player: no home screen after " + maxFrames + " frames");
        if (home)
        {
            // The games the home screen lists (a card each), once it has laid them out.
            Engine.Run(30);
            Debug.Log("Player: home lists games: " + string.Join(", ", FirstScene.Current.GetComponentsInChildren<MovePanelV2>(true).Select(p => p.MpGame.GameId)));
        }
        return home ? 0 : 1;
    }
}

public static class FirstScene
{
    // The objects the first scene holds, in the order their Awake expects.
    public static readonly Type[] Objects =
    {
        typeof(WordOnAssetLoader), typeof(GameNativeCallbackHandler), typeof(PSAppLifecycleEvents), typeof(PSGameManager), typeof(GameManager),
        typeof(TimeManager), typeof(UIController), typeof(ScreenManager), typeof(AndroidUpdateManager), typeof(InGameNotifController)
    };

    public static WellaLor.BaseScreen Current => PSScreenManager._instance == null ? null : PSScreenManager._instance.Focus;

    public static void Start(string dataPath)
    {
        Directory.CreateDirectory(dataPath);
        Application.persistentDataPath = dataPath;
        Engine.UseMainThread();
        GameServerHost.Install();
        SytezoQuestCentre.Install();
        MatchmakingModule.Install(GameServerHost.Server.Users, GameServerHost.Server.GameSaves);
        ContactsModule.Install(GameServerHost.Server.Users);
        UnityUtilitiesPlugin.Install();
        GalleryPicker.Install();
        PSScreenManager.OnScreenManagerScreenOpened += (screen, args) => Debug.Log("Player: screen shown: " + screen.GetType().Name);
        // The scene's objects with their serialized fields: StreamingAssets/scene/<Type>.prefab.
        var scene = AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, "scene"));
        foreach (var type in Objects)
        {
            // A scene object is loaded like a prefab: its serialized references are wired, then it wakes.
            var saved = scene == null ? null : scene.LoadAsset<GameObject>(type.Name);
            if (saved == null)
            {
                saved = new GameObject(type.Name);
                saved.SetActive(false);
                saved.AddComponent(type);
            }
            var loaded = UnityEngine.Object.Instantiate(saved);
            loaded.name = type.Name;
            if (scene == null) UnityEngine.Object.Destroy(saved);
            loaded.SetActive(true);
        }
        if (scene != null) scene.Unload(false);
    }
}

// What a first-time player does on the screens that wait for a tap: goes on as a guest named
// "Guest" and accepts the privacy policy where a law asks for it (over the first game, or on home, after reading
// the popup's text and tapping its link), through the handlers those screens' buttons call; it leaves the tutorial
// game, whose board has no skip control, itself.
public static class NewPlayer
{
    static object s_lastTapped;

    public static void Act()
    {
        var top = PSScreenManager._instance == null ? null : PSScreenManager.GetTopMostBaseScreen();
        if (top == null || ReferenceEquals(top, s_lastTapped) || !top.gameObject.activeInHierarchy) return;
        s_lastTapped = top;
        switch (top)
        {
            case LoginScreen login: Tap("guest login", login.GuestLoginClicked); break;
            case LoginConfirmationPopup confirm: Tap("not now", confirm.NotNowClicked); break;
            case AnonymousLogin guest:
                var field = (WELREREN.WELRERENInputField)typeof(AnonymousLogin).GetField("inputField", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(guest);
                field.text = "Guest";
                Tap("done", guest.Login);
                break;
            case GameboardFtueScreenV2 _:
                // The built tutorial board has no skip control to tap: the Player stops its running sequence and runs
                // the tutorial's exit sequence itself.
                Debug.Log("Player: new player leaves the tutorial (its sequence stopped, its exit sequence run by the Player)");
                ActionSequenceManager.Instance.KillCurrentSequence(); ActionSequenceManager.Instance.ExecuteSequence(FTUEManager.ACTION_SEQ_NAME_1_EXIT);
                break;
            case PrivacyPolicyPopupNew policy: Tap("accept privacy policy", policy.AcceptPrivacyPolicy); break;
            case PrivacyPolicyPopup policy:
                Debug.Log("Player: new player reads: " + policy.GetComponentInChildren<TMPro.TMP_Text>(false).text);
                Tap("privacy policy link", () => policy.GetComponentInChildren<TMP_HyperLink>(false).OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current)));
                Tap("accept privacy policy", policy.AcceptPrivacyPolicy);
                break;
            default: s_lastTapped = null; break;
        }
    }

    static void Tap(string what, Action handler)
    {
        Debug.Log("Player: new player taps " + what);
        handler();
    }
}
