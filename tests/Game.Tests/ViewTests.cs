/*
 * Checks the in-game views against the model during an AI match; the constructor starts the match
 * and waits two seconds before each test. Texts, colours and fill amounts are compared with the
 * player, city and road state they display. A city drag is stepped one frame at a time to catch
 * the highlight in the middle of the gesture. Two special attacks check that their effect object
 * comes from a pool.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The in-game views: top bar, energy bar, cards, cities, roads, units and pooled effects.
/// </summary>
public class ViewTests : World
{
    public ViewTests()
    {
        ExistingPlayer("eve");
        Login("eve");
        Do("press VsAIButton", "wait 2");
    }

    [Fact]
    public void TopBarEnergyAndCardsShowThePlayersState()
    {
        Player local = InputController.instance.localPlayerController.player;
        Assert.Equal("eve", TextOf("Player1Name"));
        Assert.Equal("Sergeant Enpeacee", TextOf("Player2Name"));
        // Two seconds in, the timer reads 2:58.
        Assert.Equal("2:58", TextOf("Timer"));
        Assert.Equal(local.Color, Find("Player1Name").GetComponent<Text>().color);
        Assert.Equal(((int)local.ActionPoints).ToString(), TextOf("EnergyText"));
        // The energy bar fills by action points over the maximum. At zero points, the cost shadow
        // covers nearly all of a card.
        Assert.Equal((local.ActionPoints / Mod.Instance.MaximumActionPoint).AsFloat(), Find("EnergyFill").GetComponent<Image>().fillAmount, 3);

        local.ActionPoints = 0;
        Do("wait 0.1");
        Assert.True(Find("CostShadow").GetComponent<Image>().fillAmount > 0.9f);
    }

    [Fact]
    public void CityAndRoadViewsFollowTheMap()
    {
        City home = GameStateManager.GetMap().GetCities().First();
        City neighbour = home.ConnectedCities[0];
        CityView view = home.GetComponentInChildren<CityView>();
        Assert.Equal(home.Stack.NumUnits() + "/" + home.MaxStackSize, view.GetComponentInChildren<Text>().text);
        Image hp = view.transform.Cast<Transform>().First(t => t.name == "HPBar").GetComponent<Image>();
        Assert.Equal((home.Hitpoints / home.MaxHitpoints).AsFloat(), hp.fillAmount, 2);
        Assert.Equal(home.Owner.Color, hp.color);

        // Runs the drag script by hand: the first step begins the drag, and one frame later the
        // neighbour is highlighted and the far city is not. The loop then plays out the rest frame
        // by frame.
        IEnumerator<bool> drag = Host.Execute("drag " + home.name + " " + neighbour.name).GetEnumerator();
        drag.MoveNext();
        Engine.Frame();
        Assert.True(InputController.instance.IsHighlighted(neighbour));
        Assert.False(InputController.instance.IsHighlighted(GameStateManager.GetMap().GetCities().Last()));
        while (drag.MoveNext())
        {
            Engine.Frame();
        }
        Do("wait 1");

        Connection road = home.GetConnectionToCity(neighbour.LocationID);
        ConnectionView roadView = Object.FindObjectsOfType<ConnectionView>().First(v => v.GetComponentsInChildren<SegmentView>().First().connectionID == road.ConnectionID);
        // The road segment at home's end is index 0 when home is city A, otherwise the last one.
        // It must take home's colour and an active road sprite.
        SpriteRenderer first = roadView.GetComponentsInChildren<SpriteRenderer>()[road.GetCityA() == home ? 0 : road.Segments.Length - 1];
        Assert.Equal(home.Owner.Color, first.color);
        Assert.StartsWith("RoadActive", first.sprite.name);

        for (int i = 0; i < 12; i++)
        {
            // Twelve units are added and the roads closed so none leave; the city label must then
            // end in Full.
            home.Stack.AddUnit(new Unit(Mod.Instance.GetUnitClass(1), home.OwnerID, home.Stack, home.Stack, 1));
        }
        home.DeactivateConnections();
        Do("wait 0.1");
        Assert.EndsWith("Full", view.GetComponentInChildren<Text>().text);
    }

    [Fact]
    public void UnitViewsWalkAndEffectsComeFromThePool()
    {
        City home = GameStateManager.GetMap().GetCities().First();
        Do("wait 4", "drag " + home.name + " " + home.ConnectedCities[0].name, "wait 2");
        Unit marching = GameStateManager.GetMap().Units.First(u => u.IsOnConnection);
        Animator animator = marching.UnitView.GetComponent<Animator>();
        // A unit on the road is either walking or shooting.
        Assert.True(animator.GetBool("walk") || animator.GetBool("shoot"));

        City enemy = GameStateManager.GetMap().GetCities().Last();
        Player local = InputController.instance.localPlayerController.player;
        for (int shot = 0; shot < 2; shot++)
        {
            local.Hand[0] = Mod.Instance.GetCardByID(30);
            local.ActionPoints = Mod.Instance.MaximumActionPoint;
            Do("wait 0.1", "drag HandCard(Clone)#1 " + enemy.name, "wait 2");
        }
        // Two special attacks, two seconds apart, leave only one effect object in the scene.
        Assert.Single(Engine.SceneObjects(), go => go.name == "SpecialAttackEffect(Clone)");
    }
}
