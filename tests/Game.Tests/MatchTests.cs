/*
 * Plays a live match against the AI and checks it through the scene and the game state. The
 * constructor logs a stored player in and presses the versus-AI button, so every test starts two
 * seconds into a fresh match. Where a real turn would be slow, tests set the state directly: the
 * hand, action points, city owners and the timer. They then drive input through scripted press,
 * drag and wait steps and assert on the map, the local player, the match statistics, the stored
 * player record and the tracking events. Map and Local are read on each access, so they follow
 * whichever match is current.
 */
using System.Linq;
using GameSparks.Api;
using UnityEngine;
using Xunit;

/// <summary>
/// The match against the AI: map and hand, cards on cities, roads, the end of the match.
/// </summary>
public class MatchTests : World
{
    /// <summary>
    /// The stored record, kept so the end-of-match test can read the score, cards and rating
    /// written back to it.
    /// </summary>
    private readonly PlayerRecord bob;

    public MatchTests()
    {
        bob = ExistingPlayer("bob");
        Login("bob");
        Do("press VsAIButton", "wait 2");
    }

    private static GameMap Map
    {
        get { return GameStateManager.GetMap(); }
    }

    private static Player Local
    {
        get { return InputController.instance.localPlayerController.player; }
    }

    /// <summary>Puts a card into the first slot of the hand, as if it had been drawn.</summary>
    private static void Draw(int cardTypeID)
    {
        // Overwrites slot 0 and refills action points to the maximum, so the card can be played at
        // once whatever it costs; the short wait lets the hand view show the new card before a
        // test drags it.
        Local.Hand[0] = Mod.Instance.GetCardByID(cardTypeID);
        Local.ActionPoints = Mod.Instance.MaximumActionPoint;
        Do("wait 0.1");
    }

    [Fact]
    public void MapAndHandComeFromTheRoom()
    {
        MapConfig map = GameStateManager.instance.gameState.MapConfig;
        Assert.Contains(map.mapName, new[] { "Twin Rivers", "Crossroads" });
        Assert.Equal(1, Map.GetCities().First().OwnerID);
        Assert.Equal(2, Map.GetCities().Last().OwnerID);
        Assert.NotNull(Map.GetCities().First().Production);
        // At least one road must already be active for player 1 when the match opens.
        Assert.Contains(Map.GetConnections(), c => c.IsActiveForPlayer(1));
        Assert.Equal(5, Local.Hand.Count);
        Assert.Equal(5, Object.FindObjectsOfType<CardView>().Length);
        Assert.Equal("bob", TextOf("Player1Name"));
        // Action points regenerate over time, so one second later they must be higher.
        TrueSync.FP before = Local.ActionPoints;
        Do("wait 1");
        Assert.True(Local.ActionPoints > before);
    }

    [Fact]
    public void ProductionCardOnOwnCityMakesUnitsAndIsPaid()
    {
        City home = Map.GetCities().First();
        // Closing the roads keeps units in the city, and clearing production makes the card the
        // city's only production.
        home.DeactivateConnections();
        home.ApplyProduction(null);
        Draw(2);
        Do("drag HandCard(Clone)#1 " + home.name, "wait 0.1");

        Assert.Equal(2, home.Production.CardTypeID);
        // Even with regeneration during the 0.1 s wait, the total stays below the maximum minus 4,
        // so the card costs more than 4 points.
        Assert.True(Local.ActionPoints < Mod.Instance.MaximumActionPoint - 4);
        Assert.Equal(1, GameStateManager.instance.stats.usedCards[2]);
        // Production takes time: after 3.5 s a unit of class 2 must stand in the city.
        Do("wait 3.5");
        Assert.Contains(home.Stack.Units, u => u.UnitClass.ClassID == 2);
    }

    [Fact]
    public void UpgradesAndSpecialAttacksTakeEffect()
    {
        City home = Map.GetCities().First();
        City enemy = Map.GetCities().Last();

        Draw(12);
        Do("drag HandCard(Clone)#1 " + home.name);
        // Each card's effect is read straight after its drag. Card 12 raises the city's stack
        // limit to 5 over the mod's base and shows a Housing sprite; card 20 sets every road's
        // first segment to one more than the front-line limit.
        Assert.Equal(Mod.Instance.CityStackMaxSize + 5, home.MaxStackSize);
        Assert.Contains(home.GetComponentInChildren<CityView>().GetComponentsInChildren<SpriteRenderer>(), r => r.sprite != null && r.sprite.name == "Housing");

        Draw(20);
        Do("drag HandCard(Clone)#1 " + home.name);
        Assert.All(home.Connections, c => Assert.Equal(Mod.Instance.FrontLineStackMaxSize + 1, c.Segments[0].MaxMoveStackSize));

        Draw(31);
        // The 2 s wait comes before card 31, which must leave no unit alive in the enemy city,
        // remove its production and shake the camera.
        Do("wait 2", "drag HandCard(Clone)#1 " + enemy.name);
        Assert.DoesNotContain(enemy.Stack.Units, u => u.Alive);
        Assert.Null(enemy.Production);
        Assert.NotEqual(0, Camera.main.GetComponent<CameraShaker>().shakeAmount);

        Draw(33);
        TrueSync.FP hitpoints = enemy.Hitpoints;
        Do("drag HandCard(Clone)#1 " + enemy.name);
        Assert.True(enemy.Hitpoints < hitpoints);
        // Card 33 lowers the city's hitpoints; the usage counts show that each card was accepted
        // exactly once.
        Assert.Equal(1, GameStateManager.instance.stats.usedCards[33]);

        Draw(30);
        Do("drag HandCard(Clone)#1 " + enemy.name);
        Assert.Equal(1, GameStateManager.instance.stats.usedCards[30]);
    }

    [Fact]
    public void RoadsSendUnitsAndASwipeCutsThemBack()
    {
        City home = Map.GetCities().First();
        City neighbour = home.ConnectedCities[0];
        Connection road = home.GetConnectionToCity(neighbour.LocationID);
        // Closing the roads first means the drag below is what opens this one.
        home.DeactivateConnections();

        Do("wait 4", "drag " + home.name + " " + neighbour.name, "wait 2");
        Assert.True(road.IsActive(home.LocationID));
        Assert.NotEmpty(road.Units);

        Vector3 a = Camera.main.WorldToScreenPoint(home.transform.position);
        Vector3 b = Camera.main.WorldToScreenPoint(neighbour.transform.position);
        Vector3 middle = (a + b) / 2;
        // This is a perpendicular to a→b on screen, 60 pixels long. With a=(100,100) and
        // b=(300,100), (0,-200) normalised is (0,-1), and times 60 it is (0,-60). The swipe then
        // runs from (200,40) to (200,160), across the road's middle.
        Vector3 across = new Vector3(b.y - a.y, a.x - b.x, 0).normalized * 60;
        Vector3 from = middle + across;
        Vector3 to = middle - across;
        Do("drag " + (int)from.x + "," + (int)from.y + " " + (int)to.x + "," + (int)to.y, "wait 0.1");

        Assert.False(road.IsActive(home.LocationID));
        // After the cut, every unit on the road heads to one of its two end cities, and at least
        // one returns home.
        Assert.All(road.Units, u => Assert.True(u.Target == home.Stack || u.Target == neighbour.Stack));
        Assert.Contains(road.Units, u => u.Target == home.Stack);
    }

    [Fact]
    public void WinningEndsTheMatchWithScoreGiftsAndTracking()
    {
        // Giving player 1 every neutral city and running the timer down to 0.1 s ends the match
        // within the next second with player 1 ahead.
        foreach (City city in Map.GetCities().Where(c => c.OwnerID == 0))
        {
            city.OwnerID = 1;
        }
        GameStateManager.instance.timeLeft = 0.1f;
        Do("wait 1");

        Assert.Equal("Victory", TextOf("ResultText"));
        Assert.Equal(2, Object.FindObjectsOfType<GiftCardRotater>().Length);
        // The win adds two gift cards to the stored inventory, counts one win and raises the 1400
        // rating. It also sets victory points to the number of cities player 1 holds.
        Assert.Equal(Mod.Instance.InitialCardInventory.Count + 2, bob.Cards.Count);
        Assert.Equal(1, bob.Win);
        Assert.True(bob.Elo > 1400);
        Assert.Equal(Map.GetCities().Count(c => c.OwnerID == 1), bob.VictoryPoints);
        // One match event and one frames-per-second event reach the tracking server.
        Assert.Single(TrackingServer.Find("e2data-match", "AI"));
        Assert.Single(TrackingServer.Find("e2data-performance", "fps"));

        Do("press ResultButton", "wait 1");
        Assert.True(Find("ArenaPanel").activeInHierarchy);
    }

    [Fact]
    public void TheAiOpensRoadsAndPlaysProductionCards()
    {
        // the second match of a run: the game scene and its maps were loaded once before
        Do("wait 30");
        // Setting the time left to 0.1 s ends the first match; the result button returns to the
        // menu, and versus-AI starts the second.
        GameStateManager.instance.timeLeft = 0.1f;
        Do("wait 1", "press ResultButton", "wait 1", "press VsAIButton", "wait 2");
        ActionsController ai = InputController.instance.opponentPlayerController;
        Assert.IsType<AiActionsController>(ai);
        // After 30 s of play the AI must have opened a road and must hold more than six units.
        Do("wait 30");
        Assert.Contains(Map.GetConnections(), c => c.IsActiveForPlayer(ai.PlayerID));
        Assert.True(Map.Units.Count(u => u.OwnerID == ai.PlayerID) > 6);
    }
}
