/*
 * Drives a computer opponent inside TrueSync's synced update. Once the local player's rating is
 * known, it configures itself. After that, a decision is triggered by a timer, by enough enemy
 * commands, or by action points piling up. Each decision rebuilds, scores and sorts every
 * candidate connection and production move, then runs one random pick from a window whose position
 * depends on difficulty. Difficulty also sets the action-point threshold, and the rebuilt lists
 * stay in shared fields until the next rebuild.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TrueSync;

public class AiActionsController : ActionsController
{
    public enum AIDifficulty { BEGINNER = 0x000, EASY = 0x001, NORMAL = 0x002, HARD = 0x003, VERYHARD = 0x004, INSANE = 0x005 };
    /// <summary>
    /// Rating figure for each difficulty. From EASY upward it equals the lower bound of the band
    /// InitAiPlayer maps to that difficulty; for example, NORMAL is 1440.
    /// </summary>
    public int ELO { 
        get {
            switch ( this.difficulty )
            {
                case AIDifficulty.BEGINNER: return 1400;
                case AIDifficulty.EASY: return 1420;
                case AIDifficulty.NORMAL: return 1440;
                case AIDifficulty.HARD: return 1460;
                case AIDifficulty.VERYHARD: return 1480;
                case AIDifficulty.INSANE: return 1500;
                default: return 1400;
            }
        } }

    /// <summary>
    /// Seconds between timed decisions. Zero switches to counting enemy commands instead.
    /// </summary>
    private FP aiActionInterval = 2;
    private FP lastAiActionTime;
    /// <summary>
    /// Decisions per enemy command, used only when aiActionInterval is zero. A value of zero
    /// disables this mode as well.
    /// </summary>
    private FP aiActionsPerPlayerAction = 0;
    private int playerActionCount;
    private List<AiAction> possibleProductionActions;
    private List<AiAction> possibleConnectionActions;
    /// <summary>
    /// Latch so that crossing the action-point threshold triggers one decision, not one per tick.
    /// </summary>
    private bool executeAIForActionPoint = false;

    private bool initNeeded = true;

    private AIDifficulty difficulty = AIDifficulty.BEGINNER;

    /// <summary>
    /// Inverse of difficulty: BEGINNER gives 5 and INSANE gives 0. It is the start of the pick
    /// window in the sorted lists, and 6 plus this value is the action-point threshold.
    /// </summary>
    private int DifficultyValue
    {
        get
        {
            return 5 - (int)difficulty;
        }
    }

    // Use this for initialization
    public void Start() {
        base.Start();
    }

    public override void OnSyncedStart()
    {
        base.OnSyncedStart();
    }

    public override void OnSyncedStartLocalPlayer()
    {
        base.OnSyncedStartLocalPlayer();
    }

    public override void OnSyncedUpdate()
    {
        base.OnSyncedUpdate();
        // Initialisation waits for the local player's leaderboard entry with a nonzero rating,
        // because InitAiPlayer may read that rating to choose difficulty. Until then the AI does
        // nothing.
        if(this.initNeeded && InputController.instance.localPlayerController != null && InputController.instance.localPlayerController.player != null)
        {
            if(InputController.instance.localPlayerController.player.LeaderboardEntry != null && InputController.instance.localPlayerController.player.LeaderboardEntry.elo != 0)
            {
                InitAiPlayer();
                this.initNeeded = false;
            }
        }

        if (this.initNeeded)
        {
            return;
        }

        bool performNewActions = false;

        // Take new actions based on the time passed...
        if (aiActionInterval > 0) {
            // Compares against TrueSync's synced time and moves the reference point only when the
            // interval has passed.
            if (TrueSyncManager.Time - lastAiActionTime > aiActionInterval) {
                lastAiActionTime = TrueSyncManager.Time;
                performNewActions = true;
            }
            // ... or based on the players actions
        } else if (aiActionsPerPlayerAction != 0) {
            // Fires once the enemy command count reaches 1 divided by the ratio. For example, 0.5
            // needs 2 commands, while 2 needs only 1 because the count must reach 0.5. The counter
            // then restarts at zero.
            if(playerActionCount >= (1 / aiActionsPerPlayerAction)) {
                playerActionCount = 0;
                performNewActions = true;
            }
        }

        // Extra decision when action points exceed 6 plus DifficultyValue, which is 11 for
        // BEGINNER and 6 for INSANE. The latch allows one such trigger until points drop below the
        // threshold again; at exactly the threshold it neither sets nor resets.
        if(this.player.ActionPoints > (6 + DifficultyValue) && !this.executeAIForActionPoint)
        {
            this.executeAIForActionPoint = true;
            performNewActions = true;
        }

        if(this.player.ActionPoints < (6 + DifficultyValue))
        {
            this.executeAIForActionPoint = false;
        }

        if (performNewActions) {
            this.UpdatePossibleActions();

            //connection actions
            int startIndex = DifficultyValue;
            // The lists are sorted best first, so INSANE (0) draws from the window starting at the
            // top entry, while BEGINNER (5) starts after the five best.
            int endIndex = DifficultyValue + 4;

            //security checks
            startIndex = System.Math.Min(startIndex, this.possibleConnectionActions.Count - 1); //start index is at most the last index of the action list
            endIndex = System.Math.Min(endIndex, this.possibleConnectionActions.Count); //end index is at most the size of the action list

            if (this.possibleConnectionActions.Count > 0)
            {
                int random = TSRandom.Range(startIndex, endIndex);
                // At most one connection action and one production action run per decision,
                // whatever triggered it.
                this.possibleConnectionActions[random].ExecuteAction(this);
            }

            //production
            startIndex = System.Math.Min(DifficultyValue, this.possibleProductionActions.Count - 1);
            endIndex = System.Math.Min(DifficultyValue + 4, this.possibleProductionActions.Count);

            if (this.possibleProductionActions.Count > 0)
            {
                int random = TSRandom.Range(startIndex, endIndex);
                this.possibleProductionActions[random].ExecuteAction(this);
            }
        }
    }

    protected override void RegisterEnemyCommand(PlayerCommand command) {
        // Every enemy command is counted in either mode, but the count is only reset by the
        // per-command trigger.
        playerActionCount++;
    }

    /// <summary>
    /// Rebuilds both candidate lists from the current map and hand, scores each action against this
    /// controller, then sorts. Scoring must come before Sort because CompareTo reads the cached
    /// values.
    /// </summary>
    private void UpdatePossibleActions() {
        this.possibleConnectionActions = new List<AiAction>();
        this.possibleProductionActions = new List<AiAction>();

        this.AddPossibleConnectionActions(possibleConnectionActions);
        this.AddPossibleProductionActions(possibleProductionActions);

        this.possibleConnectionActions.ForEach(action => action.UpdateActionValue(this));
        this.possibleProductionActions.ForEach(action => action.UpdateActionValue(this));

        this.possibleConnectionActions.Sort();
        this.possibleProductionActions.Sort();
    }

    /// <summary>
    /// Adds one directed action per owned end of each connection, starting from the owned city. A
    /// connection between two owned cities yields both directions.
    /// </summary>
    private void AddPossibleConnectionActions(List<AiAction> possibleActions) {
        GameMap gameMap = GameStateManager.GetMap();
        int ownPlayerID = this.PlayerID;

        foreach (Connection connection in gameMap.GetConnections()) {
            if (connection.GetCityA().OwnerID == ownPlayerID) {
                possibleActions.Add(new AiConnectionAction(connection.CityA, connection.CityB));
            }
            if (connection.GetCityB().OwnerID == ownPlayerID) {
                possibleActions.Add(new AiConnectionAction(connection.CityB, connection.CityA));
            }
        }
    }

    /// <summary>
    /// Pairs every owned city with every production card in hand, so 2 cities and 3 cards give 6
    /// actions. Duplicate cards give duplicate actions, and a hand with no production cards gives
    /// none.
    /// </summary>
    private void AddPossibleProductionActions(List<AiAction> possibleActions) {
        GameMap gameMap = GameStateManager.GetMap();
        int ownPlayerID = this.PlayerID;

        List<Production> productionCards = new List<Production>();
        foreach (Card card in this.player.Hand) {
            if (card is Production) {
                productionCards.Add((Production)card);
            }
        }

        if (productionCards.Count == 0) {
            return;
        }

        foreach (City city in gameMap.GetCities()) {
            if (city.OwnerID != ownPlayerID) {
                continue;
            }
            foreach (Production productionCard in productionCards) {
                possibleActions.Add(new AiProductionAction(city, productionCard));
            }
        }
    }

    /// <summary>
    /// Applies settings in layers. First comes the map's AI config for this player ID or built-in
    /// defaults. Then room properties may replace difficulty based on the local player's rating and
    /// swap the name for a random one. Finally it refills the hand and registers the name.
    /// </summary>
    public void InitAiPlayer() {
        MapConfig mapConfig = GameStateManager.instance.gameState.MapConfig;
        AiConfig aiConfig = null;

        if (mapConfig != null && mapConfig.aiConfigs != null) {
            // There is no break, so if several configs share this player ID, the last one wins.
            foreach (AiConfig config in mapConfig.aiConfigs) {
                if (config.playerID == this.PlayerID) {
                    aiConfig = config;
                }
            }
        }

        player.AiPlayer = true;

        // Set Name of Player
        if (aiConfig != null && aiConfig.playerName != null && aiConfig.playerName != string.Empty) {
            player.Name = aiConfig.playerName;
        } else {
            player.Name = "Seargent Enpeacee";
        }

        // Set Deck of Player
        if (aiConfig != null && aiConfig.deckCardIds != null && aiConfig.deckCardIds.Count > 0) {
            this.player.Deck = new List<Card>();
            foreach (int cardID in aiConfig.deckCardIds) {
                this.player.Deck.Add(Mod.Instance.GetCardByID(cardID));
            }
        } else {
            this.player.Deck = Mod.Instance.DebugDeck;
        }

        // Setup Difficulty of ai player
        if (aiConfig != null) {
            if (aiConfig.actionsPerSecond > 0) {
                // Actions per second become an interval; for example, 0.5 gives 2 seconds.
                aiActionInterval = 1 / aiConfig.actionsPerSecond;
            } else {
                // A rate of zero or less switches to per-command mode using the configured ratio.
                aiActionInterval = 0;
                aiActionsPerPlayerAction = aiConfig.aiActionsPerPlayerAction;
            }

            this.difficulty = aiConfig.difficulty;
        } else {
            // Without a config, the AI plays BEGINNER on a 2-second timer.
            this.difficulty = AIDifficulty.BEGINNER;
            this.aiActionInterval = 2;
        }

        if (PhotonNetwork.room != null && PhotonNetwork.room.CustomProperties != null)
        {

            object defaultDifficultyTemp;
            if (!PhotonNetwork.room.CustomProperties.TryGetValue("defaultDifficulty", out defaultDifficultyTemp))
            {
                // If the property is missing, the configured difficulty is kept.
                defaultDifficultyTemp = true;
            }

            object randomNameTemp;
            if (!PhotonNetwork.room.CustomProperties.TryGetValue("randomName", out randomNameTemp))
            {
                // If the property is missing, the name chosen above is kept.
                randomNameTemp = false;
            }

            if (!(bool)defaultDifficultyTemp)
            {

                // Reads the rating that OnSyncedUpdate waited for before calling this method.
                // Bands of 20 points map to difficulties; for example, 1455 gives NORMAL and 1500
                // or more gives INSANE.
                int elo = InputController.instance.localPlayerController.player.LeaderboardEntry.elo;

                if (elo < 1420)
                {
                    this.difficulty = AIDifficulty.BEGINNER;
                }
                else if (elo >= 1420 && elo < 1440)
                {
                    this.difficulty = AIDifficulty.EASY;
                }
                else if (elo >= 1440 && elo < 1460)
                {
                    this.difficulty = AIDifficulty.NORMAL;
                }
                else if (elo >= 1460 && elo < 1480)
                {
                    this.difficulty = AIDifficulty.HARD;
                }
                else if (elo >= 1480 && elo < 1500)
                {
                    this.difficulty = AIDifficulty.VERYHARD;
                }
                else
                {
                    this.difficulty = AIDifficulty.INSANE;
                }
            }

            if ((bool)randomNameTemp)
            {
                this.player.Name = Mod.Instance.RandomAIName();
            }
        }

        // Send player hand because we changed the deck
        this.player.FillHand();

        // Runs after any random rename, so the final name is the one registered.
        RegisterPlayerName(player.Name);
    }
}
