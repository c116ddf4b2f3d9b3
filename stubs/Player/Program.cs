// The start: stands in for the Unity player. It loads the first scene's objects, hands the game's
// server hosts to the in-process server stand-in and runs frames of the stand-in engine; nothing more.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    // usage: Player [data folder] [max frames]
    public static int Main(string[] args)
    {
        string data = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "wordgame-data");
        int maxFrames = args.Length > 1 ? int.Parse(args[1]) : 3000;
        FirstScene.Start(data);
        bool home = Engine.RunUntil(() => FirstScene.Current is HomeScreenV2, maxFrames);
        Debug.Log(home ? "Player: home screen shown" : "Player: no home screen after " + maxFrames + " frames");
        return home ? 0 : 1;
    }
}

public static class FirstScene
{
    // The objects the first scene holds, in the order their Awake expects.
    public static readonly Type[] Objects =
    {
        typeof(PSGameManager), typeof(GameManager), typeof(TimeManager),
        typeof(UIController), typeof(ScreenManager), typeof(WordOnAssetLoader)
    };

    public static WellaLor.BaseScreen Current => PSScreenManager._instance == null ? null : PSScreenManager._instance.Focus;

    public static void Start(string dataPath)
    {
        Directory.CreateDirectory(dataPath);
        Application.persistentDataPath = dataPath;
        GameServerHost.Install();
        PSScreenManager.OnScreenManagerScreenOpened += (screen, a) => Debug.Log("Player: screen shown: " + screen.GetType().Name);
        foreach (var type in Objects)
        {
            // A scene object is loaded like a prefab: its serialized references are wired, then it wakes.
            var saved = new GameObject(type.Name);
            saved.SetActive(false);
            saved.AddComponent(type);
            var loaded = UnityEngine.Object.Instantiate(saved);
            loaded.name = type.Name;
            UnityEngine.Object.Destroy(saved);
            loaded.SetActive(true);
        }
    }
}
