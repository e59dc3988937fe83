/*
 * Turns pointer input on the map into player commands and creates the two ActionsControllers that
 * carry them out. Start picks the opponent: a copy of the AI prefab when there is no room or only
 * one player, otherwise a plain ActionsController. In Update, a press on an own city starts a road
 * drag and a press off any city starts a swipe. On release the code either sends
 * EstablishConnection, or sends RemoveConnection for each road the swipe line crosses.
 * connectionSource and the swipe fields carry state from the press frame to the release frame and
 * are cleared on every release, while views read IsHighlighted and IsActiveTarget to mark cities.
 */
using TrueSync;
using UnityEngine;

/// <summary>
/// Creates the players' controllers and turns the local player's input into commands: cards dropped
/// on cities, roads drawn from an own city to a neighbour, and swipes that cut roads.
/// </summary>
public class InputController : TrueSyncBehaviour
{
    /// <summary>
    /// The first InputController to wake becomes the shared instance; any later one leaves it
    /// unchanged.
    /// </summary>
    public static InputController instance = null;

    public ActionsController localPlayerController;
    public ActionsController opponentPlayerController;

    [Tooltip("The controller of the AI opponent, created when the room holds one player.")]
    public AiActionsController aiActionsControllerPrefab;

    /// <summary>
    /// The card being dragged, set from outside through ActiveCard; IsHighlighted reads it first,
    /// so a dragged card decides the highlight before any road drag.
    /// </summary>
    private Card activeCard;

    /// <summary>
    /// The own city a road is being drawn from, while the pointer is held.
    /// </summary>
    private City connectionSource;

    /// <summary>
    /// True from a press on empty ground until the next release; swipeStart is fixed at the press,
    /// and GetConnectionCutIndex reports cuts only while this is set.
    /// </summary>
    private bool swiping;
    private Vector3 swipeStart;
    private Vector3 swipeEnd;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    void Start()
    {
        localPlayerController = new GameObject("LocalPlayerController").AddComponent<ActionsController>();
        // A null room means no network room at all; both that case and a room of one player get
        // the AI controller.
        if (PhotonNetwork.room == null || PhotonNetwork.room.PlayerCount == 1)
        {
            opponentPlayerController = Instantiate(aiActionsControllerPrefab);
        }
        else
        {
            opponentPlayerController = new GameObject("OpponentController").AddComponent<ActionsController>();
        }
    }

    /// <summary>
    /// A player without a deck gets the mod's stored deck and a filled hand, while an existing deck
    /// is kept. The leaderboard entry arrives later through OnLeaderboardEntryFetched.
    /// </summary>
    public override void OnSyncedStartLocalPlayer()
    {
        Player player = localPlayerController.player;
        if (player.Deck == null)
        {
            player.Deck = Mod.Instance.StoredDeck;
            player.FillHand();
        }
        localPlayerController.RegisterPlayerName(DataManager.Instance.GetPlayerName());
        DataManager.Instance.LeaderBoardEntryData.RequestData(OnLeaderboardEntryFetched);
    }

    private void OnLeaderboardEntryFetched(LeaderboardData data)
    {
        localPlayerController.RegisterPlayerLeaderboardData(data.leaderboardEntry);
    }

    public Card ActiveCard
    {
        get { return activeCard; }
        set { activeCard = value; }
    }

    void Update()
    {
        // Input is ignored until the controller, its player and the map exist, because every
        // branch below reads at least one of them.
        if (localPlayerController == null || localPlayerController.player == null || GameStateManager.GetMap() == null)
        {
            return;
        }

        // A gesture starts only when no card is dragged and the game is not over; a press on
        // another player's city starts neither a road nor a swipe.
        if (Input.GetMouseButtonDown(0) && CardView.dragItem == null && !GameStateManager.instance.gameOver)
        {
            City city = GetCityAtMouse();
            if (city == null)
            {
                swiping = true;
                swipeStart = PointerOnMap();
            }
            else if (city.OwnerID == localPlayerController.PlayerID)
            {
                connectionSource = city;
            }
        }

        // Refreshed every frame while the button is held, so at release swipeEnd is the last
        // pointer position on the map.
        if (swiping)
        {
            swipeEnd = PointerOnMap();
        }

        if (Input.GetMouseButtonUp(0))
        {
            // A road is requested only on release over a different city that the source already
            // has a Connection to; a release on empty ground or on the source itself sends
            // nothing.
            if (connectionSource != null)
            {
                City target = GetCityAtMouse();
                if (target != null && target != connectionSource && connectionSource.GetConnectionToCity(target.LocationID) != null)
                {
                    localPlayerController.EstablishConnection(connectionSource.LocationID, target.LocationID);
                }
            }
            // Every connection is tested against the swipe line, so one swipe can cut several
            // roads, each at the segment it crosses.
            if (swiping)
            {
                foreach (Connection connection in GameStateManager.GetMap().GetConnections())
                {
                    int segmentIndex = GetConnectionCutIndex(connection);
                    if (segmentIndex >= 0)
                    {
                        localPlayerController.RemoveConnection(connection.ConnectionID, segmentIndex);
                    }
                }
            }
            // Both gestures end on any release, including one whose press was ignored above.
            connectionSource = null;
            swiping = false;
        }
    }

    /// <summary>
    /// Where the pointer's ray meets the map's ground.
    /// </summary>
    private Vector3 PointerOnMap()
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        // The ray is followed until its y is zero, with t = origin.y / -direction.y; a ray
        // starting at y 10 and pointing straight down (direction.y -1) gives t = 10, a point on
        // the ground plane y = 0.
        return ray.GetPoint(ray.origin.y / -ray.direction.y);
    }

    public City GetCityAtMouse()
    {
        Vector3 point = PointerOnMap();
        City nearest = null;
        // Among the cities whose CityRadius contains the point, the closest centre wins, so
        // overlapping radii resolve to the nearer city; the result is null when the point is
        // inside none of them.
        float nearestDistance = float.MaxValue;
        foreach (City city in GameStateManager.GetMap().GetCities())
        {
            float distance = Vector3.Distance(point, city.transform.position);
            if (distance <= city.CityRadius && distance < nearestDistance)
            {
                nearest = city;
                nearestDistance = distance;
            }
        }
        return nearest;
    }

    public void OnApplyCardInputGiven(City city, Card card)
    {
        localPlayerController.ApplyCardToProvince(card.CardTypeID, city.LocationID);
    }

    public bool IsHighlighted(City city)
    {
        // A dragged card lights up own cities, and it also lights up enemy cities if the card
        // applies to them; a road drag lights up the cities the source has a connection to.
        if (activeCard != null)
        {
            return city.OwnerID == localPlayerController.PlayerID || activeCard.IsApplicableToEnemyCity();
        }
        if (connectionSource != null)
        {
            return connectionSource.GetConnectionToCity(city.LocationID) != null;
        }
        return false;
    }

    public bool IsActiveTarget(City city)
    {
        // A city is the active target only when it is highlighted and is also the city
        // GetCityAtMouse picks.
        return IsHighlighted(city) && GetCityAtMouse() == city;
    }

    /// <summary>
    /// The segment of an active road of the local player that the current swipe crosses, or -1.
    /// </summary>
    public int GetConnectionCutIndex(Connection connection)
    {
        // Only initialized roads that are active for the local player can be cut, and only during
        // a swipe.
        if (!swiping || !connection.IsInitialized() || !connection.IsActiveForPlayer(localPlayerController.PlayerID))
        {
            return -1;
        }
        Vector3 roadStart = connection.StartPoint.ToVector();
        Vector3 road = connection.EndPoint.ToVector() - roadStart;
        Vector3 swipe = swipeEnd - swipeStart;
        // The swipe and the road are crossed as segments in the x-z plane, and y is ignored. The
        // denominator is the cross product of their directions and is near zero when they run
        // parallel, so no single crossing exists.
        float denominator = swipe.x * road.z - swipe.z * road.x;
        if (Mathf.Abs(denominator) < 1e-6f)
        {
            return -1;
        }
        Vector3 offset = roadStart - swipeStart;
        // The code solves swipeStart + s·swipe = roadStart + r·road for s (alongSwipe) and r
        // (alongRoad). The segments themselves cross only when both values lie in [0, 1].
        float alongSwipe = (offset.x * road.z - offset.z * road.x) / denominator;
        float alongRoad = (offset.x * swipe.z - offset.z * swipe.x) / denominator;
        if (alongSwipe < 0f || alongSwipe > 1f || alongRoad < 0f || alongRoad > 1f)
        {
            return -1;
        }
        // The road fraction maps to a segment index: with 4 segments, 0.6 gives (int)2.4 = 2, and
        // a crossing at exactly 1.0 gives 4, which is clamped to the last index, 3.
        return Mathf.Min((int)(alongRoad * connection.Segments.Length), connection.Segments.Length - 1);
    }
}
