/*
 * Owns the map's cities and connections and the ID caches used to look them up. InitializeCities
 * gives each city the shared Connection object for every neighbor, creating any connection that is
 * not already listed, and then numbers the connections for GetConnectionByID. DestroyMap clears
 * all of this and notifies registered listeners. After that, SetCities must run before the map is
 * initialized again.
 */
using System.Collections.Generic;
using TrueSync;

[System.Serializable]
public class GameMap {

    private List<OnMapDestroyed> mapDestroyedListeners;

    /// <summary>
    /// List of all cities in the map.
    /// </summary>
    [UnityEngine.SerializeField]
    private List<City> cities;

    /// <summary>
    /// Holds the connection descriptions, i.e. where there is a connection between two cities.
    /// </summary>
    [UnityEngine.SerializeField]
    private List<Connection> connections;

    private List<Unit> units = new List<Unit>();

    /// <summary>
    /// The initialized connections of the map, e.g. for use while gaming.
    /// </summary>
    private Dictionary<int, Connection> connectionCache;

    /// <summary>
    /// Quick access to the cities via ID
    /// </summary>
    private Dictionary<int, City> cityCache;

    private bool initialized = false;

    public void InitializeConnectionCache()
    {
        if (connectionCache == null)
        {
            // IDs start at 100 and follow list order, so the third connection gets 102. The cache
            // is built only once, so connections added later get no ID.
            int i = 100;
            connectionCache = new Dictionary<int, Connection>();
            foreach(var c in connections)
            {
                c.ConnectionID = i;
                connectionCache.Add(i, c);
                i++;
            }
        }
    }

    public void InitializeCities()
    {
        if (cityCache == null)
        {
            cityCache = new Dictionary<int, City>();
            foreach (City city in cities)
            {
                List<Connection> connectionsForCity = new List<Connection>();
                foreach (City target in city.ConnectedCities)
                {
                    if (target != null)
                    {
                        // Reuses any connection whose ends match both cities, so a pair listed
                        // from both sides shares one object and one set of active flags.
                        Connection connection = CreateConnectionForCities(city.LocationID, target.LocationID);
                        connectionsForCity.Add(connection);
                    }
                }
                city.SetupCity(connectionsForCity);
                // A duplicate LocationID makes Add throw.
                cityCache.Add(city.LocationID, city);
            }
        }
        // Set even when the cache already existed.
        initialized = true;
        InitializeConnectionCache();
    }

    public void InitializeConnections()
    {
        foreach (var connection in connections)
        {
            connection.InitConnection();
        }
    }

    /// <summary>
    /// For each configured city, this applies its cards, activates its listed routes and then sets
    /// its owner. Route activation therefore uses the owner the city had before this config's
    /// ownerID. Each listed target must share a connection with the city. Unknown city or card IDs
    /// are skipped.
    /// </summary>
    public void ApplyMapConfig(MapConfig mapConfig)
    {
        if (mapConfig.cityConfigs == null) return;
        foreach(CityConfig cityConfig in mapConfig.cityConfigs)
        {
            City city = GetCityByID(cityConfig.cityID);
            if (city == null) continue;
            foreach (int cardID in cityConfig.autoAppliedCards)
            {
                Card card = Mod.Instance.GetCardByID(cardID);
                if (card == null)
                {
                    continue;
                }
                    
                city.ApplyCard(card);
            }
            foreach (int targetCityID in cityConfig.autoConnectedCities)
            {
                Connection con = city.GetConnectionToCity(targetCityID);
                con.Activate(city.OwnerID, city.LocationID, targetCityID);
            }
            if (cityConfig.ownerID >= 0)
            {
                city.OwnerID = cityConfig.ownerID;
            }
        }
    }

    public bool Initialized
    {
        get { return initialized; }
    }

    private Connection CreateConnectionForCities(int cityA, int cityB)
    {
        foreach (Connection con in connections)
        {
            if (con.IsConnectedTo(cityA) && con.IsConnectedTo(cityB)) {
                return con;
            }
        }
        var newCon = Connection.CreateConnection(cityA, cityB);
        connections.Add(newCon);
        return newCon;
    }

    public List<Connection> GetConnectionsForCity(int locationID)
    {
        // Throws KeyNotFoundException for an unknown ID or before the caches exist.
        return cityCache[locationID].Connections;
    }

    public List<Connection> GetConnections()
    {
        return connections;
    }

    public Connection GetConnectionByID(int id)
    {
        return connectionCache[id];
    }

    public City GetCityByID(int id)
    {
        // Builds the caches on first use, so lookups work before InitMap finishes; an unknown ID
        // throws.
        InitializeCities();
        return cityCache[id];
    }

    public List<City> GetCities()
    {
        return cities;
    }

    public void SetCities(List<City> cities)
    {
        this.cities = cities;
    }

    public List<Unit> Units
    {
        get
        {
            return units;
        }
    }

    public void DestroyMap()
    {
        cities = null;
        units = new List<Unit>();
        connections = new List<Connection>();
        connectionCache = null;
        cityCache = null;
        initialized = false;
        // Listeners run after the reset, so they see an empty map.
        if (mapDestroyedListeners != null)
        {
            foreach (OnMapDestroyed callback in mapDestroyedListeners)
            {
                callback();
            }
        }
    }

    public void RegisterMapDestroyedListener(OnMapDestroyed onMapDestroyed)
    {
        if (mapDestroyedListeners == null)
        {
            mapDestroyedListeners = new List<OnMapDestroyed>();
        }
        // A delegate that is already registered, by delegate equality, is not added a second time.
        if (mapDestroyedListeners.Contains(onMapDestroyed))
        {
            return;
        }
        mapDestroyedListeners.Add(onMapDestroyed);
    }

    public delegate void OnMapDestroyed();

}
