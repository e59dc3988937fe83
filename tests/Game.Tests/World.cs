using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh world for each test: the engine, the stand-in servers and PlayerPrefs reset, the menu
/// scene built by the start, driven by the typed commands of the host.
/// </summary>
public abstract class World
{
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
        return go == null ? null : go.GetComponent<UnityEngine.UI.Text>().text;
    }

    protected static void Register(string user, string password = "secret")
    {
        Do("fill UserNameInput " + user, "fill PasswordInput " + password, "press RegisterButton", "wait 1");
    }
}
