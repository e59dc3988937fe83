/*
 * Checks the menu's ways into a match: searching for an opponent, cancelling a search, the
 * tournament room, versus AI, a small deck and the tutorial button. Every scene load is recorded
 * by name through the scene manager's sceneLoaded event. The handler is subscribed in the
 * constructor, before any login, and removed in Dispose so handlers from earlier tests stop
 * collecting. InGame is true when the latest load is the game scene. LoggedIn sets the rating
 * before login, so the searched opponent can be compared with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine.SceneManagement;
using Xunit;

public class MatchmakingTests : World, IDisposable
{
    private readonly List<string> loaded = new List<string>();

    public MatchmakingTests()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    public void Dispose()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        loaded.Add(scene.name);
    }

    private bool InGame
    {
        get { return loaded.LastOrDefault() == Program.GameScene; }
    }

    private static string MapName
    {
        get { return GameStateManager.instance.gameState.MapConfig.mapName; }
    }

    private static AiActionsController Opponent
    {
        // The as cast yields null when the opponent is not AI-driven, which the NotNull checks
        // rely on.
        get { return InputController.instance.opponentPlayerController as AiActionsController; }
    }

    private static void LoggedIn(int elo = 1400)
    {
        ExistingPlayer("bob").Elo = elo;
        Login("bob");
    }

    [Fact]
    public void FindOpponentSearchesThenStartsAMatchAgainstANamedAiOfThePlayersLevel()
    {
        LoggedIn(1460);

        Do("press FindOpponentButton", "wait 0.1");

        Assert.NotNull(Find("SearchingOpponentPanel"));
        // OpponentCountDown shows elapsed seconds: 0 just after the press here, and 29 or 30 after
        // the tournament test's 30 s wait.
        Assert.Equal("0", TextOf("OpponentCountDown"));
        Assert.Matches("^[3-6]s$", TextOf("OpponentEstimate"));

        // Within ten seconds the search must end in an AI match. That opponent takes a name from
        // the mod's aiNameList and the player's own rating, 1460.
        Do("wait 10");

        Assert.True(InGame);
        Assert.Contains(MapName, new[] { "Twin Rivers", "Crossroads" });
        Assert.NotNull(Opponent);
        Assert.Contains(Opponent.player.Name, JObject.Parse(Build.Data("mod.json"))["aiNameList"].Values<string>());
        Assert.Equal(Opponent.player.Name, TextOf("Player2Name"));
        Assert.Equal(1460, Opponent.ELO);
    }

    [Fact]
    public void ACancelledSearchStaysInTheMenuAndANewOneStillEndsInAnAiMatch()
    {
        LoggedIn();
        // The 12 s wait after cancelling is longer than the search above needed to start a match,
        // so a late start would show up as InGame.
        Do("press FindOpponentButton", "wait 0.1", "press CancelSearchButton", "wait 12");

        Assert.False(InGame);
        Assert.Null(Find("SearchingOpponentPanel"));
        Assert.Null(PhotonNetwork.room);

        // A second search must still end in an AI match within 11 s.
        Do("press FindOpponentButton", "wait 11");

        Assert.True(InGame);
        Assert.NotNull(Opponent);
    }

    [Fact]
    public void TournamentRoomWaitsForTheSecondPlayerUntilCancelled()
    {
        LoggedIn();

        Do("press TournamentButton", "wait 30");

        Assert.False(InGame);
        Assert.NotNull(Find("SearchingOpponentPanel"));
        Assert.InRange(int.Parse(TextOf("OpponentCountDown")), 29, 30);
        // The tournament joins a room named "tournament" and keeps waiting, so no match starts
        // within 30 s.
        Assert.Equal("tournament", PhotonNetwork.room.Name);

        Do("press CancelSearchButton", "wait 12");

        Assert.False(InGame);
        Assert.Null(Find("SearchingOpponentPanel"));
        Assert.NotNull(Find("FindOpponentButton"));
    }

    [Fact]
    public void VersusAiStartsAnArenaMatchAgainstTheMapsAi()
    {
        LoggedIn();

        Do("press VsAIButton", "wait 1");

        Assert.True(InGame);
        Assert.Contains(MapName, new[] { "Twin Rivers", "Crossroads" });
        Assert.Equal("Sergeant Enpeacee", Opponent.player.Name);
        Assert.Equal("Sergeant Enpeacee", TextOf("Player2Name"));
    }

    [Fact]
    public void AMatchWithFewCardsDealsOnlyThoseAndAWinGivesTheFirstGifts()
    {
        GameSparks.Api.PlayerRecord eve = ExistingPlayer("eve");
        // The player owns and decks only three cards, so the hand holds three and has no empty
        // slot.
        eve.Cards.AddRange(new[] { 1, 1, 2 });
        eve.Deck.AddRange(new[] { 1, 1, 2 });
        Login("eve");

        Do("press VsAIButton", "wait 1");
        Assert.Equal(3, InputController.instance.localPlayerController.player.Hand.Count);
        Assert.DoesNotContain(null, InputController.instance.localPlayerController.player.Hand);

        foreach (City city in GameStateManager.GetMap().GetCities().Where(c => c.OwnerID == 0))
        {
            city.OwnerID = 1;
        }
        GameStateManager.instance.timeLeft = 0.1f;
        Do("wait 1");
        Assert.Equal("Victory", TextOf("ResultText"));
        // The first win adds cards 2 and 3 to the 1, 1, 2 owned before.
        Assert.Equal(new[] { 1, 1, 2, 2, 3 }, eve.Cards.OrderBy(c => c));
    }

    [Fact]
    public void TutorialButtonLoadsTheFirstTutorialMap()
    {
        LoggedIn();

        Do("press TutorialButton", "wait 1");

        Assert.True(InGame);
        Assert.Equal("Basic Training", MapName);
        Assert.True(TutorialController.Instance.TutorialEnabled);
        Assert.Equal("Drill Sergeant", TextOf("Player2Name"));
    }
}
