using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: what the Unity engine did for the game. It builds the menu scene, then runs the host
/// loop, which carries out the commands typed on standard input until the input ends.
/// </summary>
public static class Program
{
    public const string MenuScene = "Menu";
    public const string GameScene = "CoW MAX/Scenes/Game";

    private static bool registered;

    public static void Main()
    {
        Start();
        Host.Run(Console.In);
    }

    /// <summary>Hooks the scene builders to scene loading and loads the menu scene.</summary>
    public static void Start()
    {
        if (!registered)
        {
            registered = true;
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                if (scene.name == GameScene)
                {
                    GameSceneBuilder.Load();
                }
                else
                {
                    MenuSceneBuilder.Load();
                }
            };
        }
        Engine.LoadSceneNow(MenuScene);
    }
}
