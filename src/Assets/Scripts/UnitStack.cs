using System.Collections.Generic;
using TrueSync;
using UnityEngine;

/// <summary>
/// A place where units stand: either the garrison of a city or one segment of a connection.
/// </summary>
[System.Serializable]
public class UnitStack
{
    /// <summary>
    /// The units standing here, all of them belonging to the same player.
    /// </summary>
    private List<Unit> units = new List<Unit>();

    /// <summary>
    /// The city this stack belongs to, null if it is on a connection.
    /// </summary>
    private City city;

    /// <summary>
    /// The connection this stack belongs to, null if it is in a city.
    /// </summary>
    private Connection connection;

    /// <summary>
    /// Where the stack is in the world.
    /// </summary>
    private Vector3 position;

    /// <summary>
    /// How many units may stand on a segment of a connection; raised by road upgrades.
    /// </summary>
    private int maxMoveStackSize;

    /// <summary>
    /// Creates the stack of a city.
    /// </summary>
    public UnitStack(City city, Vector3 position)
    {
        this.city = city;
        this.position = position;
        this.maxMoveStackSize = Mod.Instance.FrontLineStackMaxSize;
    }

    /// <summary>
    /// Creates the stack of a segment of a connection.
    /// </summary>
    public UnitStack(Connection connection, Vector3 position)
    {
        this.connection = connection;
        this.position = position;
        this.maxMoveStackSize = Mod.Instance.FrontLineStackMaxSize;
    }

    public List<Unit> Units
    {
        get { return units; }
    }

    public bool HasUnits()
    {
        return units.Count > 0;
    }

    public int NumUnits()
    {
        return units.Count;
    }

    /// <summary>
    /// The summed up size of all units in this stack.
    /// </summary>
    public FP GetStackSize()
    {
        FP size = FP.Zero;
        foreach (Unit unit in units)
        {
            size += unit.Size;
        }
        return size;
    }

    public int GetMaxStackSize()
    {
        if (IsInCity)
        {
            return city.MaxStackSize;
        }
        return maxMoveStackSize;
    }

    public bool IsFull()
    {
        return GetStackSize() >= GetMaxStackSize();
    }

    /// <summary>
    /// Moves the unit from its current stack into this one.
    /// </summary>
    /// <returns><c>true</c>, if the unit is now in this stack, <c>false</c> if the stack is full or belongs to another player.</returns>
    public bool AddUnit(Unit unit)
    {
        if (units.Contains(unit))
        {
            unit.Stack = this;
            return true;
        }
        if (IsFull() || !CanHoldUnitsOf(unit.OwnerID))
        {
            return false;
        }
        if (unit.Stack != null && unit.Stack != this)
        {
            unit.Stack.Units.Remove(unit);
        }
        units.Add(unit);
        unit.Stack = this;
        return true;
    }

    /// <summary>
    /// Check if units of the given player may stand here: no other player's units are here,
    /// and a city stack only takes units of the city's owner.
    /// </summary>
    private bool CanHoldUnitsOf(int playerID)
    {
        if (IsInCity && city.OwnerID != playerID)
        {
            return false;
        }
        return !HoldsUnitsOfOtherPlayer(playerID);
    }

    private bool HoldsUnitsOfOtherPlayer(int playerID)
    {
        foreach (Unit unit in units)
        {
            if (unit.OwnerID != playerID)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Check if the given stack is hostile to this one: it holds another player's units,
    /// or it is a city of another player. An empty segment is nobody's enemy.
    /// </summary>
    public bool IsEnemiesWith(UnitStack stack)
    {
        if (stack == null || OwnerID < 0)
        {
            return false;
        }
        if (stack.HasUnits())
        {
            return stack.HoldsUnitsOfOtherPlayer(OwnerID);
        }
        return stack.IsInCity && stack.City.OwnerID != OwnerID;
    }

    /// <summary>
    /// The stacks next to this one that hold enemies; for a city the nearest segments of its connections.
    /// </summary>
    public virtual List<UnitStack> GetEnemyUnitsAround()
    {
        List<UnitStack> result = new List<UnitStack>();
        if (!IsInCity)
        {
            return result;
        }
        foreach (Connection con in city.Connections)
        {
            if (!con.IsInitialized())
            {
                continue;
            }
            UnitStack segment = con.NearestSegment(city.LocationID);
            if (IsEnemiesWith(segment))
            {
                result.Add(segment);
            }
        }
        return result;
    }

    /// <summary>
    /// Calculates where a unit standing in this stack goes next or what it attacks.
    /// </summary>
    /// <param name="target">The city stack the unit is heading for.</param>
    /// <param name="movementTarget">The stack to move to, null if attacking.</param>
    /// <param name="attackTarget">The stack to attack, null if moving or staying.</param>
    /// <param name="defenseTarget">An enemy stack to attack when the unit stays in its city.</param>
    public virtual void GetNextTargets(UnitStack target, out UnitStack movementTarget, out UnitStack attackTarget, UnitStack defenseTarget = null)
    {
        movementTarget = this;
        attackTarget = null;

        if (!IsInCity)
        {
            return;
        }

        if (target == null || target == this)
        {
            if (IsEnemiesWith(defenseTarget))
            {
                attackTarget = defenseTarget;
                movementTarget = null;
            }
            return;
        }

        if (!target.IsInCity)
        {
            return;
        }

        Connection con = city.GetConnectionToCity(target.City.LocationID);
        if (con == null || !con.IsInitialized())
        {
            return;
        }

        UnitStack segment = con.NearestSegment(city.LocationID);
        if (IsEnemiesWith(segment))
        {
            attackTarget = segment;
            movementTarget = null;
        }
        else
        {
            movementTarget = segment;
        }
    }

    public bool IsInCity
    {
        get { return city != null; }
    }

    public bool IsOnConnection
    {
        get { return connection != null; }
    }

    public City City
    {
        get { return city; }
    }

    public Connection Connection
    {
        get { return connection; }
    }

    public Vector3 Position
    {
        get { return position; }
    }

    /// <summary>
    /// The owner of the city, or the owner of the units on a segment (-1 if the segment is empty).
    /// </summary>
    public int OwnerID
    {
        get
        {
            if (IsInCity)
            {
                return city.OwnerID;
            }
            if (HasUnits())
            {
                return units[0].OwnerID;
            }
            return -1;
        }
    }

    public int MaxMoveStackSize
    {
        get { return maxMoveStackSize; }
        set { maxMoveStackSize = value; }
    }
}
