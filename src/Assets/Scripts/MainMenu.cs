/*
 * Runs the main menu scene, from login through the start of a match. After authentication, four
 * player data sets are requested, and Update polls them each frame; once none is dirty, the mod
 * version is checked and login completes. Login sends new or unfinished players into a tutorial
 * room; otherwise the arena view opens once the Photon lobby is joined. For matchmaking, a random
 * two-player room is joined or created, and Update loads the game scene when the room is full. If
 * no opponent turns up within a randomized time, it falls back to a single-player room. Flags such
 * as joinedLobby, waitingForOpponent and singlePlayerRequested carry state between Photon
 * callbacks and Update.
 */
using GameSparks.Api.Responses;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Events;
using UnityEngine.UI;
using Facebook.Unity;
using ExitGames.Client.Photon;

/// <summary>
/// Exposed through the static instance field so other components can reach the menu. Lobby and room
/// callbacks arrive through the Photon base class.
/// </summary>
public class MainMenu : Photon.PunBehaviour
{

    /// <summary>
    /// Awake assigns only when empty, so a second MainMenu leaves the first one registered.
    /// </summary>
    public static MainMenu instance = null;

    /// <summary>
    /// SelectPanelView matches panels by their ViewID, not by list position, so list order does not
    /// matter. If several panels share an ID, all of them are shown together.
    /// </summary>
    [Tooltip("Used to register the main views of the game and toggle between them. Indexes are given in MainViews enum")]
    public List<MainViewPanel> viewPanels;

    public enum MainViews
    {
        /// <summary>
        /// Selecting NONE matches no panel whose ID is a real view, so it hides every active panel
        /// that allows hiding.
        /// </summary>
        NONE = -1,
        ARENA = 0,
        DECK = 1,
        RANKING = 2,
        CRAFTING = 3
    }

    /// <summary>
    /// Base for the switchable views. Overriding OnViewHidden lets a panel refuse to be hidden,
    /// which cancels the switch.
    /// </summary>
    public abstract class MainViewPanel : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("The corresponding view to be linked in the main menu / button.")]
        private MainViews viewID;

        public MainViews ViewID
        {
            get { return viewID; }
            set { viewID = value; }
        }

        public virtual void OnViewShown() { }

        /// <summary>
        /// Returning false makes SelectPanelView stop before showing anything. Panels hidden
        /// earlier in the same call stay hidden.
        /// </summary>
        public virtual bool OnViewHidden() { return true; }
    }

    public Button FindOpponentButton;
    public DeckManagementPanel deckManagementPanel;
    public CraftingPanel craftingPanel;

    public GameObject loginPanel;
    public GameObject searchingOpponentPanel;
    public GameObject tournamentPanel;

    public CardInfoPopup cardInfoPopup;

    public ProfilePanel profilePanel;
    public CraftingSuccessPopup craftingSuccessPopup;

    /// <summary>
    /// Cleared on the first automatic authentication attempt or when the login panel is shown.
    /// Logout does not set it back to true.
    /// </summary>
    private bool tryAutoAuth = true;
    /// <summary>
    /// Set once the master client starts loading the game scene, which stops the room checks in
    /// Update from running again.
    /// </summary>
    private bool started = false;
    /// <summary>
    /// Makes OnInitializationCompleted run once per login. Logout clears it so the data check runs
    /// again.
    /// </summary>
    private bool isInitializationCompleted = false;
    private bool newPlayer = false;
    /// <summary>
    /// Set by LoadTutorial so that opening the menu does not hide the loading screen while the
    /// tutorial scene loads.
    /// </summary>
    private bool loadingGameScene = false;
    public bool cleanStart = false;

    public Text opponentCountDown;
    public Text opponentEstimate;

    public Button cancelfindOpponentButton;

    private bool waitingForOpponent = false;
    /// <summary>
    /// Set when the opponent search times out. Update consumes it once the lobby is joined again
    /// and the player is authenticated.
    /// </summary>
    private bool singlePlayerRequested = false;
    private float findOpponentStartTime = 0f;
    /// <summary>
    /// Seconds of waiting before falling back to a single-player game. Tournament rooms set it to
    /// float.MaxValue.
    /// </summary>
    private float maxOpponentSearchTime = 0f;
    private float estimateSearchTime = 0f;

    /// <summary>
    /// Set by OnJoinedLobby, and cleared by OnLeftLobby and by the search timeout.
    /// </summary>
    private bool joinedLobby = false;
    private bool menuInitialized = false;

    public bool muteAudio = true;

    // Marketing

    private Melmera.Tracking.MarketingStats marketingStats;

    // Tournament

    public bool tournamentMode = false;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    // Use this for initialization
    void Start()
    {
        // The doors close at once so the menu stays hidden until login and the lobby are ready.
        LoadingScreen.Instance.ImmediatelyCloseDoors();

        loginPanel.SetActive(false);
        searchingOpponentPanel.SetActive(false);

        SelectPanelView(MainViews.NONE);

        // Photon only matches players who connect with the same game version string.
        PhotonNetwork.ConnectUsingSettings("v1.0");
        // When the master client calls LoadLevel in Update, the other client in the room follows
        // into the same scene.
        PhotonNetwork.automaticallySyncScene = true;

        // Marketing

        marketingStats = new Melmera.Tracking.MarketingStats();

        // Skipped when Facebook is already initialized, for example when this scene is loaded
        // again.
        if (!FB.IsInitialized)
            FB.Init(OnFBInitialized, null);
    }

    void OnFBInitialized()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();

            FB.Mobile.FetchDeferredAppLinkData(OnFBDeepLinkFetched);
        }
        else
        {
            Debug.Log("Facebook initialization failed!");
        }
    }

    void OnFBDeepLinkFetched(IAppLinkResult result)
    {
        if (result == null || result.TargetUrl == null)
            return;

        // A matching link yields three groups. For example, r=12&placement=banner&c=3 stores r=12,
        // placement "banner" and c=3.
        string appLinkRegex = "ww2blitz://playnow\\?r=(\\d+)&placement=(\\w+)&c=(\\d+)";

        Regex regex = new Regex(appLinkRegex);

        Match match = regex.Match(result.TargetUrl);

        if (!match.Success)
            return;

        // Values are written into marketingStats as they parse. If a later check fails,
        // dataReceived stays false and nothing is sent. Because \d+ allows only digits, TryParse
        // fails here only when the number is too large for an int.
        if (!Int32.TryParse(match.Groups[1].Value, out marketingStats.r))
            return;

        if (String.IsNullOrEmpty(match.Groups[2].Value))
            return;

        marketingStats.placement = match.Groups[2].Value;

        if (!Int32.TryParse(match.Groups[3].Value, out marketingStats.c))
            return;

        // When the player is already logged in, the stats go out now. Otherwise the flag makes
        // OnSuccessfulLogin send them after login.
        if (GameSparksManager.Instance.authenticated)
        {
            marketingStats.playerID = DataManager.Instance.GetGameSparksID();
            Melmera.Tracking.TrackingController.Instance.SendMarketingStatistics(marketingStats);
        }
        else
        {
            marketingStats.dataReceived = true;
        }
    }

    //this function will simply enable the panel in accordance with the arugment index. 
    //It will disable other panels besides specified one
    public void SelectPanelView(MainViews panelIndex)
    {
        //first we will cycle through all panels and disable all active ones
        for (int i = 0; i < viewPanels.Count; i++)
        {
            // Only active panels are asked through OnViewHidden; inactive panels are skipped.
            bool panelActive = viewPanels[i].gameObject.activeInHierarchy;

            if (panelActive)
            {
                // Skip disabling the panel we wanna activate
                if (viewPanels[i].ViewID != panelIndex)
                {
                    if (viewPanels[i].OnViewHidden())
                    {
                        viewPanels[i].gameObject.SetActive(false);
                        continue;
                    }
                    else
                    {
                        // The switch is abandoned, so the requested panel is not shown.
                        return;
                    }
                }
            }
        }

        //then we find the panel with matching index and enable it. Any other panel is already disabled, so nothing else will happen
        for (int i = 0; i < viewPanels.Count; i++)
        {
            // OnViewShown runs even if the panel was already active, so selecting the current view
            // calls it again.
            if (viewPanels[i].ViewID == panelIndex)
            {
                viewPanels[i].gameObject.SetActive(true);
                viewPanels[i].OnViewShown();
            }
        }
    }

    public void OnInitializationCompleted()
    {
        // If the server's mod version is newer than the client's, the player is logged out with an
        // error. If it is older, the client's version is submitted. If they are equal, login
        // simply continues.
        if (DataManager.Instance.ModData.Data.mod.versionID > Mod.Instance.VersionID)
        {
            OnLogoutButtonClicked();
            loginPanel.GetComponent<RegisterOrLoginPanel>().ShowError("* Update your client to login");
            LoadingScreen.Instance.HideLoadingScreen();
            return;
        }
        else if (DataManager.Instance.ModData.Data.mod.versionID < Mod.Instance.VersionID)
        {
            GameSparksManager.Instance.SumbitNewModVersion();
        }

        // Authentication is marked here, not when the credentials succeed. The menu and
        // single-player checks in Update wait for this flag.
        GameSparksManager.Instance.authenticated = true;
        GameSparksManager.Instance.LoadPlayerScheduledEvents();

        OnSuccessfulLogin();
    }

    // Update is called once per frame
    void Update()
    {
        // Fires once all four data sets requested in OnAuthentificationSuccessful report not
        // dirty.
        if (!isInitializationCompleted
          && !DataManager.Instance.ModData.Dirty
          && !DataManager.Instance.PlayerProfileData.Dirty
          && !DataManager.Instance.PlayerInventoryData.Dirty
          && !DataManager.Instance.TutorialStatusData.Dirty)
        {
            isInitializationCompleted = true;
            OnInitializationCompleted();
        }

        if (!started && PhotonNetwork.connected)
        {
            // Only the master client closes the room and loads the scene, and only once the room
            // is full. Automatic scene sync brings the other player along. Single-player and
            // tutorial rooms have MaxPlayers 1, so they load at once.
            if (PhotonNetwork.room != null && PhotonNetwork.room.PlayerCount == PhotonNetwork.room.MaxPlayers && PhotonNetwork.isMasterClient)
            {
                PhotonNetwork.room.IsOpen = false;
                started = true;
                PhotonNetwork.LoadLevel("CoW MAX/Scenes/Game");
            }
            else if (waitingForOpponent)
            {
                float delta = Time.time - findOpponentStartTime;

                if (opponentCountDown && opponentEstimate)
                {
                    // Elapsed seconds are truncated for display; 7.9 seconds shows as "7".
                    opponentCountDown.text = ((int)delta) + string.Empty;
                    opponentEstimate.text = ((int)estimateSearchTime) + "s";
                }

                // Tournament searches never time out. On timeout the room is left and joinedLobby
                // is cleared, so the single-player fallback waits until OnJoinedLobby fires again.
                if (!tournamentMode && delta > maxOpponentSearchTime)
                {
                    singlePlayerRequested = true;
                    joinedLobby = false;
                    waitingForOpponent = false;
                    if (PhotonNetwork.isMasterClient)
                        PhotonNetwork.room.IsOpen = false;
                    PhotonNetwork.LeaveRoom();
                }
            }
        }

        // Opens the arena at most once per login, whichever of lobby join and authentication comes
        // last.
        if (!menuInitialized && joinedLobby && GameSparksManager.Instance.authenticated)
        {
            menuInitialized = true;

            SelectPanelView(MainViews.ARENA);

            if (!loadingGameScene)
                LoadingScreen.Instance.HideLoadingScreen();
        }

        if (singlePlayerRequested && joinedLobby && GameSparksManager.Instance.authenticated)
        {
            singlePlayerRequested = false;
            // The timeout fallback passes randomName true, unlike OnVSAIRequested.
            OnSinglePlayerGameRequested(false, true);
        }

        if (searchingOpponentPanel.activeSelf)
        {
            // Cancelling needs a room, because OnCancelFindOpponentButtonClick uses
            // PhotonNetwork.room directly.
            cancelfindOpponentButton.interactable = PhotonNetwork.room != null;
        }

        AudioListener.pause = muteAudio;
        // Sound is either fully muted or played at half volume.
        AudioListener.volume = (muteAudio) ? 0.0f : 0.5f;

        // With a stored login, authentication is tried once. Without one, the login panel opens
        // once the GameSparks service is available and the player is not authenticated.
        if (GameSparksManager.Instance.IsLoggedIn())
        {
            // Login is required but not done yet
            if (tryAutoAuth && !GameSparksManager.Instance.authenticated)
            {
                tryAutoAuth = false;
                GameSparksManager.Instance.AuthenticatePlayer();
            }
        }
        else
        {
            if (GameSparks.Core.GS.Available && !GameSparks.Core.GS.Authenticated)
            {
                tryAutoAuth = false;
                loginPanel.SetActive(true);
            }
        }

        //DEBUG
        if (Debug.isDebugBuild && Input.GetKeyDown(KeyCode.A) && Input.GetKey(KeyCode.Space))
        {
            // Debug builds only, with Space held: A submits sample match statistics, N adds an
            // inventory card, M sends a sample analytics event, and S runs the quit path.
            Melmera.Tracking.MatchStatistics match = new Melmera.Tracking.MatchStatistics();

            match.cityCaptures = 43;
            match.cityLosts = 32;

            match.InsertCardUsage(1);
            match.InsertCardUsage(2);

            match.InsertUnitDeath(4);
            match.InsertUnitKill(5);

            match.playerDeck = new Deck(Mod.Instance.StoredDeck);
            match.playerID = DataManager.Instance.GetGameSparksID();

            Melmera.Tracking.TrackingController.Instance.SubmitMatchStatistics(DataManager.Instance.GetGameSparksID(), "match_statistics", match);
        }

        if (Debug.isDebugBuild && Input.GetKeyDown(KeyCode.N) && Input.GetKey(KeyCode.Space))
        {
            GameSparksManager.Instance.AddCardToInventory(1, 100);
        }

        if (Debug.isDebugBuild && Input.GetKeyDown(KeyCode.M) && Input.GetKey(KeyCode.Space))
        {
            int potions = 5;
            int coins = 100;
            string activeWeapon = "Weapon_102";
            Analytics.CustomEvent("gameOver", new Dictionary<string, object>
        {
          { "potions", potions },
          { "coins", coins },
          { "activeWeapon", activeWeapon }
        });
        }

        if (Debug.isDebugBuild && Input.GetKeyDown(KeyCode.S) && Input.GetKey(KeyCode.Space))
        {
            // Outside the editor this goes through the quit path, which can end the process.
            OnQuitButtonClicked();
        }
    }

    public void ToggleSound()
    {
        muteAudio = !muteAudio;
    }

    // Create my room

    public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
    {
        // The integer Random.Range excludes its maximum, so 4 arenas give a map index from 0 to 3.
        int numOfArenas = Mod.Instance.NumOfArenaMaps;
        int randMap = UnityEngine.Random.Range(0, numOfArenas);

        RoomOptions roomOptions = new RoomOptions()
        {
            MaxPlayers = 2,
            CustomRoomProperties = new ExitGames.Client.Photon.Hashtable {
        { "mapID", randMap},
        { "mapType", (byte)1 }
      }
        };

        // A null name lets the server name the room. This two-player room is what the next random
        // join can find.
        PhotonNetwork.CreateRoom(null, roomOptions, null);
    }

    public override void OnJoinedLobby()
    {
        joinedLobby = true;
    }

    public void OnProfileButtonClicked()
    {
        profilePanel.gameObject.SetActive(true);
        // The panel is activated first; Initialize runs once the profile data has been fetched.
        DataManager.Instance.PlayerProfileData.RequestData(profilePanel.GetComponent<ProfilePanel>().Initialize);
    }

    public override void OnLeftRoom()
    {
    }

    public override void OnLeftLobby()
    {
        base.OnLeftLobby();

        joinedLobby = false;
    }

    public void OnJoinTournamentRoom(string roomName)
    {
        waitingForOpponent = true;

        DeckManager.Instance.AutoFillStoredDeck();

        RoomOptions roomOptions = new RoomOptions()
        {
            MaxPlayers = 2,
            CustomRoomProperties = new ExitGames.Client.Photon.Hashtable {
        { "mapID", 0 },
        { "mapType", (byte)1 }
      }
        };

        // Players who pass the same room name end up together, since the first creates the room
        // and the second joins it. The map is fixed at 0.
        PhotonNetwork.JoinOrCreateRoom(roomName, roomOptions, null);

        tournamentMode = true;

        findOpponentStartTime = Time.time;
        // Together with tournamentMode, this turns off the single-player fallback.
        maxOpponentSearchTime = float.MaxValue;

        searchingOpponentPanel.SetActive(true);

        LoadingScreen.Instance.ShowLoadingScreen();
    }

    public void OnFindOpponentButtonClicked()
    {
        tournamentMode = false;

        waitingForOpponent = true;

        DeckManager.Instance.AutoFillStoredDeck();

        // If the random join fails, OnPhotonRandomJoinFailed creates a room. The timeout timer
        // starts either way.
        PhotonNetwork.JoinRandomRoom();
        findOpponentStartTime = Time.time;

        // The player count includes this player, so the player alone gives 0 opponents.
        int opponents = PhotonNetwork.countOfPlayers - 1;

        if (opponents <= 0)
        {
            // The integer ranges exclude their maximum. With no opponents, the search gives up
            // after 0 to 9 seconds and shows an estimate of 3 to 6 seconds. With 1 or 2 opponents,
            // it waits 10 to 29 seconds and shows 15 to 24. With more, both values fall between 20
            // and 29.
            maxOpponentSearchTime = UnityEngine.Random.Range(0, 10);
            estimateSearchTime = UnityEngine.Random.Range(3, 7);
        }
        else if (opponents <= 2)
        {
            maxOpponentSearchTime = UnityEngine.Random.Range(10, 30);
            estimateSearchTime = UnityEngine.Random.Range(15, 25);
        }
        else
        {
            maxOpponentSearchTime = UnityEngine.Random.Range(20, 30);
            estimateSearchTime = UnityEngine.Random.Range(20, 30);
        }

        searchingOpponentPanel.SetActive(true);

        LoadingScreen.Instance.ShowLoadingScreen();
    }

    public void OnCancelFindOpponentButtonClick()
    {
        waitingForOpponent = false;
        // This requires an open room; Update keeps the cancel button disabled otherwise.
        PhotonNetwork.room.IsOpen = false;
        PhotonNetwork.LeaveRoom();
        searchingOpponentPanel.SetActive(false);
        LoadingScreen.Instance.HideLoadingScreen();
    }

    public void LoadTutorial(int step = 1)
    {
        DeckManager.Instance.AutoFillStoredDeck();

        // Map IDs start at 0, so step 1 loads map 0. mapType 0 marks the tutorial, and arena rooms
        // use 1.
        RoomOptions roomOptions = new RoomOptions()
        {
            MaxPlayers = 1,
            CustomRoomProperties = new ExitGames.Client.Photon.Hashtable {
        { "mapID", step - 1 },
        { "mapType", (byte)0 },
        { "defaultDifficulty", true },
        { "randomName", false }
      }
        };

        PhotonNetwork.CreateRoom(null, roomOptions, null);

        loadingGameScene = true;
    }

    public void OnVSAIRequested()
    {
        OnSinglePlayerGameRequested(false, false);
    }

    public void OnSinglePlayerGameRequested(bool defaultDifficulty, bool randomName)
    {
        // A one-player room counts as full right away, so Update loads the game scene with an AI
        // opponent.
        DeckManager.Instance.AutoFillStoredDeck();

        int numOfArenas = Mod.Instance.NumOfArenaMaps;
        int randMap = UnityEngine.Random.Range(0, numOfArenas);

        RoomOptions roomOptions = new RoomOptions()
        {
            MaxPlayers = 1,
            CustomRoomProperties = new ExitGames.Client.Photon.Hashtable {
        { "mapID", randMap},
        { "mapType", (byte)1 },
        { "defaultDifficulty", defaultDifficulty },
        { "randomName", randomName }
      }
        };

        PhotonNetwork.CreateRoom(null, roomOptions, null);

        LoadingScreen.Instance.ShowLoadingScreen();
    }

    public void OnAuthentificationSuccessful(string username, string userID, bool newPlayer)
    {
        this.newPlayer = newPlayer;

        DataManager.Instance.SetPlayerName(username);
        DataManager.Instance.SetGameSparksID(userID);

        Melmera.Tracking.TrackingController.Instance.SendUserActivity(userID);

        // Update's completion check waits for all four of these requests, including the inventory.
        DataManager.Instance.PlayerProfileData.RequestData();
        DataManager.Instance.ModData.RequestData();
        DataManager.Instance.TutorialStatusData.RequestData();

        RequestPlayerInventory();
    }

    public void RequestPlayerInventory()
    {
        DataManager.Instance.PlayerInventoryData.RequestData(OnInventoryFetched);
    }

    private PlayerInventoryData _inventory;

    public void OnInventoryFetched(PlayerInventoryData inventory)
    {
        // Check if the player has no card, if so, he's a new
        // player, he receive an initial inventory. We need to fetch
        // again his inventory that will be initialized then.
        _inventory = inventory;

        // A player with no cards gets a starting inventory, and then the fetch runs again. This
        // repeats until some cards come back.
        if (inventory.cards.Length == 0)
            Mod.Instance.SetupStartInventory(RequestPlayerInventory);
        else
            OnInventoryReady();
    }

    public void OnInventoryReady()
    {
        // Uses the inventory stored by OnInventoryFetched, which Logout clears.
        DataManager.Instance.OnPlayerInventoryUpdated(_inventory);
        DeckManager.Instance.AutoFillStoredDeck();
    }

    private void OnSuccessfulLogin()
    {
        if (marketingStats.dataReceived)
        {
            marketingStats.playerID = DataManager.Instance.GetGameSparksID();

            Melmera.Tracking.TrackingController.Instance.SendMarketingStatistics(marketingStats);

            // If player logs out and in, don't submit it anymore

            marketingStats.dataReceived = false;
        }

        // Clearing notification 1 before scheduling it keeps only one reminder pending; 86400000
        // ms is 24 hours.
        NotificationController.Instance.ClearNotification(1);

        NotificationController.Instance.SendNotification(
          1,
          "ic_stat_tank",
          "Your army needs you",
          "Your army is ready for the next battle",
          (long)86400000); // 1 day (in ms)

        bool tutorialFinished = (DataManager.Instance.TutorialStatusData.Data.tutorialStatus.hasFinished > 0);

        if (newPlayer || !tutorialFinished)
        {
            int step = 1;

            // A new player starts at step 1 and that status is saved. A returning player with an
            // unfinished tutorial resumes at the stored next step.
            if (newPlayer)
            {
                GameSparksManager.Instance.UpdateTutorialStatus(false, step);
                FirstSessionData.firstSession = true;
            }
            else
                step = DataManager.Instance.TutorialStatusData.Data.tutorialStatus.nextStep;

            LoadTutorial(step);
        }
        else
        {
            // If the lobby is not joined yet, Update opens the arena once it is.
            if (joinedLobby)
            {
                loginPanel.SetActive(false);
                SelectPanelView(MainViews.ARENA);

                LoadingScreen.Instance.HideLoadingScreen();
            }
        }
    }

    public void OnLogoutButtonClicked()
    {
        DataManager.Instance.ResetData();
        _inventory = null;

        GameSparksManager.Instance.Logout();

        loginPanel.SetActive(true);

        // Clearing these makes Update rerun the data check and the menu opening after the next
        // login.
        isInitializationCompleted = false;
        menuInitialized = false;
    }

    public void OnQuitButtonClicked()
    {
        Melmera.Tracking.TrackingController.OnUploadFinished callback = null;
        // Outside the editor, killing the process is passed as the callback for the session
        // upload. In the editor it stays null.
        if (!Application.isEditor)
            callback = System.Diagnostics.Process.GetCurrentProcess().Kill;

        if(DataManager.Instance != null)
        { 

        string playerID = DataManager.Instance.GetGameSparksID();

        // Without a player ID nothing is sent, and the callback runs straight away at the end.
        if (playerID != null)
        {
            float duration = Time.realtimeSinceStartup;

            // Time since launch counts as the session length; 600 seconds gives a start time 10
            // minutes ago.
            DateTime start = DateTime.UtcNow.Subtract(TimeSpan.FromSeconds(duration));

            long startTimestamp = Utils.GetUnixTimeStampFromDate(start);

            if (FirstSessionData.firstSession)
            {
                int tutorialLength;
                int playTime;

                // Once the tutorial is done, the session is split. For example, 900 seconds with a
                // 300-second tutorial gives tutorialLength 300 and playTime 600. Otherwise the
                // whole session counts as tutorial time.
                bool tutorialDone = !TutorialController.Instance.TutorialEnabled;

                if (tutorialDone)
                {
                    tutorialLength = (int)FirstSessionData.TutorialCompletionLength;
                    playTime = (int)(duration - FirstSessionData.TutorialCompletionLength);
                }
                else
                {
                    tutorialLength = (int)duration;
                    playTime = 0;
                }

                Melmera.Tracking.TrackingController.Instance.SendFirstSessionData(playerID, startTimestamp, tutorialLength, playTime, tutorialDone);
            }

            Melmera.Tracking.TrackingController.Instance.SendSessionData(playerID, startTimestamp, (int)duration, callback);

            // Returning skips the direct call below, so the callback only goes to SendSessionData.
            return;
        }

      }

        if (callback != null)
            callback();
    }

    public void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            // Pausing runs the full quit path, including sending session data and, outside the
            // editor, passing the kill callback.
            OnQuitButtonClicked();
        }
    }

}
