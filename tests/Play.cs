// Drives the game as the start does: its scenes, the player's actions, and the scene's objects by name.
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    /// <summary>
    /// Runs once before any member is used, so scenes are registered before a level boots.
    /// </summary>
    static Play()
    {
        Scenes.Register();
    }

    /// <summary>A clean state: no saved progress, no network role, the level loaded and its first frame run.</summary>
    public static void Load(string level)
    {
        // Cleared before booting, so the first frame sees no role or saved progress.
        Network.Disconnect();
        PlayerPrefs.DeleteAll();
        Reload(level);
    }

    /// <summary>The level loaded again, saved progress kept, and its first frame run.</summary>
    public static void Reload(string level)
    {
        Host.Boot(level);
        Host.Step();
    }

    /// <summary>The player's actions, as the start reads them.</summary>
    public static void Act(params string[] lines)
    {
        foreach (var line in lines)
        {
            Program.Act(line);
        }
    }

    public static GameObject Find(string name)
    {
        // Only active objects are searched; among duplicate names the first found wins, and an
        // unknown name gives null.
        return Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(o => o.name == name);
    }

    public static T Get<T>(string name) where T : Component
    {
        return Find(name).GetComponent<T>();
    }
}
