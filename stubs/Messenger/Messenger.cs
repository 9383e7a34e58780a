// Stand-in for the "(Advanced) CSharp Messenger" (Unity wiki): a string-keyed event bus, cleared when a scene loads and by EngineHost.Reset.
using System.Collections.Generic;

/// <summary>
/// Static string-keyed event bus: handlers chain per name, Broadcast calls them, and scene loads or
/// EngineHost resets empty the table.
/// </summary>
public delegate void Callback();

public static class Messenger
{
    static readonly Dictionary<string, Callback> eventTable = new Dictionary<string, Callback>();

    static Messenger() { UnityEngine.EngineHost.OnReset += () => eventTable.Clear(); UnityEngine.EngineHost.OnSceneLoad += () => eventTable.Clear(); }

    public static void AddListener(string eventType, Callback handler)
    {
        Callback d;
        eventTable.TryGetValue(eventType, out d);
        eventTable[eventType] = d + handler;
    }

    public static void RemoveListener(string eventType, Callback handler)
    {
        Callback d;
        if (!eventTable.TryGetValue(eventType, out d)) return;
        d -= handler;
        if (d == null) eventTable.Remove(eventType); else eventTable[eventType] = d;
    }

    public static void Broadcast(string eventType)
    {
        Callback d;
        if (eventTable.TryGetValue(eventType, out d) && d != null) d();
    }
}
