/*
 * Runs a lockstep match on one map. OnSyncedStart reads the room's map choice and calls LoadMap,
 * which clones a fresh map and resets timers, statistics and action points. Each synced tick
 * regenerates and produces in cities, hands garrisons defense and movement targets, lets live
 * units attack or move, pools the dead, counts down time and checks for the end. EndMatch grants
 * gifts, submits the score or the tutorial activity plus frame-rate data, and shows the result
 * panel. The static instance and GetMap give player commands access to the current game state.
 */
using System.Collections.Generic;
using Melmera.Tracking;
using TrueSync;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Runs the match: loads the map of the room, ticks cities and units in lockstep, ends the match
/// with its score, statistics and gifts, and pools unit views and particle systems.
/// </summary>
public class GameStateManager : TrueSyncBehaviour
{
    /// <summary>
    /// Set by the first Awake only; player commands reach the game state and map through it.
    /// </summary>
    public static GameStateManager instance = null;

    public GameState gameState;

    [Tooltip("The tutorial maps, in order of playing.")]
    public CampaignModel tutorialMaps;

    [SerializeField]
    [Tooltip("The arena maps; the room's mapID picks one.")]
    private List<MapConfig> arenaMaps;

    [SerializeField]
    private string menuScene = "Menu";

    [SerializeField]
    private GameObject resultPanel;

    [SerializeField]
    private Text resultText;

    [SerializeField]
    private Transform giftContainer;

    [SerializeField]
    private GameObject giftCardPrefab;

    [SerializeField]
    [Tooltip("How many cards a won arena match gifts: at least min, less than max.")]
    private int minGifts = 1;

    [SerializeField]
    private int maxGifts = 3;

    /// <summary>
    /// The next player ID handed to an ActionsController.
    /// </summary>
    public int nextPlayerID = 1;

    public MatchStatistics stats;
    public int winnerID = -1;
    /// <summary>
    /// Counts down only on maps whose mapTime is positive; elsewhere it keeps its loaded value and
    /// never ends the match.
    /// </summary>
    public FP timeLeft;
    public bool gameOver = false;

    /// <summary>
    /// How many pooled objects had to be created.
    /// </summary>
    public int newPooledObjectCount = 0;

    private MapView mapInstance;
    /// <summary>
    /// Keeps each config's original prefab, because LoadMap overwrites mapConfig.mapObject with the
    /// live copy; without it a reload would clone the previous, destroyed instance.
    /// </summary>
    private Dictionary<MapConfig, MapView> mapPrefabs = new Dictionary<MapConfig, MapView>();
    /// <summary>
    /// Inactive objects under keys such as unit_&lt;class&gt;_&lt;owner&gt; or dead_&lt;class&gt;;
    /// Pull takes from the end of each list.
    /// </summary>
    private Dictionary<string, List<GameObject>> pools = new Dictionary<string, List<GameObject>>();

    /// <summary>
    /// Frame statistics sampled in Update from real frame time, outside the lockstep, and reported
    /// when the match ends.
    /// </summary>
    private float matchStartTime;
    private float minFPS;
    private float maxFPS;
    private float fpsSum;
    private int frames;

    public bool IsPaused { get; set; }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    /// <summary>
    /// Returns null before an instance has woken or before a game state is assigned.
    /// </summary>
    public static GameMap GetMap()
    {
        if (instance == null || instance.gameState == null)
        {
            return null;
        }
        return instance.gameState.GetMap();
    }

    public override void OnSyncedStart()
    {
        // Without a room or these properties the first arena map is used; any mapType other than 0
        // selects an arena map.
        int mapID = 0;
        int mapType = 1;
        if (PhotonNetwork.room != null)
        {
            object value;
            if (PhotonNetwork.room.CustomProperties.TryGetValue("mapID", out value))
            {
                mapID = System.Convert.ToInt32(value);
            }
            if (PhotonNetwork.room.CustomProperties.TryGetValue("mapType", out value))
            {
                mapType = System.Convert.ToInt32(value);
            }
        }
        LoadMap(mapType == 0 ? tutorialMaps.Maps[mapID] : arenaMaps[mapID]);
    }

    /// <summary>
    /// Puts a fresh copy of the map into the scene and starts the match on it.
    /// </summary>
    public void LoadMap(MapConfig mapConfig)
    {
        TutorialController.Instance.TutorialEnabled = mapConfig.IsTutorialMap;

        // The prefab is stored before mapObject is replaced below, so repeated loads of one config
        // still clone the original.
        if (!mapPrefabs.ContainsKey(mapConfig))
        {
            mapPrefabs[mapConfig] = mapConfig.mapObject;
        }
        // Only one map copy lives in the scene at a time.
        if (mapInstance != null)
        {
            Destroy(mapInstance.gameObject);
        }
        mapInstance = Instantiate(mapPrefabs[mapConfig]);
        mapConfig.mapObject = mapInstance;
        gameState.InitMap(mapConfig);

        // Clearing gameOver, winnerID and the pause lets a finished match tick again after a
        // reload.
        timeLeft = mapConfig.mapTime;
        gameOver = false;
        winnerID = -1;
        IsPaused = false;
        resultPanel.SetActive(false);

        stats = new MatchStatistics();
        stats.playerDeck = new Deck(Mod.Instance.StoredDeck);

        foreach (ActionsController controller in FindObjectsOfType<ActionsController>())
        {
            // Every controller starts with half the maximum action points, e.g. a maximum of 10
            // gives 5; players without a deck get no hand.
            controller.player.ActionPoints = Mod.Instance.MaximumActionPoint / 2;
            if (controller.player.Deck != null)
            {
                controller.player.FillHand();
            }
        }

        matchStartTime = Time.time;
        minFPS = float.MaxValue;
        maxFPS = 0f;
        fpsSum = 0f;
        frames = 0;
    }

    void Update()
    {
        // Skips frames with zero or negative delta time, which would make the frame rate infinite
        // or negative, and stops sampling once the match is over.
        if (gameOver || Time.deltaTime <= 0f)
        {
            return;
        }
        // E.g. a 0.02 s frame counts as 50 FPS.
        float fps = 1f / Time.deltaTime;
        minFPS = Mathf.Min(minFPS, fps);
        maxFPS = Mathf.Max(maxFPS, fps);
        fpsSum += fps;
        frames++;
    }

    public override void OnSyncedUpdate()
    {
        GameMap map = GetMap();
        if (IsPaused || gameOver)
        {
            return;
        }
        // TrueSync's fixed-point delta time keeps the simulation identical on every peer.
        FP deltaTime = TrueSyncManager.DeltaTime;

        // Cities run before units, so units produced and targets assigned in this tick are used in
        // the unit loop below.
        foreach (City city in map.GetCities())
        {
            UpdateCity(city, map, deltaTime);
        }

        // Iterates over a snapshot of the list; dead units are skipped here and removed together
        // afterwards.
        foreach (Unit unit in map.Units.ToArray())
        {
            if (!unit.Alive)
            {
                continue;
            }
            // Targets are refreshed every tick; a unit with an attack target fights instead of
            // moving.
            unit.UpdateTargets();
            if (unit.AttackTarget != null)
            {
                unit.Attack(deltaTime);
            }
            else
            {
                unit.Move(deltaTime);
            }
        }

        RemoveDeadUnits(map);

        // A mapTime of zero or less means no time limit; otherwise the remaining time is clamped
        // at zero.
        if (gameState.MapConfig.mapTime > 0)
        {
            timeLeft = TSMath.Max(timeLeft - deltaTime, FP.Zero);
        }

        CheckEndOfMatch(map);
    }

    private void UpdateCity(City city, GameMap map, FP deltaTime)
    {
        if (city.Hitpoints < city.MaxHitpoints)
        {
            // Regeneration is capped: 95 of 100 hitpoints with rate 10 over a 1 s tick give 100,
            // not 105.
            city.Hitpoints = TSMath.Min(city.Hitpoints + city.RegenerationRate * deltaTime, city.MaxHitpoints);
        }

        Production production = city.Production;
        // Production pauses while the city reports full; progress is neither gained nor counted
        // down then.
        if (production != null && !city.IsFull())
        {
            // Progress is tick time times the rate for the produced unit type; it fills the
            // current unit and counts down the order's remaining amount.
            FP progress = deltaTime * city.GetProductionRate(production.UnitClass.UnitTypeID);
            city.ProductionProgress += progress;
            city.RemainingProductions -= progress;
            // At most one unit per tick; the excess carries over, e.g. costs 10 and progress 10.5
            // leave 0.5.
            if (city.ProductionProgress >= production.ProductionCosts)
            {
                city.ProductionProgress -= production.ProductionCosts;
                Unit unit = city.ProduceUnit();
                if (unit != null)
                {
                    map.Units.Add(unit);
                }
            }
            // Once the order's remaining amount is used up, the city's production is cleared.
            if (city.RemainingProductions <= 0)
            {
                city.ApplyProduction(null);
            }
        }

        List<UnitStack> enemies = city.Stack.GetEnemyUnitsAround();
        List<Connection> activeConnections = city.Connections.FindAll(c => c.IsActive(city.LocationID));
        foreach (Unit unit in city.Stack.Units)
        {
            if (enemies.Count > 0)
            {
                // Every garrison unit gets the first enemy stack as its defense target, whatever
                // the unit's owner.
                unit.AssignDefenseTarget(enemies[0]);
            }
            // Owner's idle units are spread round-robin: with 3 active connections and
            // LastConnection 2, the next unit goes to index 0, then 1; the modulo also keeps the
            // index in range when fewer connections are active.
            if (activeConnections.Count > 0 && unit.HasReachedTarget && unit.OwnerID == city.OwnerID)
            {
                city.LastConnection = (city.LastConnection + 1) % activeConnections.Count;
                unit.AssignTarget(activeConnections[city.LastConnection].GetOtherCity(city).Stack);
            }
        }
    }

    private void RemoveDeadUnits(GameMap map)
    {
        // A dead unit of the local player counts as a death, any other as a kill.
        int localPlayerID = InputController.instance.localPlayerController.PlayerID;
        foreach (Unit unit in map.Units.ToArray())
        {
            if (unit.Alive)
            {
                continue;
            }
            // Leaving both the stack and the map list keeps the unit out of stack sizes and defeat
            // checks.
            unit.Stack.Units.Remove(unit);
            map.Units.Remove(unit);
            if (unit.OwnerID == localPlayerID)
            {
                stats.InsertUnitDeath(unit.UnitClass.ClassID);
            }
            else
            {
                stats.InsertUnitKill(unit.UnitClass.ClassID);
            }

            UnitView view = unit.UnitView;
            if (view != null)
            {
                if (view.deadEffect != null)
                {
                    string key = "dead_" + unit.UnitClass.ClassID;
                    // A pooled death effect is reused when available; otherwise a new one is
                    // created and tagged with the same pool key.
                    if (!CreatePooledParticleSystem(key, view.transform.position, Quaternion.identity))
                    {
                        GameObject effect = (GameObject)Instantiate(view.deadEffect, view.transform.position, Quaternion.identity);
                        effect.GetComponent<ParticleSystemAutoDestroy>().poolKey = key;
                        newPooledObjectCount++;
                    }
                }
                // The view is pooled per class and owner and deactivated, ready for
                // PullFromUnitPool.
                PushToPool(UnitPoolKey(unit.UnitClass.ClassID, unit.OwnerID), view.gameObject);
                view.gameObject.SetActive(false);
            }
        }
    }

    private void CheckEndOfMatch(GameMap map)
    {
        int localPlayerID = InputController.instance.localPlayerController.PlayerID;
        int opponentID = InputController.instance.opponentPlayerController.PlayerID;
        bool timeUp = gameState.MapConfig.mapTime > 0 && timeLeft <= 0;
        bool localDefeated = IsDefeated(map, localPlayerID);
        bool opponentDefeated = IsDefeated(map, opponentID);
        if (!timeUp && !localDefeated && !opponentDefeated)
        {
            return;
        }

        int localCities = CountCities(map, localPlayerID);
        int opponentCities = CountCities(map, opponentID);
        if (localDefeated || opponentDefeated)
        {
            // Defeat means no cities and no units; both defeated in one tick gives the neutral ID,
            // a draw.
            winnerID = localDefeated == opponentDefeated ? Player.neutralPlayerID : (localDefeated ? opponentID : localPlayerID);
        }
        else
        {
            // Otherwise time is up and city counts decide, e.g. 4 cities against 3 win, equal
            // counts draw.
            winnerID = localCities == opponentCities ? Player.neutralPlayerID : (localCities > opponentCities ? localPlayerID : opponentID);
        }
        // Each side's points are its city count; SubmitScore later sends the local one.
        gameState.GetPlayerByID(localPlayerID).TotalPoints = localCities;
        gameState.GetPlayerByID(opponentID).TotalPoints = opponentCities;
        EndMatch(map);
    }

    private static bool IsDefeated(GameMap map, int playerID)
    {
        return CountCities(map, playerID) == 0 && !map.Units.Exists(u => u.OwnerID == playerID);
    }

    private static int CountCities(GameMap map, int playerID)
    {
        return map.GetCities().FindAll(c => c.OwnerID == playerID).Count;
    }

    private void EndMatch(GameMap map)
    {
        gameOver = true;
        Player player = InputController.instance.localPlayerController.player;
        bool won = winnerID == player.PlayerID;
        bool draw = winnerID == Player.neutralPlayerID;
        bool tutorial = gameState.MapConfig.IsTutorialMap;
        string playerID = DataManager.Instance.GetGameSparksID();

        List<int> gifts = new List<int>();
        // Only a win grants gifts: tutorial maps use the tutorial's list, arena maps the forced
        // gifts and random cards only when none are forced.
        if (won)
        {
            if (tutorial)
            {
                gifts = TutorialController.Instance.GiftedCards;
            }
            else
            {
                gifts = Mod.Instance.GetForcedGifts();
                if (gifts.Count == 0)
                {
                    gifts = GameSparksManager.Instance.DrawRandomCardsToGift(minGifts, maxGifts);
                }
            }
        }
        // Each entry adds one copy, so a card ID listed twice adds two.
        foreach (int cardID in gifts)
        {
            GameSparksManager.Instance.AddCardToInventory(cardID, 1);
        }

        if (tutorial)
        {
            TrackingController.Instance.SendTutorialActivity(playerID, gameState.MapConfig.mapName, won);
        }
        else
        {
            bool vsAI = InputController.instance.opponentPlayerController is AiActionsController;
            // The third flag is set when the match is neither won nor drawn.
            GameSparksManager.Instance.SubmitScore(player.TotalPoints, won ? 1 : 0, draw ? 1 : 0, !won && !draw ? 1 : 0, vsAI);
        }

        PerformanceStats performance = new PerformanceStats();
        performance.playerID = playerID;
        // With no sampled frames minFPS would still be float.MaxValue and the average would divide
        // by zero, so both report 0.
        performance.minFPS = frames > 0 ? minFPS : 0f;
        performance.maxFPS = maxFPS;
        performance.avgFPS = frames > 0 ? fpsSum / frames : 0f;
        // Elapsed real time is truncated to whole seconds.
        performance.timeElapsed = (int)(Time.time - matchStartTime);
        performance.numUnits = map.Units.Count;
        TrackingController.Instance.SendPerformanceData(performance);

        ShowResult(won, draw, gifts);
    }

    private void ShowResult(bool won, bool draw, List<int> gifts)
    {
        resultPanel.SetActive(true);
        resultText.text = draw ? "Draw" : (won ? "Victory" : "Defeat");
        // Old gift cards are removed so the panel shows only this match's gifts.
        Utils.DestroyAllChildren(giftContainer.gameObject);
        foreach (int cardID in gifts)
        {
            GameObject gift = Instantiate(giftCardPrefab);
            gift.transform.SetParent(giftContainer, false);
            gift.GetComponentInChildren<Text>().text = Mod.Instance.GetCardByID(cardID).PopupTitle;
            gift.GetComponent<GiftCardRotater>().InitializeRotator();
        }
    }

    /// <summary>
    /// The result panel's button: the tutorial goes on (or starts the map again), a match leaves the room.
    /// </summary>
    public void OnResultButtonClicked()
    {
        if (gameState.MapConfig.IsTutorialMap)
        {
            TutorialController.Instance.OnTutorialEnded();
        }
        else
        {
            InputController.instance.localPlayerController.QuitToLobby();
        }
    }

    /// <summary>
    /// Photon: once the room is left, the menu comes back.
    /// </summary>
    void OnLeftRoom()
    {
        SceneManager.LoadScene(menuScene);
    }

    #region Pools
    private static string UnitPoolKey(int unitClassID, int ownerID)
    {
        // E.g. class 2 of player 1 gives unit_2_1.
        return "unit_" + unitClassID + "_" + ownerID;
    }

    public GameObject PullFromUnitPool(Unit unit, int ownerID)
    {
        // Null when the pool is empty; then the caller has to create a view itself.
        GameObject pooled = Pull(UnitPoolKey(unit.UnitClass.ClassID, ownerID));
        if (pooled != null)
        {
            pooled.SetActive(true);
        }
        return pooled;
    }

    public void PushToPool(string key, GameObject pooledObject)
    {
        if (!pools.ContainsKey(key))
        {
            pools[key] = new List<GameObject>();
        }
        pools[key].Add(pooledObject);
    }

    /// <summary>
    /// Plays a pooled particle system of that key at the position; false when the pool has none.
    /// </summary>
    public bool CreatePooledParticleSystem(string key, Vector3 position, Quaternion rotation)
    {
        GameObject pooled = Pull(key);
        if (pooled == null)
        {
            return false;
        }
        pooled.transform.position = position;
        pooled.transform.rotation = rotation;
        pooled.SetActive(true);
        return true;
    }

    private GameObject Pull(string key)
    {
        List<GameObject> pool;
        if (!pools.TryGetValue(key, out pool))
        {
            return null;
        }
        // Objects destroyed while pooled compare equal to null in Unity, so they are dropped until
        // a live one is found or the pool is empty.
        while (pool.Count > 0)
        {
            GameObject pooled = pool[pool.Count - 1];
            pool.RemoveAt(pool.Count - 1);
            if (pooled != null)
            {
                return pooled;
            }
        }
        return null;
    }
    #endregion
}
