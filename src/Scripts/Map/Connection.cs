/*
 * Represents the road between two cities, which are stored as location IDs, divided into Segment
 * unit stacks laid out between the city edges. Each direction, A to B and B to A, has its own
 * active flag. Activating or deactivating a direction redirects the acting player's units on the
 * road to the matching city stack. Segments only exist after InitConnection, and the end City
 * objects are fetched from GameStateManager on every call instead of being stored.
 */
using TrueSync;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Connection {

    private int connectionID;
    /// <summary>
    /// How we describe the road that we're connecting.
    /// </summary>
    [SerializeField]
    private Segment[] segments;

    [SerializeField]
    private int cityA;
    [SerializeField]
    private int cityB;

    /// <summary>
    /// This variable is the position from where cityA can move the furthest to.
    /// </summary>
    private int lastActiveSegmentA;
    /// <summary>
    /// This variable is the position from where cityB can move the furthest to.
    /// </summary>
    private int lastActiveSegmentB;

    private bool cityAtoBActive;
    private bool cityBtoAActive;

    private FP connectionLength;
    private TSVector startPoint;
    private TSVector endPoint;

	/// <summary>
	/// The values match GetDirection: toward A is -1 and toward B is +1.
	/// </summary>
	public enum Direction {
        A = -1,
        B = 1,
    }

    public Segment GetSegment(int id)
    {
        if(id >= 0 && id < segments.Length)
        {
            return segments[id];
        }
        return null;
    }

    /// <summary>
    /// Indices off the road resolve to the end cities: any negative index gives city A's stack, and
    /// any index at or past the segment count gives city B's.
    /// </summary>
    public UnitStack GetUnitStack(int segmentID)
    {
        if (segmentID < 0) return GetCityA().Stack;
        if (segmentID >= segments.Length) return GetCityB().Stack;
        return segments[segmentID];
    }

    public bool IsConnectedTo(int locationID)
    {
        return cityA == locationID || cityB == locationID;
    }

    /// <summary>
    /// Returns null when origin is at neither end.
    /// </summary>
    public City GetOtherCity(City origin)
    {
        int originID = origin.LocationID;
        if (originID == CityA) return GetCityB();
        if (originID == CityB) return GetCityA();
        return null;
    }

    /// <summary>
    /// Returns -1 when originID is at neither end.
    /// </summary>
    public int GetOtherCity(int originID)
    {
        if (originID == CityA) return CityB;
        if (originID == CityB) return CityA;
        return -1;
    }

    public int CityA { get => cityA; set => cityA = value; }
    public int CityB { get => cityB; set => cityB = value; }
    public Segment[] Segments { get => segments; set => segments = value; }

    /// <summary>
    /// The direction depends only on source; target is used just in the log line. Fails when the
    /// player owns neither end or does not own source. When the player owns both ends, turning one
    /// direction on turns the other off. Every unit of the player already on the road is then sent
    /// toward the destination city's stack.
    /// </summary>
    public bool Activate(int playerID, int source, int target)
    {
        City cityA = GetCityA();
        City cityB = GetCityB();

        // Players can only activate their own connections
        if(cityA.OwnerID != playerID && cityB.OwnerID != playerID)
        {
            return false;
        }

        UnitStack targetStack = null;
        if (source == CityA)
        {
            if (cityA.OwnerID != playerID) return false;
            cityAtoBActive = true;
            if (cityB.OwnerID == playerID) {
                cityBtoAActive = false;
            }
            targetStack = cityB.Stack;
        } else if (source == CityB)
        {
            if (cityB.OwnerID != playerID) return false;
            cityBtoAActive = true;
            if (cityA.OwnerID == playerID) {
                cityAtoBActive = false;
            }
            targetStack = cityA.Stack;
        } else
        {
            return false;
        }
			
        foreach(var segment in Segments) {
            if(segment.HasUnits() && segment.OwnerID == playerID)
            {
                foreach (Unit unit in segment.Units)
                {
                    unit.AssignTarget(targetStack);
                }
            }
        }

        Debug.Log("Connection established from " + source + " to " + target);
        return true;
    }

    public bool Activate(Player player, int source, int target)
    {
        int playerID = player.PlayerID;
        return Activate(playerID, source, target);
    }

    /// <summary>
    /// Clears the directions that start at cities the player owns and returns whether any of them
    /// was active. If one was, the player's segments are split at segmentIndex: with 6 segments and
    /// index 2, units on segments 0 to 2 head back to A and units on 3 to 5 head to B.
    /// </summary>
    public bool Deactivate(Player player, int segmentIndex)
    {
        // Check if player can disable the connection
        City cityA = GetCityA();
        City cityB = GetCityB();
        int playerID = player.PlayerID;
        if (cityA.OwnerID != playerID && cityB.OwnerID != playerID) return false;

        bool revertedUnits = false;
        if(cityA.OwnerID == playerID)
        {
            revertedUnits |= cityAtoBActive;
            cityAtoBActive = false;
        }
        if(cityB.OwnerID == playerID)
        {
            revertedUnits |= cityBtoAActive;
            cityBtoAActive = false;
        }

        if (revertedUnits)
        {
            for(int i = 0; i < Segments.Length; ++i) {
                Segment segment = segments[i];
                if(segment.OwnerID == playerID)
                {
                    if(i <= segmentIndex)
                    {
                        foreach(Unit unit in segment.Units)
                        {
                            unit.AssignTarget(cityA.Stack);
                        }
                    } else
                    {
                        foreach (Unit unit in segment.Units)
                        {
                            unit.AssignTarget(cityB.Stack);
                        }
                    }
                }
            }
        }

        return revertedUnits;
    }

    /// <summary>
    /// Clears only the direction leaving locationID and reports whether it was on. Ownership is not
    /// checked here.
    /// </summary>
    public bool Deactivate(int locationID)
    {
        if(cityA == locationID && cityAtoBActive)
        {
            cityAtoBActive = false;
            return true;
        }
        if(cityB == locationID && cityBtoAActive)
        {
            cityBtoAActive = false;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Active state of the direction that starts at originID; false for a city at neither end.
    /// </summary>
    public bool IsActive(int originID)
    {
        if((cityA == originID))
        {
            return cityAtoBActive;
        }
        if ((cityB == originID))
        {
            return cityBtoAActive;
        }
        return false;
    }

    /// <summary>
    /// True if any active direction starts at a city owned by playerID.
    /// </summary>
    public bool IsActiveForPlayer(int playerID)
    {
        if(cityAtoBActive && GetCityA().OwnerID == playerID)
        {
            return true;
        }
        if(cityBtoAActive && GetCityB().OwnerID == playerID)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Segment 0 touches city A and the last segment touches city B.
    /// </summary>
    public Segment NearestSegment(int locationID)
    {
        if (locationID == cityA) return segments[0];
        if (locationID == cityB) return segments[segments.Length - 1];
        return null;
    }

    /// <summary>
    /// Direction.B moves A's frontier one segment toward B, and Direction.A moves B's frontier
    /// toward A. Both stop at the ends of the road.
    /// </summary>
    public void AdvanceLastActiveSegment(Direction dir)
    {
        switch (dir)
        {
            case Direction.B:
                if (LastActiveSegmentA < segments.Length - 1) LastActiveSegmentA++;
                break;
            case Direction.A:
                if (LastActiveSegmentB > 0) LastActiveSegmentB--;
                break;
        }
    }

    /// <summary>
    /// Undoes one step of AdvanceLastActiveSegment, with the same end limits.
    /// </summary>
    public void RecedeLastActiveSegment(Direction dir)
    {
        switch (dir)
        {
            case Direction.B:
                if (LastActiveSegmentA > 0) LastActiveSegmentA--;
                break;
            case Direction.A:
                if (LastActiveSegmentB < segments.Length - 1) LastActiveSegmentB++;
                break;
        }
    }

    public int LastActiveSegmentA { get => lastActiveSegmentA; set => lastActiveSegmentA = value; }
    public int LastActiveSegmentB { get => lastActiveSegmentB; set => lastActiveSegmentB = value; }
    public int ConnectionID { get => connectionID; set => connectionID = value; }

    public bool IsInitialized()
    {
        return segments != null && segments.Length > 0;
    }

    /// <summary>
    /// Cuts CityRadius off both ends so the road starts at the city edges, then splits the rest
    /// into ceil(length / segmentLength) equal parts with a Segment at the center of each. Example:
    /// a length of 0.05 and a segment length of 0.02 give 3 parts of about 0.0167. Finally each
    /// frontier is reset to its own end segment.
    /// </summary>
    public void InitConnection()
    {
        var map = GameStateManager.instance.gameState.GetMap();
        startPoint = map.GetCityByID(cityA).Location;
        endPoint = map.GetCityByID(cityB).Location;

        TSVector direction = (endPoint - startPoint).normalized;
        startPoint = startPoint + direction * Mod.Instance.CityRadius;
        endPoint = endPoint - direction * Mod.Instance.CityRadius;

        connectionLength = TSVector.Distance(startPoint, endPoint);
        FP segmentLength = (FP)0.02;
        if(Mod.Instance != null && Mod.Instance.SegmentLength > 0)
        {
            segmentLength = Mod.Instance.SegmentLength;
        }

        int nSegments = (int)System.Math.Ceiling((double)(connectionLength / segmentLength));
        segments = new Segment[nSegments];
        float spacing = (connectionLength.AsFloat() / nSegments);
        for (int i = 0; i < segments.Length; ++i)
        {
            TSVector pos = startPoint + direction * ((i + 0.5f) * spacing);
            segments[i] = new Segment(this, i, pos.ToVector());
        }

        lastActiveSegmentA = 0;
        lastActiveSegmentB = nSegments - 1;
    }

    /// <summary>
    /// Raises each segment's movement stack limit by the upgrade's MaxStackSize; repeated upgrades
    /// add up.
    /// </summary>
    public bool AddUpgrade(RoadUpgrade upgrade)
    {
        foreach (Segment segment in segments)
        {
            segment.MaxMoveStackSize += upgrade.MaxStackSize;
        }
        return true;
    }

    public int GetDirection(City targetCity)
    {
        return GetDirection(targetCity.LocationID);
    }

    /// <summary>
    /// Returns -1 for city A, 1 for city B and 0 for a city that is not on this road.
    /// </summary>
    public int GetDirection(int targetCityID)
    {
        if (targetCityID == cityA) return -1;
        if (targetCityID == cityB) return 1;

        return 0;
    }

    /// <summary>
    /// Returns a connection with no segments yet; InitConnection must run before it is used on the
    /// map.
    /// </summary>
    public static Connection CreateConnection(int cityA, int cityB)
    {
        return new Connection {CityA = cityA, CityB = cityB};
    }

    public bool CityAToBActive { get => cityAtoBActive; set => cityAtoBActive = value; }
    public bool CityBToAActive { get => cityBtoAActive; set => cityBtoAActive = value; }

    public int LastSegmentID()
    {
        return segments.Length - 1;
    }

    public City GetCityA()
    {
        GameMap worldMap = GameStateManager.instance.gameState.GetMap();
        return worldMap.GetCityByID(CityA);
    }

    public City GetCityB()
    {
        GameMap worldMap = GameStateManager.instance.gameState.GetMap();
        return worldMap.GetCityByID(CityB);
    }

    public FP Length
    {
        get { return connectionLength; }
    }

    public TSVector StartPoint
    {
        get { return startPoint; }
    }

    public TSVector EndPoint
    {
        get { return endPoint; }
    }

    /// <summary>
    /// Builds a new list on every read, ordered from segment 0 toward city B.
    /// </summary>
    public List<Unit> Units
    {
        get
        {
            List<Unit> units = new List<Unit>();
            foreach(Segment segment in Segments)
            {
                units.AddRange(segment.Units);
            }
            return units;
        }
    }
}
