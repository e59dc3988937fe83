/*
 * Exercises the match rules directly on the game objects rather than through input. The
 * constructor starts an AI match and pauses the game, so nothing moves or fights between a test's
 * steps. It also picks the first city, its first neighbour and the road between them, and clears
 * that city's production. NewUnit builds a unit of a class for an owner, places it in a stack and
 * asserts that the stack accepted it. Tests then call targeting, attacks, card commands and AI
 * valuations one at a time and check each result.
 */
using System.Collections.Generic;
using System.Linq;
using TrueSync;
using Xunit;

/// <summary>
/// The match rules: stacks, targets, fights, card commands and the AI's values.
/// </summary>
public class RulesTests : World
{
    private readonly City home;
    private readonly City neighbour;
    private readonly Connection road;

    public RulesTests()
    {
        ExistingPlayer("fay");
        Login("fay");
        Do("press VsAIButton", "wait 1");
        GameStateManager.instance.IsPaused = true;
        home = GameStateManager.GetMap().GetCities().First();
        neighbour = home.ConnectedCities[0];
        road = home.GetConnectionToCity(neighbour.LocationID);
        home.ApplyProduction(null);
    }

    private static Unit NewUnit(int classID, int owner, UnitStack stack, UnitStack target = null)
    {
        // Without a target the unit aims at its own stack.
        Unit unit = new Unit(Mod.Instance.GetUnitClass(classID), owner, stack, target ?? stack, 1);
        Assert.True(stack.AddUnit(unit));
        return unit;
    }

    [Fact]
    public void StacksHoldOnePlayersUnitsUpToTheirSize()
    {
        Segment segment = road.NearestSegment(home.LocationID);
        Unit unit = NewUnit(1, 1, home.Stack);
        Assert.True(segment.AddUnit(unit));
        Assert.Same(segment, unit.Stack);
        Assert.DoesNotContain(unit, home.Stack.Units);
        // The segment is full after one unit, so a second one is refused.
        Assert.True(segment.IsFull());
        Assert.False(segment.AddUnit(new Unit(Mod.Instance.GetUnitClass(1), 1, home.Stack, home.Stack, 1)));

        Segment next = road.Segments[1];
        NewUnit(1, 2, next);
        // A segment holding another player's unit is an enemy of its neighbour segment and of the
        // city, and it refuses player 1's unit.
        Assert.True(segment.IsEnemiesWith(next));
        Assert.False(next.AddUnit(new Unit(Mod.Instance.GetUnitClass(1), 1, home.Stack, home.Stack, 1)));
        Assert.True(next.IsEnemiesWith(home.Stack));

        // Fills the city up to MaxStackSize from however many units it already holds.
        for (int i = home.Stack.NumUnits(); i < home.MaxStackSize; i++)
        {
            NewUnit(1, 1, home.Stack);
        }
        Assert.True(home.IsFull());
        Assert.False(home.Stack.AddUnit(new Unit(Mod.Instance.GetUnitClass(1), 1, home.Stack, home.Stack, 1)));
    }

    [Fact]
    public void UnitsLeaveByTheNearestSegmentAttackBlockersAndDefend()
    {
        Unit unit = NewUnit(1, 1, home.Stack, neighbour.Stack);
        unit.UpdateTargets();
        // A unit aiming at the neighbour takes the segment nearest home as its next move.
        Assert.Same(road.NearestSegment(home.LocationID), unit.MovementTarget);

        Unit enemy = NewUnit(1, 2, road.NearestSegment(home.LocationID));
        unit.UpdateTargets();
        Assert.Same(enemy.Stack, unit.AttackTarget);
        // With an enemy on that segment, the unit attacks it instead of moving.
        Assert.Null(unit.MovementTarget);

        Unit defender = NewUnit(1, 1, home.Stack);
        List<UnitStack> around = home.Stack.GetEnemyUnitsAround();
        Assert.Equal(new[] { enemy.Stack }, around);
        // A defender assigned the only enemy stack around the city attacks that stack.
        defender.AssignDefenseTarget(around[0]);
        defender.UpdateTargets();
        Assert.Same(enemy.Stack, defender.AttackTarget);
    }

    [Fact]
    public void FightsUseDamageModifiersAndEmptyCitiesAreTaken()
    {
        Unit infantry = NewUnit(1, 1, road.Segments[0], neighbour.Stack);
        Unit artillery = NewUnit(3, 2, road.Segments[1], home.Stack);
        infantry.UpdateTargets();
        infantry.Attack(1);
        // Infantry against artillery deals 1.5 times its class damage, compared to three decimal
        // places.
        FP expected = Mod.Instance.GetUnitClass(1).Damage * 1.5;
        Assert.Equal((double)(artillery.HitPoints - expected), (double)artillery.CurrentHitPoints, 3);

        neighbour.OwnerID = 2;
        Unit attacker = NewUnit(2, 1, road.NearestSegment(neighbour.LocationID), neighbour.Stack);
        attacker.UpdateTargets();
        Assert.Same(neighbour.Stack, attacker.AttackTarget);
        int captures = GameStateManager.instance.stats.cityCaptures;
        // Up to 100 attacks on the undefended city must take it for player 1 and add one capture
        // to the match stats.
        for (int i = 0; i < 100 && neighbour.OwnerID == 2; i++)
        {
            attacker.Attack(1);
        }
        Assert.Equal(1, neighbour.OwnerID);
        Assert.Equal(captures + 1, GameStateManager.instance.stats.cityCaptures);
    }

    [Fact]
    public void CardCommandsNeedTheCardActionPointsAndAnOwnCity()
    {
        Player local = InputController.instance.localPlayerController.player;
        City enemy = GameStateManager.GetMap().GetCities().Last();
        local.Hand = new List<Card> { Mod.Instance.GetCardByID(1), Mod.Instance.GetCardByID(30) };
        local.ActionPoints = 10;

        // The hand holds cards 1 and 30 and there are 10 points. Card 2 fails because it is not in
        // the hand, and card 1 fails on the enemy city. With 1 point, card 1 fails even at home,
        // and none of these attempts may set production.
        Assert.False(new ApplyCardToProvinceCommand(1, 2, home.LocationID).ExecuteCommand());
        Assert.False(new ApplyCardToProvinceCommand(1, 1, enemy.LocationID).ExecuteCommand());
        local.ActionPoints = 1;
        Assert.False(new ApplyCardToProvinceCommand(1, 1, home.LocationID).ExecuteCommand());
        Assert.Null(home.Production);

        local.ActionPoints = 10;
        enemy.ApplyProduction((Production)Mod.Instance.GetCardByID(1));
        // Card 30 works on an enemy city, removes its production and costs 3 points, taking 10
        // down to 7.
        Assert.True(new ApplyCardToProvinceCommand(1, 30, enemy.LocationID).ExecuteCommand());
        Assert.Null(enemy.Production);
        Assert.Equal(7, (int)local.ActionPoints);
    }

    [Fact]
    public void AiValuesPreferFreeCitiesAndFullStacks()
    {
        ActionsController ai = InputController.instance.opponentPlayerController;
        City aiCity = GameStateManager.GetMap().GetCities().Last();
        aiCity.ApplyProduction(null);
        ai.player.ActionPoints = 10;
        Production infantry = (Production)Mod.Instance.GetCardByID(1);

        AiProductionAction produce = new AiProductionAction(aiCity, infantry);
        FP[] nextToEnemy = new FP[2];
        foreach (int i in new[] { 0, 1 }) // an enemy next door counts once, however many roads lead to its city
        {
            City near = i == 0 ? aiCity.ConnectedCities.First() : aiCity.ConnectedCities.Last();
            near.OwnerID = 1;
            Unit enemy = NewUnit(2, 1, near.Stack);
            produce.UpdateActionValue(ai);
            nextToEnemy[i] = produce.ActionValue;
            near.Stack.Units.Remove(enemy);
            near.OwnerID = 0;
        }
        // The value with one enemy city next door must not depend on which neighbour it is.
        Assert.Equal(nextToEnemy[0], nextToEnemy[1]);
        produce.UpdateActionValue(ai);
        // Producing in a city with no production is worth more than zero. The same production
        // already running is worth zero, and a full stack scores −10000.
        Assert.True(produce.ActionValue > 0);
        aiCity.ApplyProduction(infantry);
        produce.UpdateActionValue(ai);
        Assert.Equal(FP.Zero, produce.ActionValue);
        for (int i = 0; i < aiCity.MaxStackSize; i++)
        {
            NewUnit(1, 2, aiCity.Stack);
        }
        produce.UpdateActionValue(ai);
        Assert.Equal((FP)(-10000), produce.ActionValue);

        City target = aiCity.ConnectedCities[0];
        AiConnectionAction open = new AiConnectionAction(aiCity, target);
        open.UpdateActionValue(ai);
        // Opening a closed road to a neighbour is worth at least 10; once player 2 has activated
        // it, it is worth zero.
        Assert.True(open.ActionValue >= 10);
        aiCity.GetConnectionToCity(target.LocationID).Activate(2, aiCity.LocationID, target.LocationID);
        open.UpdateActionValue(ai);
        Assert.Equal(FP.Zero, open.ActionValue);
    }
}
