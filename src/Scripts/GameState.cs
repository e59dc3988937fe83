/*
 * Holds the serialized player list and the map, and builds the map from a MapConfig. InitMap first
 * destroys the old map if a config was set before. It then sets the cities, builds the
 * connections, lays out segments and applies the config in that order, because segment layout
 * reads city positions from the city cache.
 */
using System.Collections.Generic;
using TrueSync;
using UnityEngine;

[System.Serializable]
public class GameState
{
    [SerializeField]
    private List<Player> players;
    [SerializeField]
    private GameMap map;

    private MapConfig mapConfig;

    private Dictionary<int, Player> playerCache;

    public GameMap Map { get { return map; } }

    public MapConfig MapConfig { get { return mapConfig; } }

    public void InitMap(MapConfig mapConfig)
    {
        // Destroy the current map if it exists
        if(this.mapConfig != null)
        {
            map.DestroyMap();
        }

        this.mapConfig = mapConfig;
        map.SetCities(mapConfig.mapObject.GetCities());
        map.InitializeCities();
        map.InitializeConnections();
        map.ApplyMapConfig(mapConfig);
    }

    public GameMap GetMap()
    {
        return map;
    }

    /// <summary>
    /// Builds the ID lookup only once. Duplicate PlayerIDs make Add throw, and later edits to
    /// players are not picked up.
    /// </summary>
    public void InitializePlayers()
    {
        if (playerCache == null) {
            playerCache = new Dictionary<int, Player> ();
            foreach (var p in players) {
                playerCache.Add (p.PlayerID, p);
            }
        }
    }

    /// <summary>
    /// Throws KeyNotFoundException for an unknown ID.
    /// </summary>
    public Player GetPlayerByID(int id)
    {
        InitializePlayers();
        return playerCache[id];
    }

}
