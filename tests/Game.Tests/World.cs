using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh world for each test: the engine, the stand-in servers and PlayerPrefs reset, the menu
/// scene built by the start, driven by the typed commands of the host.
/// </summary>
public abstract class World
{
    /// <summary>
    /// The engine is reset before the start so no scene, server or PlayerPrefs state leaks from a
    /// previous test. Two frames let the menu scene build.
    /// </summary>
    protected World()
    {
        Engine.Reset();
        Program.Start();
        Host.Frames(2);
    }

    protected static void Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            Host.Do(command);
        }
    }

    protected static GameObject Find(string name)
    {
        return Host.Find(name);
    }

    protected static string TextOf(string name)
    {
        GameObject go = Host.Find(name);
        // Returns null when no object has that name, so tests can check absence through the text.
        return go == null ? null : go.GetComponent<UnityEngine.UI.Text>().text;
    }

    /// <summary>An account made earlier (through the server's client API), signed out again.</summary>
    protected static GameSparks.Api.PlayerRecord ExistingPlayer(string user, bool tutorialDone = true, string password = "secret")
    {
        new GameSparks.Api.Requests.RegistrationRequest().SetUserName(user).SetDisplayName(user).SetPassword(password).Send(response => { });
        // Resetting the client signs the new account out, so each test logs in through the menu.
        GameSparks.Core.GS.Reset();
        GameSparks.Api.PlayerRecord record = GameSparks.Api.GameSparksServer.Instance.FindPlayerByName(user);
        // Sets whether login leads into the tutorial (0) or the menu (1).
        record.TutorialHasFinished = tutorialDone ? 1 : 0;
        return record;
    }

    protected static void Login(string user, string password = "secret")
    {
        Do("fill UserNameInput " + user, "fill PasswordInput " + password, "press LoginButton", "wait 1");
    }

    protected static void Register(string user, string password = "secret")
    {
        Do("fill UserNameInput " + user, "fill PasswordInput " + password, "press RegisterButton", "wait 1");
    }
}
