/*
 * Wraps the GameSparks request API for a single persistent scene object, sending login, score,
 * inventory, crafting, deck, scheduled-event and mod-version requests and handling their
 * asynchronous responses. Most calls build a LogEventRequest with an event key and attributes,
 * send it, and act on the response in a callback. Inventory changes keep two pending-request
 * counters that Update polls each frame. When a counter reaches zero while its waiting flag is
 * set, the queued deck-setup or crafting listeners run once and the list is cleared. Server writes
 * mark the matching DataManager data as Dirty so it is refetched later.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameSparks.Core;
using GameSparks.Api;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using UnityEngine.UI;
using Melmera.Tracking;

public class GameSparksManager : MonoBehaviour {

	/// <summary>
	/// Holds the first instance created; any later copy destroys itself in Awake, so the static
	/// Instance getter always returns that first object.
	/// </summary>
	private static GameSparksManager instance = null;

    public bool authenticated = false;

    /// <summary>
    /// These flags pair with the pending counters below: a flag is set when a batch of card
    /// requests starts, and Update clears it once the matching counter drops to zero.
    /// </summary>
    public bool waitingForCraftInitialization = false;
    public bool waitingForDeckSetup = false;
    public bool deckSetupCompleted = false;

    /// <summary>
    /// Callbacks queued until the matching batch finishes; Update calls each one once and then
    /// swaps in a new empty list.
    /// </summary>
    public List<OnStartDeckSetupCompleted> setupDeckListeners;
    public List<OnCraftingInitializationCompleted> craftingInitializationListeners;

    public delegate void OnProcessCompleted(bool isCompleted, long processTime);
    public delegate void OnCraftingInitializationCompleted();
    public delegate void OnStartDeckSetupCompleted();
    public delegate void OnEventCreated(long creationTime, string id);

    GSEnumerable<LeaderboardDataResponse._LeaderboardData> scores;

    /// <summary>
    /// Counts add_card and remove_card requests that have been sent but not answered; each callback
    /// decrements its counter whether the request succeeded or failed.
    /// </summary>
    public int pendingAddCardActionsCount = 0;
    public int pendingRemoveCardActionsCount = 0;

    /// <summary>
    /// Keeps the first object alive across scene loads and disables screen sleep; duplicates that
    /// appear when a scene is reloaded are destroyed.
    /// </summary>
    void Awake(){
		if (instance == null) {
			instance = this;
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			DontDestroyOnLoad (gameObject);
		} else {
			Destroy (gameObject);
		}
	}

	/// <summary>
	/// The listener lists are created here rather than in Awake, so AddStartInventory and
	/// StartCrafting must not run before Start has run.
	/// </summary>
	void Start (){
        setupDeckListeners = new List<OnStartDeckSetupCompleted>();
        craftingInitializationListeners = new List<OnCraftingInitializationCompleted>();
    }

    /// <summary>
    /// Polls once per frame because the request callbacks only adjust counters; the listeners fire
    /// on the first frame where a waiting flag is set and its counter is zero.
    /// </summary>
    void Update()
    {
        // If the starting inventory has no cards, no add_card requests are sent, so this fires on
        // the very next frame.
        if (waitingForDeckSetup && pendingAddCardActionsCount == 0)
        {
            waitingForDeckSetup = false;
            // Once set, AddStartInventory returns at once for the rest of this object's lifetime.
            deckSetupCompleted = true;
            foreach(OnStartDeckSetupCompleted func in setupDeckListeners)
            {
                func();
            }

            // Replacing the list means each listener runs at most once per batch.
            setupDeckListeners = new List<OnStartDeckSetupCompleted>();
        }

        
        // Crafting waits only for remove_card replies; add_card replies do not affect it.
        if (waitingForCraftInitialization && pendingRemoveCardActionsCount == 0)
        {
            waitingForCraftInitialization = false;
            foreach (OnCraftingInitializationCompleted func in craftingInitializationListeners)
            {
                func();
            }

            craftingInitializationListeners = new List<OnCraftingInitializationCompleted>();
        }
    }

    public static GameSparksManager Instance
    {
		get{ return instance; }
	}

   //Authentification
    public void OnRegisterPlayer(string username,string password,Text errorMessage){
            // Registers with the username as both display name and login name, then always goes on
            // to a normal authentication, even when registration reports errors.
            new RegistrationRequest ()
                .SetDisplayName (username)
                .SetPassword (password)
                .SetUserName (username)
                .Send ((response) => {
                // NewPlayer is nullable, so a missing value is treated as not new.
                OnAuthenticatePlayer(username,password, errorMessage,response.NewPlayer ?? false);
            });
    }

    public bool IsLoggedIn()
    {
        return GS.Authenticated;
    }

    /// <summary>
    /// Checks an existing session by asking for account details; on error the login panel is shown
    /// instead.
    /// </summary>
    public void AuthenticatePlayer()
    {
        new AccountDetailsRequest().Send((response) =>
        {
            if (!response.HasErrors)
            {
                Debug.Log("Authenticatification successful, fetched player details.");
                MainMenu.instance.OnAuthentificationSuccessful(response.DisplayName, response.UserId, false);
            }
            else
            {
                MainMenu.instance.loginPanel.SetActive(true);
            }
        });
    }

    /// <summary>
    /// Clears the local flag and resets the GameSparks session; nothing here sends a request to the
    /// server.
    /// </summary>
    public void Logout()
    {
        authenticated = false;
        GS.Reset();
    }

    /// <summary>
    /// Shows the error text and hides the loading screen on failure; on success it hides the error
    /// text and passes the newPlayer flag on to the main menu.
    /// </summary>
    public void OnAuthenticatePlayer(string username,string password, Text errorMessage,bool newPlayer){
            new AuthenticationRequest ()
                .SetUserName (username)
                .SetPassword (password)
                .Send ((response) => {
                if (response.HasErrors)
                {
                    errorMessage.gameObject.SetActive(true);
                    errorMessage.text = "* Username password does not match";
                    LoadingScreen.Instance.HideLoadingScreen();
                }
                    else
                {
                    errorMessage.gameObject.SetActive(false);
                    Debug.Log("Authenticatification successful.");
                    MainMenu.instance.OnAuthentificationSuccessful(username, response.UserId, newPlayer);
                }

            });

    }

    /// <summary>
    /// The server receives hasFinished as 1 or 0 rather than as a boolean.
    /// </summary>
    public void UpdateTutorialStatus(bool hasFinished,int nextStep){

        // Marked dirty before the request is sent, so the data is refetched whether or not the
        // update succeeds.
        DataManager.Instance.TutorialStatusData.Dirty = true;
        LogEventRequest logEventRequest = new LogEventRequest ();

        logEventRequest.SetEventKey ("update_tutorial_status");
        logEventRequest.SetEventAttribute ("nextStep",nextStep);
        logEventRequest.SetEventAttribute ("hasFinished",hasFinished ? 1 : 0);

        logEventRequest.Send ((response) => {
            if(!response.HasErrors)
            {
                Debug.Log("Tutorial status updated successfully...");
            }
            else
            {
                Debug.Log("Error updating tutorial status...");
            }
        });
    }


	//Score POST Method
	public void SubmitScore(int score,int win,int draw,int lost, bool vsAI){

        // Reads the local player's current ELO; the new rating is calculated on the client and
        // sent to the server.
        int playerELO = InputController.instance.localPlayerController.player.LeaderboardEntry.elo;

        int opponentELO;

        // Without an opponent leaderboard entry, the AI prefab's ELO is used; if that is also
        // missing, the player's own ELO is used, so the rating change depends only on the result.
        if (InputController.instance.opponentPlayerController == null || InputController.instance.opponentPlayerController.player == null || InputController.instance.opponentPlayerController.player.LeaderboardEntry == null)
        {
            if (InputController.instance.aiActionsControllerPrefab == null)
            {
                Debug.LogWarning("AIActionsController is null!");
                opponentELO = playerELO;
            }
            else
            {
                opponentELO = InputController.instance.aiActionsControllerPrefab.ELO;
            }
        }
        else
        {
            opponentELO = InputController.instance.opponentPlayerController.player.LeaderboardEntry.elo;
        }

        // The result is WIN when win is 1, otherwise DRAW when draw is 1, otherwise LOST; for
        // example win=0, draw=0, lost=1 gives LOST.
        ELORating.MatchResult playerMatchResult = win == 1 ? ELORating.MatchResult.WIN : draw == 1 ? ELORating.MatchResult.DRAW : ELORating.MatchResult.LOST;
        GameStateManager.instance.stats.result = playerMatchResult;
        GameStateManager.instance.stats.playerID = DataManager.Instance.GetGameSparksID();

        int newELO = ELORating.GetPlayersNewScore(playerELO, opponentELO, playerMatchResult);

        // Match stats are sent as a separate request before register_score, and both requests
        // carry the same newELO value.
        instance.SubmitMatchStats(GameStateManager.instance.stats,score,newELO);

        // Match statistics go to tracking only for matches against another player; the match
        // activity call below runs in both cases.
        if (!vsAI){
            TrackingController.Instance.SubmitMatchStatistics(DataManager.Instance.GetGameSparksID(), "match_statistics", GameStateManager.instance.stats);
        }

        TrackingController.Instance.SendMatchActivity(DataManager.Instance.GetGameSparksID(), vsAI);

		LogEventRequest logEventRequest = new LogEventRequest ();

		logEventRequest.SetEventKey ("register_score");
		logEventRequest.SetEventAttribute ("score",score);
		logEventRequest.SetEventAttribute ("win",win);
		logEventRequest.SetEventAttribute ("lost",lost);
		logEventRequest.SetEventAttribute ("draw",draw);
		logEventRequest.SetEventAttribute ("elo",newELO);

		logEventRequest.Send ((response) => {
			if(!response.HasErrors)
			{
				// The leaderboard is reloaded only after the score has been accepted, so the
				// reload reflects the new entry.
				ReloadScores();
				Debug.Log("Score Posted Successfully...");
			}
			else
			{
				Debug.Log("Error Posting Score...");
			}
		});
	}
    
    /// <summary>
    /// Sends city, card-usage, kill and death statistics along with victory points and ELO; the
    /// last three are sent as JSON strings built by MatchStatistics.
    /// </summary>
    public void SubmitMatchStats(MatchStatistics statistics,int victoryPoint,int elo){
        // The leaderboard entry is marked dirty right away, while the profile is marked dirty only
        // in the success callback.
        DataManager.Instance.LeaderBoardEntryData.Dirty = true;
        LogEventRequest logEventRequest = new LogEventRequest ();
        logEventRequest.SetEventKey ("submit_match_stat");
        logEventRequest.SetEventAttribute ("victoryPoints",victoryPoint);
        logEventRequest.SetEventAttribute ("elo",elo);
        logEventRequest.SetEventAttribute ("citiesCaptured",statistics.cityCaptures);
        logEventRequest.SetEventAttribute ("citiesLost",statistics.cityLosts);
        logEventRequest.SetEventAttribute ("cardUsages",statistics.UsedCardJSON);
        logEventRequest.SetEventAttribute ("killCounts",statistics.UnitKillsJSON);
        logEventRequest.SetEventAttribute ("deathCounts",statistics.UnitDeathJSON);

        logEventRequest.Send ((response) => {
            if(!response.HasErrors)
            {
                DataManager.Instance.PlayerProfileData.Dirty = true;
                Debug.Log("Score Posted Successfully...");
            }
            else
            {
                Debug.Log("Error Posting Score...");
            }
        });
    }
        
    //Score GET Method
	public void ReloadScores(){
        // Clears the cached scores before the request, so GetScores returns null until a
        // successful reply arrives.
        SetScores(null);
        // Fetches the top 50 entries of the leaderboard with short code "scores".
        new LeaderboardDataRequest().SetLeaderboardShortCode("scores").SetEntryCount(50).Send((response) => {
			if (!response.HasErrors) {
				
                Debug.Log ("Found Leaderboard Data...");
                SetScores(response.Data);
                // This loop only logs each entry; the parsed values are not stored.
                foreach (LeaderboardDataResponse._LeaderboardData entry in scores) {
                    int rank = (int) entry.Rank;
                    string userName = entry.UserName;
                    string score = entry.JSONData["score"].ToString();
                    string win = entry.JSONData["win"].ToString();
                    string draw = entry.JSONData["draw"].ToString();
                    string lost = entry.JSONData["lost"].ToString();
                    string elo = entry.JSONData["elo"].ToString();
                    // Total games is win + draw + lost parsed as ints; for example 3, 1 and 2 give
                    // 6, and a non-numeric field makes int.Parse throw inside the callback.
                    int totalPlayed = int.Parse(win) + int.Parse(draw) + int.Parse(lost);

					Debug.Log ("Rank:" + rank + " Name:" + userName + " \n Total Played:" + totalPlayed + " \n Win:" + win + " \n Draw:" + draw + " \n Lost:" + lost + " \n Score:" + score + " \n ELO:" + elo);
				}

			} else {
				Debug.Log ("Error Retrieving Leaderboard Data...");
			}
		});
	}

  	/// <summary>
  	/// Returns null while a reload is in progress or after a failed reload.
  	/// </summary>
  	public GSEnumerable<LeaderboardDataResponse._LeaderboardData> GetScores(){
        return scores;
    }

    public void SetScores(GSEnumerable<LeaderboardDataResponse._LeaderboardData> data)
    {
        scores = data;
    }

    /// <summary>
    /// Picks cards by weight: each card's type ID is repeated in a pool once per point of
    /// GiftChanceFactor, and a pool slot is drawn uniformly for each gift.
    /// </summary>
    public List<int> DrawRandomCardsToGift(int minAmount, int maxAmount)
    {
        List<int> cardsToGift = new List<int>();

        // Reads the mod's card list; nothing is removed, because the draws only index into the
        // separate pool.
        List<Card> cardsWhichCanBeGiftedToUser = Mod.Instance.AllCards;

        List<int> giftChance = new List<int> ();
        
        // A card with a factor of 2 fills two slots and is twice as likely as a card with a factor
        // of 1; cards with zero or negative factors add no slots.
        foreach (Card card in cardsWhichCanBeGiftedToUser)
        {
            int loops = card.GiftChanceFactor;
            while (loops > 0)
            {
                loops--;
                giftChance.Add(card.CardTypeID);
            }
        }

        // The integer Random.Range excludes its maximum, so asking for 1 to 3 yields 1 or 2 gifts,
        // and equal bounds yield exactly that many.
        int numberOfGifts = UnityEngine.Random.Range(minAmount, maxAmount);

        while (numberOfGifts > 0) {
            numberOfGifts--;

            // Draws with replacement, so one card ID can be gifted more than once; an empty pool
            // makes the index 0 fail on the empty list.
            int randomIndex = UnityEngine.Random.Range (0, giftChance.Count);

            cardsToGift.Add (giftChance [randomIndex]);
        }
        return cardsToGift;
    }

    /// <summary>
    /// Sets up the starting deck on the server once; later callers during the same setup are only
    /// queued as listeners, and after completion the call does nothing.
    /// </summary>
    public void AddStartInventory(OnStartDeckSetupCompleted func)
    {
        if(deckSetupCompleted)
        {
            return;
        }

        DataManager.Instance.PlayerInventoryData.Dirty = true;

        Mod.Instance.ResetStoredDeck();

        // The callback is queued before the requests are sent, so a quick reply cannot finish the
        // batch before it is registered.
        setupDeckListeners.Add(func);
        // Only the first caller sends requests; the flag keeps repeated calls from adding the
        // starting cards twice.
        if (!waitingForDeckSetup)
        {
            waitingForDeckSetup = true;
            List<int> newStartInventory = Mod.Instance.InitialCardInventory;

            // Groups duplicate IDs into counts, so a list like [5, 5, 7] becomes two requests,
            // card 5 with amount 2 and card 7 with amount 1, instead of three.
            Dictionary<int, int> startInventoryAmounts = new Dictionary<int, int>();
            foreach (int cardID in newStartInventory)
            {
                if (startInventoryAmounts.ContainsKey(cardID))
                {
                    startInventoryAmounts[cardID]++;
                }
                else
                {
                    startInventoryAmounts[cardID] = 1;
                }
            }
            foreach (KeyValuePair<int, int> pair in startInventoryAmounts)
            {
                AddCardToInventory(pair.Key, pair.Value);
            }
        }
    }

    /// <summary>
    /// Skips the request when the local event is already marked as waiting for the server; an event
    /// unknown to DataManager is still sent.
    /// </summary>
    public void ProcessScheduledEvent(string id, OnProcessCompleted func)
    {
        if(DataManager.Instance.GetEventByID(id) != null && DataManager.Instance.GetEventByID(id).waitingForServer){
            return;
        }

        LogEventRequest logEventRequest = new LogEventRequest();

        logEventRequest.SetEventKey("process_scheduled_event");
        logEventRequest.SetEventAttribute("id", id);
        
        logEventRequest.Send((response) =>
        {
            if (!response.HasErrors)
            {
                // Missing fields default to a process time of 0 and isCompleted false; on error
                // the callback is never invoked.
                long processTime = response.ScriptData.GetNumber("processTime") ??  0;
                bool isCompleted = response.ScriptData.GetBoolean("isCompleted") ?? false;
                func(isCompleted, processTime);
            }
            else
            {
                Debug.Log("ERROR !!");
            }
        });
    }

    /// <summary>
    /// The callback receives the server's creation time and ID only on success, with 0 used when no
    /// time is returned.
    /// </summary>
    public void AddScheduledEvent(int eventTypeID, string eventDataJson, int duration, OnEventCreated func)
    {
        LogEventRequest logEventRequest = new LogEventRequest();

        logEventRequest.SetEventKey("add_scheduled_event");
        logEventRequest.SetEventAttribute("eventType", eventTypeID);
        logEventRequest.SetEventAttribute("eventData", eventDataJson);
        logEventRequest.SetEventAttribute("duration", duration);
        

        logEventRequest.Send((response) =>
        {
            if (!response.HasErrors)
            {
                long creationTime = response.ScriptData.GetNumber("creationTime") ?? 0;
                string creationID = response.ScriptData.GetString("id");
                func(creationTime, creationID);
            }
        });
    }

    /// <summary>
    /// Does nothing for unknown events or for events with a request already in flight, so one event
    /// has only one cancel request at a time.
    /// </summary>
    public void CancelScheduledEvent(string eventUID)
    {
        if (DataManager.Instance.GetEventByID(eventUID) == null || DataManager.Instance.GetEventByID(eventUID).waitingForServer)
        {
            return;
        }

        // Set before sending so that repeat calls are blocked until the reply arrives.
        DataManager.Instance.GetEventByID(eventUID).waitingForServer = true;

        LogEventRequest logEventRequest = new LogEventRequest();

        logEventRequest.SetEventKey("cancel_scheduled_event");
        logEventRequest.SetEventAttribute("eventUID", eventUID);

        logEventRequest.Send((response) =>
        {
            if (!response.HasErrors)
            {
                // The event removed locally is the one whose ID the server returns, not the ID
                // that was passed in.
                string eventCancelled = response.ScriptData.GetString("event-cancelled");
				
                DataManager.Instance.CancelScheduledEventLocally(eventCancelled);
            }
            else
            {
                // On failure the flag is cleared again so the cancel can be retried.
                DataManager.Instance.GetEventByID(eventUID).waitingForServer = false;
            }
		});
	}

    /// <summary>
    /// Each call is one server request; the pending counter is what AddStartInventory waits on
    /// through Update.
    /// </summary>
    public void AddCardToInventory(int cardID,int amount)
    {
        DataManager.Instance.PlayerInventoryData.Dirty = true;
        pendingAddCardActionsCount ++;

        LogEventRequest logEventRequest = new LogEventRequest ();

        logEventRequest.SetEventKey ("add_card");
        // The card ID is sent as a string short code, for example 12 becomes "12".
        logEventRequest.SetEventAttribute ("shortCode",cardID + string.Empty);
        logEventRequest.SetEventAttribute ("amount",amount);

        logEventRequest.Send ((response) => {
            if(!response.HasErrors)
            {
                // Decremented on both success and failure, so a failed request still lets the
                // deck-setup wait finish.
                pendingAddCardActionsCount --;
            }
            else
            {
                pendingAddCardActionsCount --;
                Debug.Log("There are errors ");
            }
        });
    }

    /// <summary>
    /// Mirrors AddCardToInventory, and the crafting wait in Update is tied to this counter.
    /// </summary>
    public void RemoveCardFromInventory(int cardID,int amount)
    {
        DataManager.Instance.PlayerInventoryData.Dirty = true;
        pendingRemoveCardActionsCount ++;

        LogEventRequest logEventRequest = new LogEventRequest ();

        logEventRequest.SetEventKey ("remove_card");
        logEventRequest.SetEventAttribute ("shortCode",cardID + string.Empty);
        logEventRequest.SetEventAttribute ("amount",amount);

        logEventRequest.Send ((response) => {
            if(!response.HasErrors)
            {
                pendingRemoveCardActionsCount --;
            }
            else
            {
                pendingRemoveCardActionsCount --;
                Debug.Log("There are errors ");
            }
        });
    }

    /// <summary>
    /// Sets the waiting flag before sending the removals; a recipe with no ingredients completes on
    /// the next frame.
    /// </summary>
    public void StartCrafting(CraftingRecipe recipe, OnCraftingInitializationCompleted func)
    {
        DataManager.Instance.PlayerInventoryData.Dirty = true;
        craftingInitializationListeners.Add(func);
        waitingForCraftInitialization = true;
        foreach(CraftingIngredient ingredient in recipe.ingredients)
        {
            RemoveCardFromInventory(ingredient.cardTypeID, ingredient.amount);
        }
        // The crafting event is scheduled straight away, without waiting for the ingredient
        // removals to be confirmed.
        CraftingEvent newCraftingEvent = new CraftingEvent(recipe.recipeID);
        newCraftingEvent.Schedule();
    }


	public void StorePlayerDeck(Deck deck)
    {
        // The deck is sent to the server as a single JSON string built with Unity's JsonUtility.
        string serialized = JsonUtility.ToJson(deck);
        LogEventRequest logEventRequest = new LogEventRequest ();

        logEventRequest.SetEventKey ("add_deck");
        logEventRequest.SetEventAttribute ("deck", serialized);
        
        logEventRequest.Send ((response) => {
            if(!response.HasErrors)
            {
                Debug.Log("deck stored successfully");
            }
            else
            {
                Debug.Log("deck store failed ");
            }
        });
    }

    public void LoadPlayerScheduledEvents()
    {
        LogEventRequest logEventRequest = new LogEventRequest ();


        logEventRequest.SetEventKey ("get_scheduled_events");

        logEventRequest.Send ((response) => {
            if(!response.HasErrors)
            {
                string serializedData = response.ScriptData.JSON;
                // The whole ScriptData JSON is deserialized into the event-set type, and the
                // events are then rebuilt from it.
                ScheduledEventSetData scheduledEventSetData = JsonUtility.FromJson<ScheduledEventSetData>(serializedData);
                ScheduledEvent.ResolveFromData(scheduledEventSetData);
            }
            else
            {
                Debug.Log("There are errors ");
            }
        });
    }

    public void SumbitNewModVersion()
    {
        LogEventRequest logEventRequest = new LogEventRequest();
        logEventRequest.SetEventKey("submit_new_mod_version");
        // Sends the current mod version ID; the result is only logged.
        logEventRequest.SetEventAttribute("versionID", Mod.Instance.VersionID);

        logEventRequest.Send((response) =>
        {
            if (!response.HasErrors)
            {
                Debug.Log("Mod Version Updated");
            }
            else
            {
                Debug.Log("There are errors ");
            }
        });
    }
}
