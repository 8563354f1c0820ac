// Drives the game as the host does: a fresh engine, the first scene, a login, action lines, frames.
using KBEngine;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
    public static void Start(string account)
    {
        // Engine, server, saved prefs and random seed are all reset, so every test starts alike.
        EngineLoop.Reset();
        Server.Reset();
        PlayerPrefs.DeleteAll();
        Random.InitState(1);
        Program.Start(account);
    }

    public static string Show(string path) { return string.Join("\n", Program.Texts(path)); }
}
