/*
 * Checks what the game reports outside plain play: TrackingServer documents for login, crafting, a
 * deferred app link and the session, the daily reminder, and debug keys that work only in a
 * development build. Most tests log bob in through LoggedIn and read results from TrackingServer,
 * NotificationController, the Analytics events or his record. Each test that sets an environment
 * variable clears it in finally, and the debug-key test that never sets it depends on that.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using GameSparks.Api;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>Tracking, notifications, debug keys and quitting, around the menu and the match.</summary>
public class AroundTests : World
{
    /// <summary>
    /// Adds the given card type IDs to bob's server record before login and returns the record for
    /// later checks.
    /// </summary>
    private static PlayerRecord LoggedIn(params int[] cards)
    {
        PlayerRecord bob = ExistingPlayer("bob");
        bob.Cards.AddRange(cards);
        Login("bob");
        return bob;
    }

    /// <summary>
    /// Assert.Single fails on zero or several documents, so each use also proves the event was
    /// posted only once.
    /// </summary>
    private static JObject Only(string index, string type)
    {
        return Assert.Single(TrackingServer.Find(index, type));
    }

    [Fact]
    public void LoginIsTrackedAsActivity()
    {
        PlayerRecord bob = LoggedIn();

        Assert.Equal(bob.UserId, (string)Only("e2data-activity", "login")["playerID"]);
    }

    [Fact]
    public void StartingACraftIsTracked()
    {
        // Three type-30 cards cover the Nuke recipe, which needs three Sabotage (see
        // CraftingTests) and yields card type 31.
        PlayerRecord bob = LoggedIn(Enumerable.Repeat(1, 15).Concat(new[] { 30, 30, 30 }).ToArray());

        Do("press CraftingToggle", "press RecipeDetailsButton#1", "press StartCraftingButton", "wait 0.5");

        JObject craft = Only("e2data-crafting", "crafting");
        Assert.Equal(bob.UserId, (string)craft["playerID"]);
        Assert.Equal(1, (int)craft["recipeID"]);
        Assert.Equal(31, (int)craft["cardTypeID"]);
    }

    [Fact]
    public void AFacebookDeferredAppLinkIsTrackedOnceAtLogin()
    {
        Environment.SetEnvironmentVariable("FB_DEFERRED_APP_LINK", "ww2blitz://playnow?r=5&placement=feed&c=9");
        try
        {
            // The game restarts after the variable is set, so this start runs with the link
            // present.
            Engine.Reset();
            Program.Start();
            Host.Frames(2);
            PlayerRecord bob = LoggedIn();

            JObject install = Only("e2data-marketing", "install");
            Assert.Equal(bob.UserId, (string)install["playerID"]);
            Assert.Equal(5, (int)install["r"]);
            Assert.Equal("feed", (string)install["placement"]);
            Assert.Equal(9, (int)install["c"]);

            // Logging in again in the same run must not post a second install document.
            Do("press LogoutButton", "wait 1");
            Login("bob");
            Only("e2data-marketing", "install");
        }
        finally
        {
            Environment.SetEnvironmentVariable("FB_DEFERRED_APP_LINK", null);
        }
    }

    [Fact]
    public void LoginSchedulesTheDailyReminder()
    {
        LoggedIn();

        // The third item is the delay in milliseconds: 86400000 ms is 24 hours.
        Assert.Equal(("Your army needs you", "Your army is ready for the next battle", 86400000L), NotificationController.Instance.Scheduled[1]);
    }

    [Fact]
    public void DebugKeysWithSpacePostStatisticsAddCardsAndSendAnAnalyticsEvent()
    {
        Environment.SetEnvironmentVariable("UNITY_DEVELOPMENT_BUILD", "1");
        try
        {
            PlayerRecord bob = LoggedIn(2, 2, 2);

            Do("keys Space A", "keys Space N", "keys Space M", "wait 0.5");

            JObject match = Only("e2data-balancing", "match");
            Assert.Equal(bob.UserId, (string)match["playerID"]);
            Assert.Equal(1, (int)match["used_1"]);
            Assert.Equal(100, bob.Cards.Count(c => c == 1));
            Assert.Equal(100, Assert.Single(UnityEngine.Analytics.Analytics.Events, e => e.name == "gameOver").data["coins"]);
        }
        finally
        {
            Environment.SetEnvironmentVariable("UNITY_DEVELOPMENT_BUILD", null);
        }
    }

    [Fact]
    public void DebugKeysDoNothingWithoutSpaceOrOutsideADevelopmentBuild()
    {
        PlayerRecord bob = LoggedIn(2, 2, 2);

        // The first round lacks Space. The second has Space but no development build, because this
        // test never sets UNITY_DEVELOPMENT_BUILD.
        Do("keys A", "keys N", "keys M", "wait 0.5");
        Do("keys Space A", "keys Space N", "keys Space M", "wait 0.5");

        Assert.Empty(TrackingServer.Find("e2data-balancing", "match"));
        Assert.DoesNotContain(1, bob.Cards);
        Assert.Empty(UnityEngine.Analytics.Analytics.Events);
    }

    [Fact]
    public void PausingTheProgramTracksTheSessionAndEndsIt()
    {
        // The game runs as a separate process because pause is expected to end the whole program.
        // Commands go in through standard input.
        ProcessStartInfo start = new ProcessStartInfo("dotnet", "Game.dll")
        {
            WorkingDirectory = AppContext.BaseDirectory,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false
        };
        start.Environment["UNITY_LOG"] = "1";
        // The child's environment starts as a copy of this process's environment, so the link
        // variable is removed explicitly.
        start.Environment.Remove("FB_DEFERRED_APP_LINK");
        StringBuilder log = new StringBuilder();
        using Process game = Process.Start(start);
        // The handlers run on other threads, so every append and the final read take the lock.
        game.OutputDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
        game.ErrorDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
        game.BeginOutputReadLine();
        game.BeginErrorReadLine();
        try
        {
            foreach (string command in new[] { "wait 1", "pause" })
            {
                game.StandardInput.WriteLine(command);
            }
            game.StandardInput.Flush();

            // The timeout fails the test if pause leaves the program running after 20 s. The call
            // without a timeout then waits until the redirected output is fully read.
            Assert.True(game.WaitForExit(20000), "the program still runs after pause");
            game.WaitForExit();
            string text;
            lock (log) text = log.ToString();
            // This text is the start of TrackingServer's reply to an e2data-session post, found in
            // the child's output.
            Assert.Contains("\"_index\":\"e2data-session\"", text);
        }
        finally
        {
            if (!game.HasExited)
            {
                game.Kill();
            }
        }
    }
}
