using System;
using System.IO;
using UnityEngine;
using Xunit;

// The game keeps singletons in statics, so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class World
{
    // A fresh engine and an empty data folder, as on a new install.
    public static string Fresh()
    {
        Engine.Reset();
        var dir = Path.Combine(Path.GetTempPath(), "wordgame-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Application.persistentDataPath = dir;
        return dir;
    }

    // The first scene started as the Player starts it, on a fresh data folder.
    public static void Start()
    {
        FirstScene.Start(Fresh());
    }

    // The game against the tutorial's bot (%BOT%^1) that leaving the tutorial starts.
    public static bool FirstGameStarted() => MultiplayerGameDataManager.instance.CheckIfGameExistsInMpList(MultiplayerGameDataManager.MpListType.YOUR_MOVE, "%BOT%^1")
        || MultiplayerGameDataManager.instance.CheckIfGameExistsInMpList(MultiplayerGameDataManager.MpListType.THIER_MOVE, "%BOT%^1");

    // The started game's new player goes on as a guest and leaves the tutorial board by its skip button, as the
    // Player's new player does (the shared game may have been taken there already).
    public static void LeaveTutorial()
    {
        Assert.True(Engine.RunUntil(() => { NewPlayer.Act(); return UserWrapper.loginDone && FTUEManager.Instance.isFTUEPlayed(FTUEManager.ACTION_SEQ_NAME_ONBOARDING) && FirstGameStarted(); }, 3000));
        Engine.Run(30);
    }

    // A quick game as the home screen's quick game button (GameModesSection) starts it.
    public static MultiPlayerGame QuickGame()
    {
        LeaveTutorial();
        // The letter bag draws from the started game's own tile data, not from one a rules test put in the static.
        LetterBag.tileDrawScriptableObject = null;
        new GameObject("_gameModesSection").AddComponent<GameModesSection>().QuickGameButtonClicked();
        Engine.Run(60);
        return StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame;
    }
}

// The game keeps its managers in statics for the whole process (a second start finds the first one's
// jobs still subscribed), so these tests share one game, started as the Player starts it, and run together.
[CollectionDefinition(Name)]
public class StartedGame : ICollectionFixture<StartedGame>
{
    public const string Name = "Started game";

    public StartedGame()
    {
        World.Start();
        Assert.True(Engine.RunUntil(() => PSGameManager.gameManager.AllEntitiesRead, 600));
        Engine.Run(30);
    }
}
