using System;
using System.Linq;
using UnityEngine;
using GalneTor;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh engine: no objects, prefs, records or shared data, and the
/// game's scenes registered as the engine would load them.
/// </summary>
public abstract class GameTest {
    protected GameTest() {
        EngineHost.Reset();
        GameData.SharedData.Clear();
        // LaunchManager sets these statics from its store ids; give each test the defaults again.
        UnlockManager.full_version = "full_version";
        UnlockManager.all_content = "all_content";
        UnlockManager.all_level = "all_level";
        UnlockManager.no_ads = "no_ads";
        UnlockManager.currentLv = 1;
        Scenes.RegisterAll();
        Scenes.RegisterPopups();
    }

    protected static void RunUntil(Func<bool> done, float maxSeconds = 30f) {
        Assert.True(EngineHost.RunUntil(done, maxSeconds), "timed out");
    }

    /// <summary>
    /// Time passes for a video unlock the game saved (its DateTime ticks): it becomes that many hours older.
    /// </summary>
    protected static void Age(string key, double hours) {
        PlayerPrefs.SetString(key, new DateTime(long.Parse(PlayerPrefs.GetString(key))).AddHours(-hours).Ticks.ToString());
    }

    /// <summary>
    /// A mouse press and release, a frame each, over a world point.
    /// </summary>
    protected static void Tap(Vector3 world) {
        Vector3 at = Camera.main.WorldToScreenPoint(world);
        EngineHost.SetMouse(at, true);
        EngineHost.Step(1f / 60);
        EngineHost.SetMouse(at, false);
        EngineHost.Step(1f / 60);
    }

    protected static bool Played(string sound) {
        return EngineHost.Sounds.Contains(sound);
    }

    protected static T Find<T>() where T : UnityEngine.Object {
        return UnityEngine.Object.FindObjectOfType<T>();
    }
}
