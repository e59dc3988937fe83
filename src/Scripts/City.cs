/*
 * Models one city on the map in a deterministic TrueSync simulation: its hit points, unit stack,
 * production, upgrades and outgoing road connections. GameMap calls SetupCity with the shared
 * Connection objects, and that call is what creates the upgrade list and the stack. Cards reach
 * the city through ApplyCard, which sends each one to upgrades, production or special attacks by
 * its runtime type. MaxHitpoints, RegenerationRate, MaxStackSize and the production rate are
 * rebuilt on every read from Mod defaults plus the current upgrades, so adding or removing an
 * upgrade takes effect at once. ChangeOwner switches the owner and also turns off every route
 * leaving this city.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TrueSync;
using UnityEngine;

[System.Serializable]
public class City :  TrueSyncBehaviour {

    [SerializeField]
    private string cityName;

    [SerializeField]
    private int locationID;

    /// <summary>
    /// AddUpgrade checks against this upper bound on the upgrade count; the default of int.MaxValue
    /// means no limit unless the inspector sets one.
    /// </summary>
    [SerializeField]
    private int maxUpgrades = int.MaxValue;

    /// <summary>
    /// When this is zero or below, SetupCity replaces it with the number of connections it
    /// receives.
    /// </summary>
    [SerializeField]
    private int maxActiveConnections;
    /// <summary>
    /// SetupCity overwrites the serialized value with Mod.Instance.CityHitPoints; the MaxHitpoints
    /// property adds upgrade bonuses on top of it.
    /// </summary>
    [SerializeField]
    private FP maxHitpoints;
    [SerializeField]
    private FP baseProductionRate;
    [SerializeField]
    private FP regenerationRate;

    /// <summary>
    /// List of cities which have connections to this city.
    /// </summary>
    [SerializeField]
    private List<City> connectedCities;
    /// <summary>
    /// List of connections to cities connected to this city. Created from connectedCities on start.
    /// </summary>
    private List<Connection> connections;

    /// <summary>
    /// Index to distribute production to.
    /// </summary>
    private int lastConnection;

    /// <summary>
    /// Who controls this city.
    /// </summary>
    [SerializeField]
    private int ownerID;

    /// <summary>
    /// The placement location <see cref="UnitStack" /> for this city.
    /// </summary>
    private UnitStack stack;

    /// <summary>
    /// Current production.
    /// </summary>
    private Production production;

    /// <summary>
    /// Current city upgrades.
    /// </summary>
    private List<CityUpgrade> upgrades;

    /// <summary>
    /// Current hit points. The Hitpoints property clamps this value down to MaxHitpoints when it is
    /// read.
    /// </summary>
    private FP hitpoints;
    private FP productionProgress;
    /// <summary>
    /// Production cost still owed on the current order, set by ApplyProduction.
    /// </summary>
    private FP remainingProductions = 0;

    private GameMap map;

    /// <summary>
    /// Must run before any upgrade, damage or stack method, because it creates the upgrade list and
    /// places the UnitStack at this city's position. A new city starts at half of Mod's hit points.
    /// </summary>
    public void SetupCity(List<Connection> connections)
    {
        lastConnection = 0;
        upgrades = new List<CityUpgrade>();

        maxHitpoints = Mod.Instance.CityHitPoints;
        hitpoints = maxHitpoints / 2;
        this.connections = connections;
        if (maxActiveConnections <= 0)
        {
            maxActiveConnections = connections.Count;
        }
        stack = new UnitStack(this, tsTransform.position.ToVector());
    }

    public List<Connection> Connections
    {
        get { return connections; }
    }

    /// <summary>
    /// Linear search that returns the first connection with locationID at either end, or null when
    /// none matches or before SetupCity has run.
    /// </summary>
    public Connection GetConnectionToCity(int locationID)
    {
        if (connections != null)
        {
            foreach (var connection in connections)
            {
                if (connection.IsConnectedTo(locationID)) return connection;
            }
        }
        return null;
    }

    /// <summary>
    /// Reports whether traffic flows from this city toward locationID. If locationID is end A of
    /// the road, this city is end B, so the B-to-A flag is the one that counts, and the reverse
    /// holds for end B.
    /// </summary>
    public bool HasActiveConnectionToCity(int locationID)
    {
        Connection connection = GetConnectionToCity(locationID);
        if (connection == null) return false;
        if (connection.CityA == locationID) return connection.CityBToAActive;
        return connection.CityAToBActive;
    }

    /// <summary>
    /// Returns the damage left over once hit points reach zero. Example: 50 damage against 30 hit
    /// points leaves 0 and returns 20; 50 damage against 80 leaves 30 and returns 0.
    /// </summary>
    public FP ApplyDamage(FP damage)
    {
        if (damage > hitpoints)
        {
            FP exceedingAmount = damage - hitpoints;
            hitpoints = 0f;
            return exceedingAmount;
        }
        else
        {
            hitpoints -= damage;
            return 0f;
        }
    }

    /// <summary>
    /// Damage is multiplied by modifier before it is applied, and the overflow is divided back, so
    /// the caller gets leftover damage in unscaled units. Example: 30 hit points, damage 25 and
    /// modifier 2 give 50, an overflow of 20, returned as 10.
    /// </summary>
    public FP ApplyDamage(FP damage, FP modifier)
    {
        damage *= modifier;
        if (damage > hitpoints)
        {
            FP exceedingAmount = damage - hitpoints;
            hitpoints = 0f;
            return exceedingAmount / modifier;
        }
        else
        {
            hitpoints -= damage;
            return 0f;
        }
    }

    /// <summary>
    /// The type checks run one after another, so a card that matches several types is applied once
    /// for each match.
    /// </summary>
    public void ApplyCard(Card card)
    {
        if (card is CityUpgrade) AddUpgrade(card as CityUpgrade);
        if (card is RoadUpgrade) AddUpgrade(card as RoadUpgrade);
        if (card is Production) ApplyProduction(card as Production);
        if (card is SpecialAttack) ApplySpecialAttack(card as SpecialAttack);
    }

    public void ApplySpecialAttacks()
    {
    }

    /// <summary>
    /// Returns true for the four handled attack types; any other type returns false and leaves the
    /// city unchanged.
    /// </summary>
    public bool ApplySpecialAttack(SpecialAttack specialAttack)
    {
        switch (specialAttack.AttackType)
        {
            case SpecialAttack.SpecialAttackTypes.CANCEL_PRODUCTION:
                if (production != null)
                {
                    ApplyProduction(null);
                }
                // The index only advances when nothing is removed, because RemoveAt shifts the
                // next element into slot i. Upgrades whose production rate is zero or negative are
                // kept.
                for (int i = 0; i < upgrades.Count;)
                {
                    if (upgrades[i].ProductionRate > 0)
                    {
                        upgrades.RemoveAt(i);
                    } else
                    {
                        ++i;
                    }
                }
                return true;
            case SpecialAttack.SpecialAttackTypes.NUKE:
                // Each unit takes damage equal to its current hit points, which kills it.
                foreach (var u in stack.Units)
                {
                    u.ApplyDamage(u.CurrentHitPoints, 1);
                }
                var cons = GameStateManager.instance.gameState.Map.GetConnectionsForCity(LocationID);
                foreach (var connection in cons)
                {
                    // Covers the half of each road nearest this city. With 5 segments, (5+1)/2 is
                    // 3, so the indices are 0..2 when this city is end A and 4, 3, 2 when it is
                    // end B; the middle segment is included either way.
                    for (int i = 0; i < (connection.Segments.Length + 1) / 2; ++i)
                    {
                        int index = connection.GetCityA() == this ? i : connection.Segments.Length - i - 1;
                        var segment = connection.Segments[index];
                        foreach (var u in segment.Units)
                        {
                            u.ApplyDamage(u.CurrentHitPoints, 1);
                        }
                    }
                }
                // The city takes its damage after the units are cleared, and the overflow from
                // ApplyDamage is dropped.
                ApplyDamage(500);
                if (production != null)
                {
                    ApplyProduction(null);
                }
	            Camera.main.GetComponent<CameraShaker>().TriggerShake(10);
                return true;
            case SpecialAttack.SpecialAttackTypes.BIO_BOMB:
                // Kill civilians in city
                foreach (var u in stack.Units)
                {
                    if (u.UnitType.TypeID == 0)
                    {
                        u.ApplyDamage(u.CurrentHitPoints, 1);
                    }
                }

                // Kill civilians on roads
                cons = GameStateManager.instance.gameState.Map.GetConnectionsForCity(LocationID);
                foreach (var connection in cons)
                {
                    for (int i = 0; i < (connection.Segments.Length + 1) / 2; ++i)
                    {
                        int index = connection.GetCityA() == this ? i : connection.Segments.Length - i - 1;
                        var segment = connection.Segments[index];
                        foreach (var u in segment.Units)
                        {
                            if (u.UnitType.TypeID == 0)
                            {
                                u.ApplyDamage(u.CurrentHitPoints, 1);
                            }
                        }
                    }
                }

                // If producing civs, stop production
                if (production != null && production.UnitClass.UnitType.TypeID == 0)
                {
                    ApplyProduction(null);
                }
	            Camera.main.GetComponent<CameraShaker>().TriggerShake(2);
                return true;
            case SpecialAttack.SpecialAttackTypes.MISSILE:
                // Deals damage equal to all current hit points, leaving the city at zero and
                // therefore open to conquest through CanBeConquered.
                ApplyDamage(Hitpoints);
	            Camera.main.GetComponent<CameraShaker>().TriggerShake(5);
                // A shared budget of 60 is spent on units in stack order, and each unit takes at
                // most its remaining hit points. Example: units with 25 and 50 hit points take 25
                // and 35, and any units after them are spared.
                FP missileDamage = 60;
                // Damage units in city
                foreach (var u in stack.Units)
                {
                    FP damage = TSMath.Min(missileDamage, u.CurrentHitPoints);
                    u.ApplyDamage(damage, 1);
                    missileDamage -= damage;
                    if (missileDamage <= 0)
                    {
                        break;
                    }
                }

                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Replaces the current order, where null cancels it, and resets progress. remainingProductions
    /// changes only for non-null orders: count 3 at cost 2 gives 6.5. Always returns true.
    /// </summary>
    public bool ApplyProduction(Production production)
    {
        this.Production = production;
        ProductionProgress = 0f;
        if (production != null)
        {
            remainingProductions = production.ProductionCount * production.ProductionCosts + 0.5;
        }
        return true;
    }

    public float CityRadius
    {
        get { return Mod.Instance.CityRadius.AsFloat(); }
    }

    /// <summary>
    /// Refuses the upgrade once the list holds maxUpgrades entries. A positive MaxHitPoints bonus
    /// is added to current hit points too, so the city gains it immediately as well as getting the
    /// higher ceiling.
    /// </summary>
    public bool AddUpgrade(CityUpgrade upgrade)
    {
        if (maxUpgrades <= upgrades.Count) return false;
        upgrades.Add(upgrade);
        if (upgrade.MaxHitPoints > 0)
        {
            hitpoints += upgrade.MaxHitPoints;
        }
        return true;
    }

    /// <summary>
    /// The upgrade goes to every connection of this city. Connection objects are shared with
    /// neighbors, so their roads get the same bonus.
    /// </summary>
    public bool AddUpgrade(RoadUpgrade upgrade)
    {
        foreach (Connection connection in connections)
        {
            connection.AddUpgrade(upgrade);
        }
        return true;
    }

    public List<CityUpgrade> Upgrades
    {
        get { return upgrades; }
    }

    /// <summary>
    /// Check if City can be conquered by another player.
    /// </summary>
    public bool CanBeConquered()
    {
        return hitpoints <= 0f;
    }

    public TSVector Location
    {
        get { return tsTransform.position; }
    }

    public int LocationID { get => locationID; set => locationID = value; }
    public string CityName { get => cityName; set => cityName = value; }
    public int LastConnection { get => lastConnection; set => lastConnection = value; }
    public UnitStack Stack { get => stack; set => stack = value; }
    public List<City> ConnectedCities { get => connectedCities; }
    public int OwnerID { get => ownerID; set => ownerID = value; }

    /// <summary>
    /// Clears only the directions that start at this city and counts how many of them were actually
    /// active.
    /// </summary>
    public int DeactivateConnections()
    {
        int deactivated = 0;
        foreach (var con in Connections)
        {
            if(con.Deactivate(this.locationID))
            {
                ++deactivated;
            }
        }
        return deactivated;
    }

    /// <summary>
    /// Null when there is no game state. Otherwise GetPlayerByID's dictionary lookup throws
    /// KeyNotFoundException for an owner ID that is not in the player list.
    /// </summary>
    public Player Owner
    {
        get
        {
            if(GameStateManager.instance != null && GameStateManager.instance.gameState != null)
            {
                return GameStateManager.instance.gameState.GetPlayerByID(ownerID);
            }
            return null;
        }
    }

    public FP ProductionProgress { get => productionProgress; set => productionProgress = value; }
    public FP RemainingProductions { get => remainingProductions; set => remainingProductions = value; }
    /// <summary>
    /// Mod's base rate plus the sum of every upgrade's RegenerationRate, recomputed on each read.
    /// </summary>
    public FP RegenerationRate
    {
        get
        {
            FP value = Mod.Instance.BaseRegenerationRate;
            if (upgrades != null)
            {
                foreach (CityUpgrade upgrade in upgrades)
                {
                    value += upgrade.RegenerationRate;
                }
            }
            return value;
        }
    }

    /// <summary>
    /// Returns false when the city already belongs to ownerID. Otherwise it updates the local
    /// player's capture or loss stats, switches the owner, clears this city's outgoing routes and
    /// sets hit points to 0.18 of MaxHitpoints, so a maximum of 100 gives 18.
    /// </summary>
    public bool ChangeOwner(int ownerID)
    {
        if (ownerID == this.ownerID) return false;

        if (InputController.instance.localPlayerController.PlayerID == ownerID) {
            GameStateManager.instance.stats.cityCaptures++;
        } else if (InputController.instance.localPlayerController.PlayerID == this.ownerID) {
            GameStateManager.instance.stats.cityLosts++;
        }
        
        this.ownerID = ownerID;
        DeactivateConnections();
        Hitpoints = MaxHitpoints * 0.18f;
        return true;
    }
    public Production Production { get => production; set => production = value; }
    /// <summary>
    /// Reading clamps the stored value to MaxHitpoints, so losing a hit point upgrade lowers
    /// current hit points on the next read. Writing stores the value without clamping.
    /// </summary>
    public FP Hitpoints {
        get {
            if (hitpoints > MaxHitpoints)
                hitpoints = MaxHitpoints;
            return hitpoints;
        }
        set => hitpoints = value;
    }

    /// <summary>
    /// Only positive upgrade bonuses count; MaxHitPoints entries that are zero or negative are
    /// ignored.
    /// </summary>
    public FP MaxHitpoints
    {
        get
        {
            FP extraValue = 0f;
            if (upgrades != null)
            {
                foreach (CityUpgrade upgrade in upgrades)
                {
                    if (upgrade.MaxHitPoints > 0f)
                    {
                        extraValue += upgrade.MaxHitPoints;
                    }
                }
            }
            return maxHitpoints + extraValue;
        }
    }

    /// <summary>
    /// Base rate plus the ProductionRate of each upgrade whose UnitTypeID matches; upgrades for
    /// other unit types add nothing.
    /// </summary>
    public FP GetProductionRate(int unitTypeID)
    {
        FP value = baseProductionRate;
        if (upgrades != null)
        {
            foreach (CityUpgrade upgrade in upgrades)
            {
                if (upgrade.UnitTypeID == unitTypeID)
                {
                    value += upgrade.ProductionRate;
                }
            }
        }
        return value;
    }

    public int MaxStackSize
    {
        get
        {
            int value = Mod.Instance.CityStackMaxSize;
            if (upgrades != null)
            {
                foreach (CityUpgrade upgrade in upgrades)
                {
                    value += upgrade.MaxCityStackSize;
                }
            }
            return value;
        }
    }

    /// <summary>
    /// Full once the unit count reaches MaxStackSize, which includes upgrade bonuses.
    /// </summary>
    public bool IsFull()
    {
        return stack.NumUnits() >= MaxStackSize;
    }

    /// <summary>
    /// Needs a non-null Production. Builds a unit for the current order with Stack as both its
    /// location and its target, and returns null when the stack refuses to take it.
    /// </summary>
    public Unit ProduceUnit()
    {
        var unit = new Unit(Production.UnitClass, OwnerID, Stack, Stack, Production.CardLevel);
        if (Stack.AddUnit(unit))
        {
            return unit;
        }
        else
        {
            return null;
        }
    }

    public override void OnSyncedStart()
    {
    }

    public override void OnPreSyncedUpdate()
    {
    }

    public override void OnSyncedUpdate()
    {
    }

    public void OnDrawGizmos()
    {
        DrawGizmo(false);
    }

    public void OnDrawGizmosSelected()
    {
        DrawGizmo(true);
    }

    /// <summary>
    /// Editor-only drawing: a blue sphere when selected and a white one otherwise, plus a white
    /// line to each configured connected city.
    /// </summary>
    private void DrawGizmo(bool selected)
    {
        Color color = selected ? Color.blue : Color.white;
        Gizmos.color = color;
        Gizmos.DrawWireSphere(transform.position, 0.4f);
        Utils.DrawGizmoString(name, transform.position + Vector3.down * 0.4f, color);

        Gizmos.color = Color.white;
        foreach(var c in connectedCities)
        {
            Gizmos.DrawLine(transform.position, c.transform.position);
        }
    }
}
