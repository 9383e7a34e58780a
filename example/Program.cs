// The start: does the engine's part for the launch-to-home run and prints the engine's records.
using System;
using UnityEngine;
using GalneTor;

public static class Program {
    public static int Main() {
        Scenes.RegisterAll();
        Scenes.Launch();
        // Runs the engine until the home page exists and its menu is open, with 30 as the limit;
        // started records whether that happened.
        bool started = EngineHost.RunUntil(() => HomeManager.Instance != null
            && HomeManager.Instance.uiController.kitMenu.IsOpen, 30f);
        // Runs two more seconds before the records below are read.
        EngineHost.Run(2f);
        Console.WriteLine("home page started: " + started);
        Console.WriteLine("title animation: " + HomeManager.Instance.viewController.animTitle.animation.lastAnimationName);
        Console.WriteLine("scenes loaded: " + string.Join(", ", EngineHost.ScenesLoaded));
        Console.WriteLine("modules entered: " + string.Join(", ", ModuleManager.Instance.EnteredModules));
        Console.WriteLine("sounds played: " + string.Join(", ", EngineHost.Sounds));
        // The exit code is 0 when the home page started and 1 otherwise.
        return started ? 0 : 1;
    }
}
