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
