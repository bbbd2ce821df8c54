using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts each test on a fresh engine with its own PlayerPrefs file and the example's scenes.
/// </summary>
public static class World
{
    public static string NewSaveFolder()
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString());
        return Application.persistentDataPath;
    }

    public static void Start(string scene = null)
    {
        NewSaveFolder();
        EngineLoop.Start();
        Scenes.Register();
        if (scene != null)
        {
            SceneManager.LoadScene(scene);
        }
    }

    public static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectsOfType<T>()[0];
    }
}
