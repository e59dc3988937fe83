/*
 * Holds the client's server-backed data and timed events as a scene-persistent singleton. Awake
 * creates one GameData wrapper per GameSparks event key, each fetching and caching its own JSON
 * payload on request, and hooks the inventory wrapper so a freshly loaded deck can be saved
 * locally. Update polls the scheduled events each frame and processes those whose remaining time
 * has run out. Player name and GameSparks ID live in PlayerPrefs rather than in the wrappers.
 */
using System.Collections.Generic;
using UnityEngine;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Api.Messages;
using GameSparks.RT;
using System;
using UnityEngine.SceneManagement;

public class DataManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first DataManager to wake; later copies destroy themselves.
    /// </summary>
    private static DataManager _instance = null;

    private GameData<PlayerInventoryData> playerInventoryData;
    private GameData<PlayerProfileData> playerProfileData;
    private GameData<ModData> modData;
    private GameData<LeaderboardData> leaderBoardEntryData;
    private GameData<TutorialStatusData> tutorialStatusData;


    private List<ScheduledEvent> scheduledEvents = new List<ScheduledEvent>();
    private List<ScheduledEvent> finalizedEvents = new List<ScheduledEvent>();

    public GameData<PlayerInventoryData> PlayerInventoryData
    {
        get
        {
            return playerInventoryData;
        }

        set
        {
            playerInventoryData = value;
        }
    }

    public GameData<PlayerProfileData> PlayerProfileData
    {
        get
        {
            return playerProfileData;
        }

        set
        {
            playerProfileData = value;
        }
    }

    public GameData<ModData> ModData
    {
        get
        {
            return modData;
        }

        set
        {
            modData = value;
        }
    }

    public GameData<LeaderboardData> LeaderBoardEntryData
    {
        get
        {
            return leaderBoardEntryData;
        }

        set
        {
            leaderBoardEntryData = value;
        }
    }

    public GameData<TutorialStatusData> TutorialStatusData
    {
        get
        {
            return tutorialStatusData;
        }

        set
        {
            tutorialStatusData = value;
        }
    }

    public static DataManager Instance
    {
        get
        {
            return _instance;
        }
    }

    // Use this for initialization
    void Awake()
    {
        // Only the first instance initializes the wrappers and survives scene loads; any
        // duplicate, such as one in a reloaded scene, is destroyed.
        if (_instance == null)
        {
            _instance = this;
            this.leaderBoardEntryData = new GameData<LeaderboardData>("get_player_leaderboard_entry");
            this.modData = new GameData<ModData>("get_mod");
            this.playerProfileData = new GameData<PlayerProfileData>("get_player_profile");
            this.playerInventoryData = new GameData<PlayerInventoryData>("get_player_inventory");
            this.playerInventoryData.DefaultCallback = OnPlayerInventoryUpdated;
            this.tutorialStatusData = new GameData<TutorialStatusData>("get_tutorial_status");
            DontDestroyOnLoad(this.gameObject);



        }
        else
        {
            Destroy(this.gameObject);
        }
    }
	
    void Update()
    {
        // Expired events are gathered first and removed in a second loop, because removing from
        // scheduledEvents while enumerating it would throw.
        if (scheduledEvents.Count > 0)
        {
            foreach (ScheduledEvent scheduledEvent in scheduledEvents)
            {
                if (scheduledEvent.RemainingTime <= 0)
                {
                    finalizedEvents.Add(scheduledEvent);
                }
            }

            //clear all finalized events:
            foreach (ScheduledEvent finalizedEvent in finalizedEvents)
            {
                // finalizedEvents keeps its entries across frames, so this check stops an event
                // from being processed again once it has left scheduledEvents.
                if (scheduledEvents.Contains(finalizedEvent))
                {
                    scheduledEvents.Remove(finalizedEvent);
                    finalizedEvent.ProcessEvent();
                }
            }

        }
    }

    /// <summary>
    /// Marks every wrapper dirty so the next request refetches, and drops all pending and finalized
    /// events.
    /// </summary>
    public void ResetData()
    {
        this.playerInventoryData.ResetData();
        this.modData.ResetData();
        this.playerProfileData.ResetData();
        this.leaderBoardEntryData.ResetData();
        this.tutorialStatusData.ResetData();
        this.scheduledEvents = new List<ScheduledEvent>();
        this.finalizedEvents = new List<ScheduledEvent>();
    }

    public string GetPlayerName()
    {
        if (PlayerPrefs.HasKey("username"))
        {
            return PlayerPrefs.GetString("username");
        }
        else
        {
            // Without a stored name the fixed fallback "debug_user" is returned; the ID getter
            // below uses the same fallback.
            return "debug_user";
        }
    }

    public void SetPlayerName(string username)
    {
        PlayerPrefs.SetString("username", username);
    }

    public string GetGameSparksID()
    {

        if (PlayerPrefs.HasKey("userID"))
        {
            return PlayerPrefs.GetString("userID");
        }
        else
        {
            return "debug_user";
        }
    }

    public void SetGameSparksID(string userId)
    {
        PlayerPrefs.SetString("userID", userId);
    }

    #region EventManagement
    /// <summary>
    /// Linear search returning the first event with a matching id, or null when none matches.
    /// </summary>
    public ScheduledEvent GetEventByID(string id)
    {
        foreach(ScheduledEvent scheduledEvent in scheduledEvents)
        {
            if (scheduledEvent.id == id)
            {
                return scheduledEvent;
            }
        }
        return null;
    }

    public List<ScheduledEvent> ScheduledEvents
    {
        get
        {
            return scheduledEvents;
        }

        set
        {
            scheduledEvents = value;
        }
    }

    public List<CraftingEvent> CraftingEvents
    {
        get
        {
            List<CraftingEvent> craftingEvents = new List<CraftingEvent>();
            foreach(ScheduledEvent scheduledEvent in scheduledEvents)
            {
                // Exact type comparison, so subclasses of CraftingEvent are left out.
                if (scheduledEvent.GetType() == typeof(CraftingEvent))
                {
                    craftingEvents.Add((CraftingEvent)scheduledEvent);
                }
            }
            return craftingEvents;
        }
    }

    public List<ScheduledEvent> FinalizedEvents
    {
        get
        {
            return finalizedEvents;
        }
        set
        {
            finalizedEvents = value;
        }
    }

    /// <summary>
    /// Only notifies the event; this method does not remove it from the scheduled list.
    /// </summary>
    public void CancelScheduledEventLocally(string id)
    {
        ScheduledEvent scheduledEvent = GetEventByID(id);
        if(scheduledEvent != null)
        {
            scheduledEvent.OnEventCancelled();
        }
    }
    #endregion

    #region EventCallbacks
    public void OnPlayerInventoryUpdated(PlayerInventoryData data)
    {
        // GameData runs this callback before storing the new data, so Data here still holds the
        // previous value; the deck is saved locally only when there was no earlier deck, for
        // example on the first load.
        if (PlayerInventoryData.Data == null || PlayerInventoryData.Data.deck == null || PlayerInventoryData.Data.deck.Length == 0)
        {
            DeckManager.Instance.StorePlayerDeckLocally(new Deck(data.deck));
        }
    }
    #endregion

}
