/*
 * Plays the tutorial maps in the live game. A new registration starts the first map, and a stored
 * record with TutorialNextStep set to 2 starts on the second. Continue waits three seconds for the
 * speech bubble to finish typing before pressing, because the button is absent while text is still
 * typing. A step advances only when its matching action is done. A won map reports a step to the
 * tracking server, adds gift cards, stores the next step and loads the next map; the last map
 * instead marks the tutorial finished and returns to the menu.
 */
using System.Linq;
using GameSparks.Api;
using UnityEngine;
using Xunit;

/// <summary>
/// The tutorial: texts typed out, continue button, hand pointer, steps done by the matching command,
/// gifts, the next map, the status on the server, a lost map restarting, the last one ending it.
/// </summary>
public class TutorialTests : World
{
    private static void Continue()
    {
        Do("wait 3", "press ContinueButton");
    }

    private static City CityNamed(string name)
    {
        return GameStateManager.GetMap().GetCities().First(c => c.name == name);
    }

    /// <summary>A swipe across the road from T2A to T2B, at its middle.</summary>
    private static void SwipeAcrossTheFirstRoad()
    {
        Vector3 a = Camera.main.WorldToScreenPoint(CityNamed("T2A").transform.position);
        Vector3 b = Camera.main.WorldToScreenPoint(CityNamed("T2B").transform.position);
        // Drags vertically from y 480 to y 600 at the midpoint of the two cities' horizontal
        // screen positions, so it cuts the road only if the road passes through that band there.
        int x = (int)((a.x + b.x) / 2);
        Do("drag " + x + ",480 " + x + ",600", "wait 0.5");
    }

    [Fact]
    public void FirstMapIsPlayedStepByStepAndLeadsToTheNext()
    {
        Register("ann");
        Assert.Equal("Welcome, commander!", TextOf("SpeechBubble"));
        // The match starts paused while the first text is shown.
        Assert.True(GameStateManager.instance.IsPaused);
        Do("press ContinueButton", "wait 0.3");
        string typing = TextOf("SpeechBubble");
        // 0.3 s after continuing, the next text is only partly typed out.
        Assert.True(typing.Length > 0 && typing.Length < "Drag an infantry card onto your city to raise troops.".Length);
        Assert.Null(Find("ContinueButton"));
        Continue();
        Assert.False(GameStateManager.instance.IsPaused);
        Assert.True(Find("TutorialPanel").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("tutorial_handpointer_fadeinout"));

        // Dropping the card on T1B leaves the instruction in place; only T1A completes the step.
        Do("drag HandCard(Clone)#1 T1B", "wait 0.5");
        Assert.Equal("Drag an infantry card onto your city to raise troops.", TextOf("SpeechBubble"));
        Do("drag HandCard(Clone)#1 T1A", "wait 0.5");
        Assert.StartsWith("Well done", TextOf("SpeechBubble"));
        Continue();
        Continue();
        Do("drag T1A T1B", "wait 0.5");
        Assert.StartsWith("Your troops", TextOf("SpeechBubble"));
        Continue();
        // A minute of play with the road open must win the map.
        Do("wait 60");

        Assert.Equal("Victory", TextOf("ResultText"));
        PlayerRecord ann = GameSparksServer.Instance.FindPlayerByName("ann");
        Newtonsoft.Json.Linq.JObject step = Assert.Single(TrackingServer.Find("e2data-tutorial", "step"));
        Assert.Equal(ann.UserId, (string)step["playerID"]);
        Assert.Equal("Basic Training", (string)step["map"]);
        // Success is sent as the text "True".
        Assert.Equal("True", (string)step["success"]);
        Assert.NotNull(Assert.Single(TrackingServer.Find("e2data-performance", "fps"))["avgFPS"]);
        Assert.Contains(2, ann.Cards);
        Do("press ResultButton", "wait 0.5");
        Assert.Equal("Cutting Roads", GameStateManager.instance.gameState.MapConfig.mapName);
        Assert.Equal(2, ann.TutorialNextStep);
        // After the first map the stored next step is 2, the second map is loaded, and the
        // tutorial is not yet marked finished.
        Assert.Equal(0, ann.TutorialHasFinished);
    }

    [Fact]
    public void LastMapCutsRoadsUnlocksACardAndReturnsToTheMenu()
    {
        PlayerRecord cid = ExistingPlayer("cid", tutorialDone: false);
        cid.TutorialNextStep = 2;
        Login("cid");
        Assert.Equal("Cutting Roads", GameStateManager.instance.gameState.MapConfig.mapName);
        Connection road = CityNamed("T2A").GetConnectionToCity(2);
        Assert.True(road.IsActive(1));
        Continue();
        Continue();

        SwipeAcrossTheFirstRoad();
        Assert.False(road.IsActive(1));
        Continue();

        // Cutting the road completes the step and adds card 20 to the hand.
        Assert.Contains(InputController.instance.localPlayerController.player.Hand, c => c.CardTypeID == 20);
        Continue();
        Continue();
        // Hand slot 6 holds the new card. Played on T2A, it widens the road's first segment to one
        // more than the front-line limit.
        Do("drag HandCard(Clone)#6 T2A", "wait 0.5");
        Assert.Equal(Mod.Instance.FrontLineStackMaxSize + 1, road.Segments[0].MaxMoveStackSize);
        Continue();
        Continue();
        Do("drag T2A T2B", "wait 90");
        // Handing T2C to player 1 after 90 s of play finishes the map.
        CityNamed("T2C").OwnerID = 1;
        Do("wait 1");

        Assert.Equal("Victory", TextOf("ResultText"));
        Do("press ResultButton", "wait 1");
        Assert.Equal(1, cid.TutorialHasFinished);
        Assert.NotNull(Find("FindOpponentButton"));
    }

    [Fact]
    public void AStepDoneBeforeItsPrerequisitesLetsTheNextStepPlayOnce()
    {
        PlayerRecord cid = ExistingPlayer("cid", tutorialDone: false);
        cid.TutorialNextStep = 2;
        Login("cid");
        // Makes step 0 also wait for player 1 to own city 3, so the road cut below can happen
        // before its step is reached.
        TutorialPrerequisite late = new TutorialPrerequisite { type = TutorialPrerequisite.Type.OWNS_CITY, playerID = 1, cityID = 3 };
        GameStateManager.instance.gameState.MapConfig.TutorialConfig.TutorialSteps[0].prerequisites = new System.Collections.Generic.List<TutorialPrerequisite> { late };
        TutorialController.Instance.OnTutorialEnded();
        Do("wait 0.5", "drag T2A T2B", "wait 0.5");

        SwipeAcrossTheFirstRoad();
        // Doing the cut early still gives card 20 exactly once, and the highway text follows after
        // the next continue.
        Assert.Single(InputController.instance.localPlayerController.player.Hand, c => c.CardTypeID == 20);
        Continue();
        Do("wait 3");
        Assert.Equal("Here is a new card: a highway widens the roads of a city.", TextOf("SpeechBubble"));
    }

    [Fact]
    public void ALostMapStartsAgain()
    {
        Register("dan");
        Continue();
        Continue();
        // Giving T1A to player 2 loses the map. The result button then reloads the same map with
        // T1A back with player 1 and the match not over.
        CityNamed("T1A").OwnerID = 2;
        Do("wait 0.5");
        Assert.Equal("Defeat", TextOf("ResultText"));
        Do("press ResultButton", "wait 0.5");
        Assert.Equal("Basic Training", GameStateManager.instance.gameState.MapConfig.mapName);
        Assert.Equal(1, CityNamed("T1A").OwnerID);
        Assert.False(GameStateManager.instance.gameOver);
    }
}
