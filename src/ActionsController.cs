/*
 * Bridges a player's requested moves into the TrueSync lockstep loop. Public methods such as
 * EstablishConnection only enqueue a PlayerCommand tagged with this controller's player ID.
 * OnSyncedInput later dequeues one command per input tick, initializes it and sets
 * waitingForExecution. OnSyncedUpdate reads the synced input hash, rebuilds the command through
 * PlayerCommandFactory, and either executes it and clears the flag or hands it to
 * RegisterEnemyCommand. The flag is checked on every controller in the scene, so one pending local
 * command holds back all further queued commands, and action points regenerate each synced update
 * up to the mod's maximum.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TrueSync;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Api.Messages;
using GameSparks.RT;

public class ActionsController : TrueSyncBehaviour
{
    protected Queue<PlayerCommand> commandsQueue;
    public Player player;
    bool waitingForExecution = false;
    public void Start()
    {
        // Each controller claims the next unused player ID from the shared GameStateManager
        // counter, so IDs follow the order in which controllers start; players begin at half the
        // mod's action point maximum.
        int playerID = GameStateManager.instance.nextPlayerID;
        GameStateManager.instance.nextPlayerID++;      
        player = GameStateManager.instance.gameState.GetPlayerByID(playerID);
        player.ActionPoints = Mod.Instance.MaximumActionPoint/2;
        player.AiPlayer = false;
    }

    public override void OnSyncedUpdate()
    {
        // Regeneration scales with the synced delta time and is clamped; for example with maximum
        // 10, rate 2 and delta 0.1, a value of 9.9 would become 10.1 and is cut back to 10.
        if (this.player.ActionPoints < Mod.Instance.MaximumActionPoint)
        {
            this.player.ActionPoints += TrueSync.TrueSyncManager.DeltaTime * Mod.Instance.ActionPointRegenerationRate;
            if (this.player.ActionPoints > Mod.Instance.MaximumActionPoint)
            {
                this.player.ActionPoints = Mod.Instance.MaximumActionPoint;
            }
        }

        if (TrueSyncInput.GetAllInputs().Count > 0)
        {

            int hashId = TrueSyncInput.GetInt(0);//get hashId from input

            // A hash of 0 means no command arrived this tick.
            if (hashId != 0)
            {
                PlayerCommand pc = PlayerCommandFactory.GetPlayerCommand(hashId);
                if (pc.PlayerID == this.PlayerID)
                {
                    pc.ExecuteCommand();
                    waitingForExecution = false;
                }
                else
                {
                    this.RegisterEnemyCommand(pc);
                }
                
            }

        }

    }


	/// <summary>
	/// Hook for subclasses to track opponents' commands; the base class ignores them.
	/// </summary>
	protected virtual void RegisterEnemyCommand(PlayerCommand command){
		//no need for register Singleplayer game
	}

    public void EstablishConnection(int provinceA, int provinceB)
    {
        commandsQueue.Enqueue(new EstablishConnectionCommand(player.PlayerID, provinceA, provinceB));
    }


    public void RemoveConnection(int connectionID, int segmentIndex)
    {
        commandsQueue.Enqueue(new RemoveConnectionCommand(player.PlayerID, connectionID, segmentIndex));
    }


    public void ApplyCardToProvince(int cardTypeID, int province)
    {
        commandsQueue.Enqueue(new ApplyCardToProvinceCommand(player.PlayerID, cardTypeID, province));
    }

    public void ApplyCardToConnection(int cardTypeID, int connectionID)
    {
        commandsQueue.Enqueue(new ApplyCardToConnectionCommand(player.PlayerID, cardTypeID, connectionID));
    }

    public void RegisterPlayerName(string playerName)
    {
        commandsQueue.Enqueue(new RegisterPlayerNameCommand(player.PlayerID, playerName));
    }

    public void RegisterPlayerLeaderboardData(LeaderboardEntryData entry)
    {
        commandsQueue.Enqueue(new RegisterPlayerLeaderboardDataCommand(player.PlayerID, entry));
    }

    public override void OnSyncedStart()
    {
        // The queue only exists from here on, so the enqueue methods depend on OnSyncedStart
        // having run first.
        this.commandsQueue = new Queue<PlayerCommand>();
        base.OnSyncedStart();
    }

    public override void OnSyncedInput()
    {
        base.OnSyncedInput();

        if (this.commandsQueue.Count > 0 && !this.IsLocalActionControllerExecutingCommand())
        {
            PlayerCommand pc = this.commandsQueue.Dequeue();
            // While the game is paused, a dequeued command is dropped without being initialized
            // unless it registers a name or leaderboard data.
            if (!GameStateManager.instance.IsPaused || pc is RegisterPlayerNameCommand || pc is RegisterPlayerLeaderboardDataCommand)
            {
                pc.InitializeCommand();
                this.waitingForExecution = true;
            }
        }
    }

    public bool IsLocalActionControllerExecutingCommand()
    {
        ActionsController[] controllers = GameObject.FindObjectsOfType<ActionsController>();
        for (int i = 0; i < controllers.Length; i++)
        {
            if (controllers[i].waitingForExecution && controllers[i].IsLocalController())
            {
                return true;
            }
        }
        return false;
    }

    public bool IsLocalController()
    {
        // AI players count as local, so their pending commands also block the queue.
        return player.AiPlayer || this == InputController.instance.localPlayerController;
    }

    public void QuitToLobby()
    {
        if (PhotonNetwork.connected && PhotonNetwork.room != null)
        {

            PhotonNetwork.LeaveRoom();
            //return to main menu, once room is left
        }
    }

    public int PlayerID { get { return player.PlayerID; } }



}
