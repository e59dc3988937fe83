/*
 * Runs the scripted tutorial in three parts: serializable config types, a controller that moves
 * through the steps, and an animation controller for the speech bubble and hand pointer. Each
 * frame, TutorialController loads the config from the current map and checks the current step's
 * prerequisites. When they all pass, it pauses the game and plays the step's "before" texts one at
 * a time through the continue button. After the last text, the game resumes and a hand-pointer
 * hint starts. OnPlayerAction advances the step when the local player issues the expected command,
 * then plays the step's "after" texts. When the map ends, OnTutorialEnded loads the next tutorial
 * map, reloads the same map after a loss, or returns to the lobby.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using TrueSync;

/// <summary>
/// Plays the tutorial visuals: the typewriter speech bubble, the continue button and a hand pointer
/// that moves over screen positions. Both card and city animations end by setting
/// handPointerFrom/handPointerTo and restarting the MoveHandPointer coroutine.
/// </summary>
public class TutorialAnimationController : MonoBehaviour
{
    [SerializeField]
    private GameObject tutorialPanel;
    [SerializeField]
    private GameObject handPointer;
    [SerializeField]
    private GameObject cardContainer;
    [SerializeField]
    private GameObject speechBubbleText;

    /// <summary>
    /// Set while a text is being typed. Update polls the typewriter and shows the continue button
    /// once it finishes.
    /// </summary>
    private bool waitingForTutor = false;

    /// <summary>
    /// Only the first instance to wake is kept; later ones leave this field unchanged.
    /// </summary>
    public static TutorialAnimationController instance = null;

    /// <summary>
    /// Screen-space start and end of the pointer path, read by the MoveHandPointer coroutine on
    /// every cycle.
    /// </summary>
    Vector3 handPointerFrom;
    Vector3 handPointerTo;

    // Use this for initialization
    public void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }

        waitingForTutor = false; 
    }
   
    // Update is called once per frame
    void Update()
    {
        if (waitingForTutor)
        {
            TypewritingEffect typewritingEffect = speechBubbleText.GetComponent<TypewritingEffect>();
            if (typewritingEffect.Finished())
            {
                TutorialPanel tutorPanel = tutorialPanel.GetComponent<TutorialPanel>();
                tutorPanel.ShowContinueButton(true);

                waitingForTutor = false;
            }

        }
        
    }

    public void PlayTextAnimation(string text)
    {
        Animator tutorialAnimator = tutorialPanel.GetComponent<Animator>();
        // The fade-in starts again only if it is not already the current state, so a second text
        // shown in a row does not flash the bubble.
        if (!tutorialAnimator.GetCurrentAnimatorStateInfo(0).IsName("tutorial_speech_fadein"))
        {
            tutorialAnimator.SetBool("tutorial_speech_fadeout", false);
            tutorialAnimator.Play("tutorial_speech_fadein");
        }

        TypewritingEffect typewritingEffect = speechBubbleText.GetComponent<TypewritingEffect>();
        typewritingEffect.Play(text);

        // The continue button is hidden now and shown again by Update once the typewriter
        // finishes.
        waitingForTutor = true;

        TutorialPanel tutorPanel = tutorialPanel.GetComponent<TutorialPanel>();
        tutorPanel.ShowContinueButton(false);
    }

    public void PlayHideTutorAnim()
    {
        Animator tutorialAnimator = tutorialPanel.GetComponent<Animator>();
        tutorialAnimator.SetBool("tutorial_speech_fadeout", true);
        tutorialAnimator.Play("tutorial_speech_fadeout");

        TutorialPanel tutorPanel = tutorialPanel.GetComponent<TutorialPanel>();
        tutorPanel.ShowContinueButton(false);
    }
    /// <summary>
    /// Looks up the city by ID on the current map and passes it to the City overload.
    /// </summary>
    public void PlayUnitCardAnimation(int unitClassID, int cityID)
    {
        City target = GameStateManager.GetMap().GetCityByID(cityID);
        PlayUnitCardAnimation(unitClassID, target);
    }

    /// <summary>
    /// Points from the first card in the hand whose Production has the given unit class to the
    /// city's screen position. If no card matches, nothing is animated.
    /// </summary>
    public void PlayUnitCardAnimation(int unitClassID, City city)
    {
        CardView matchingCardView = null;
        Vector3 end = RectTransformUtility.WorldToScreenPoint(Camera.main, city.transform.position);
     
        CardContainerView container = cardContainer.GetComponent<CardContainerView>();
        foreach(var cardView in container.cardViews)
        {
            Production production = cardView.assignedCard as Production;
            if (production != null && production.UnitClassID == unitClassID)
            {
                matchingCardView = cardView;
                break;
            }
        }

        if (matchingCardView != null)
        {
            handPointerFrom = matchingCardView.transform.position;
            handPointerTo = end;
            
            // The coroutine is started by name so StopCoroutine("MoveHandPointer") can find it.
            // Stopping it first keeps only one loop running.
            StopCoroutine("MoveHandPointer");
            StartCoroutine("MoveHandPointer");

            Animator tutorialAnimator = tutorialPanel.GetComponent<Animator>();

            tutorialAnimator.Play("tutorial_handpointer_fadeinout");
            
        }

    }
 
    public void PlayCardAnimation(int cardTypeID, int cityID)
    {
        City target = GameStateManager.GetMap().GetCityByID(cityID);
        PlayCardAnimation(cardTypeID, target);
    }

    /// <summary>
    /// Same as the unit-class version, but matches the card's CardTypeID. The first matching card
    /// in the hand is used.
    /// </summary>
    public void PlayCardAnimation(int cardTypeID, City city)
    {
        CardView matchingCardView = null;

        Vector3 end = RectTransformUtility.WorldToScreenPoint(Camera.main, city.transform.position);

        CardContainerView container = cardContainer.GetComponent<CardContainerView>();
        foreach (var cardView in container.cardViews)
        {
            if (cardView.assignedCard.CardTypeID == cardTypeID)
            {
                matchingCardView = cardView;
                break;
            }
        }

        if (matchingCardView != null)
        {
            handPointerFrom = matchingCardView.transform.position;
            handPointerTo = end;

            StopCoroutine("MoveHandPointer");
            StartCoroutine("MoveHandPointer");

            Animator tutorialAnimator = tutorialPanel.GetComponent<Animator>();

            tutorialAnimator.Play("tutorial_handpointer_fadeinout");
        }
    }

    public void PlayCutConnectionAnim(int originCityID, int destinationCityID)
    {
        City origin = GameStateManager.GetMap().GetCityByID(originCityID);
        City destination = GameStateManager.GetMap().GetCityByID(destinationCityID);

        if (origin != null && destination != null)
        {
            PlayCutConnectionAnim(origin, destination);
        }
    }

    /// <summary>
    /// Moves the pointer across the connection line instead of along it, as if cutting it.
    /// </summary>
    public void PlayCutConnectionAnim(City origin, City destination)
    {
        Vector3 from = RectTransformUtility.WorldToScreenPoint(Camera.main, origin.transform.position);
        Vector3 to = RectTransformUtility.WorldToScreenPoint(Camera.main, destination.transform.position);

        // The midpoint of the two cities' screen positions; the swipe passes through it.
        float middleX = (from.x + to.x) / 2;
        float middleY = (from.y + to.y) / 2;

        // Each direction is rotated 90 degrees about z and scaled to length 150. Because the two
        // vectors start opposite, they end opposite too. For cities at (100,100) and (300,100) the
        // midpoint is (200,100), and the path runs from (200,-50) to (200,250).
        Vector3 directionFrom = from - to;
        directionFrom = Quaternion.Euler(0, 0, 90) * directionFrom;
        directionFrom = (directionFrom / directionFrom.magnitude) * 150;

        Vector3 directionTo = to - from;
        directionTo = Quaternion.Euler(0, 0, 90) * directionTo;
        directionTo = (directionTo / directionTo.magnitude) * 150;

        Vector3 pathStart = new Vector3(directionFrom.x + middleX, directionFrom.y + middleY);
        Vector3 pathEnd = new Vector3(directionTo.x + middleX, directionTo.y + middleY);


        PlayHandPointerAnim(pathStart, pathEnd);
    }

    public void PlayHandPointerAnim(int originCityID, int destinationCityID)
    {
        City origin = GameStateManager.GetMap().GetCityByID(originCityID);
        City destination = GameStateManager.GetMap().GetCityByID(destinationCityID);

        if (origin != null && destination != null)
        {
            PlayHandPointerAnim(origin, destination);
        }
    }

    public void PlayHandPointerAnim(City origin, City destination)
    {
        Vector3 from = RectTransformUtility.WorldToScreenPoint(Camera.main, origin.transform.position);
        Vector3 to = RectTransformUtility.WorldToScreenPoint(Camera.main, destination.transform.position);

        PlayHandPointerAnim(from, to);
    }

    /// <summary>
    /// Unlike the card animations, this overload also clears the animator's "idle" flag, which
    /// StopHandPointerAnim sets again.
    /// </summary>
    public void PlayHandPointerAnim(Vector3 start, Vector3 end)
    {
        Animator tutorialAnimator = tutorialPanel.GetComponent<Animator>();
        tutorialAnimator.SetBool("idle", false);

        tutorialAnimator.Play("tutorial_handpointer_fadeinout");

        handPointerFrom = start;
        handPointerTo = end;

        StopCoroutine("MoveHandPointer");
        StartCoroutine("MoveHandPointer");
    }

    /// <summary>
    /// Stops the pointer loop and sets the animator to idle; the pointer stays wherever it was.
    /// </summary>
    public void StopHandPointerAnim()
    {
        StopCoroutine("MoveHandPointer");

        Animator tutorialAnimator = tutorialPanel.GetComponent<Animator>();
        tutorialAnimator.SetBool("idle", true);
    }

    public void StopCardAnimation()
    {
        StopHandPointerAnim();
    }
    
    /// <summary>
    /// Moves the pointer from handPointerFrom to handPointerTo over 2 seconds and repeats until
    /// stopped. The endpoints are read again each cycle, so new endpoints take effect on the next
    /// pass.
    /// </summary>
    private IEnumerator MoveHandPointer()
    {
        float duration = 2f;// Show for 2 seconds

        while (true) //loop forever
        {
            handPointer.transform.position = handPointerFrom;
            
            float t = 0f;
            while (t < duration) {
                // t/duration goes from 0 towards 1 in steps of the frame time; at 1 second the
                // pointer is halfway along the path.
                handPointer.transform.position = Vector3.Lerp(handPointerFrom,handPointerTo, t / duration);
                yield return 0;
                t += Time.deltaTime;
            }

            // Snaps exactly to the end, because the last lerp stops just short of t = duration.
            handPointer.transform.position = handPointerTo;

        }

    }


}


/// <summary>
/// Tutorial data for one map: the steps in order, the cards given as gifts, and the next tutorial
/// map. A nextMapID of 1 or more picks tutorialMaps.Maps[nextMapID - 1]; 0 or less marks the last
/// tutorial map.
/// </summary>
[System.Serializable]
public class TutorialConfig
{
    [SerializeField]
    private List<int> giftedCards;
    public int nextMapID;

    [SerializeField]
    private List<TutorialStep> tutorialSteps;

    public List<TutorialStep> TutorialSteps
    {
        get
        {
            return tutorialSteps;
        }
    }

    public List<int> GiftedCards
    {
        get
        {
            return giftedCards;
        }
    }
}

/// <summary>
/// One condition that must hold before a step's texts play; TutorialController.TestPrerequisite
/// evaluates it.
/// </summary>
[System.Serializable]
public class TutorialPrerequisite
{
    public enum Type
    {
        OWNS_CITY,
        CONNECTION_ACTIVE,
        CONNECTION_INACTIVE,
        HAS_NO_UNITS,
        REACHED_CITY_CAPACITY,
        TIME_LEFT
    }

    /// <summary>
    /// For connection types, enforcing makes the controller activate the connection itself when it
    /// is not already active.
    /// </summary>
    public Type type;
    [Tooltip("This prerequisite will be enforced, meaning it will override the game state and force itself to be true. Currently, only works for CONNECTION_ACTIVE!")]
    public bool enforced;
    
    /// <summary>
    /// playerID is the owner checked, cityID is the city looked up (only when above 0), and
    /// otherCityID is the far end of a connection.
    /// </summary>
    public int playerID;
    public int cityID;
    public int otherCityID;
    /// <summary>
    /// TIME_LEFT passes once the game's remaining time is at or below this value.
    /// </summary>
    public int timeLeft;
}

/// <summary>
/// One tutorial step: the prerequisites that start it, the command that finishes it, and the texts
/// shown before and after.
/// </summary>
[System.Serializable]
public class TutorialStep
{
    /// <summary>
    /// The command type the player must issue to finish the step. The fields below narrow it, and
    /// any negative value means "any".
    /// </summary>
    public PlayerCommandFactory.PLAYER_COMMAND_IDS playerCommandID;

    public List<TutorialPrerequisite> prerequisites;

    /// <summary>
    /// For card steps, a unitClassID of 0 or more takes precedence, and cardTypeID is checked only
    /// when unitClassID is negative.
    /// </summary>
    public int cityID;
    public int unitClassID;
    public int cardTypeID;

    public int connectionSource;
    public int connectionTarget;

    /// <summary>
    /// When 0 or more, this card is added to the player's hand once the step's prerequisites pass.
    /// </summary>
    public int unlockedCardID;

    /// <summary>
    /// Each array element is one speech bubble, shown one at a time by pressing continue.
    /// </summary>
    [TextArea(3, 10)]
    public string[] textBefore;
    [TextArea(3, 10)]
    public string[] textAfter;

}

/// <summary>
/// Moves through the steps of the current tutorial map. currentStep is the step waiting for its
/// command; lastPlayedAnimation records which step's "before" texts have started; textIndex is the
/// next text to show.
/// </summary>
public class TutorialController : MonoBehaviour
{
    [SerializeField]
    private bool tutorialEnabled;

    [SerializeField]
    private TutorialPanel tutorialPanel;

    /// <summary>
    /// Null until Update loads it from the map. OnTutorialEnded sets it back to null so the next
    /// map's config is loaded again.
    /// </summary>
    private TutorialConfig config;

    private List<TutorialStep> tutorialSteps;

    private static TutorialController instance;

    private int currentStep;
    private int textIndex;
    private int unlockedCards;

    private Animator animator;

    // -1 if no animation played,
    // if lastPlayedAnimation == currentStep then we are playing the before animation
    // otherwise we are playing the after animation of the last step
    private int lastPlayedAnimation = -1;

    /// <summary>
    /// The singleton is set in Start, so Instance is null for any caller that runs earlier.
    /// </summary>
    void Start()
    {
        if (instance == null)
        {
            instance = this;
        }

        animator = tutorialPanel.gameObject.GetComponent<Animator>();
    }

    void Update()
    {
        // The panel is shown or hidden every frame to match the flag.
        tutorialPanel.gameObject.SetActive(TutorialEnabled);

        // Loads the config only after the game state has a MapConfig. A map that is not a tutorial
        // map turns the tutorial off for good.
        if (TutorialEnabled && config == null)
        {
            MapConfig mapConfig = GameStateManager.instance.gameState.MapConfig;

            if (mapConfig == null)
            {
                return;
            }

            if (!mapConfig.IsTutorialMap)
            {
                tutorialEnabled = false;
                return;
            }

            config = mapConfig.TutorialConfig;

            currentStep = 0;
            lastPlayedAnimation = -1;
            tutorialSteps = config.TutorialSteps;

            // The tutorial deck replaces the player's deck only when a local player exists. The
            // config is loaded either way.
            if (InputController.instance.localPlayerController != null &&
                InputController.instance.localPlayerController.player != null)
            {
                InputController.instance.localPlayerController.player.Deck = mapConfig.PlayerDeck;
                // This count is immediately replaced by UnlockAllCards with at most 5: a deck of 8
                // gives 5, a deck of 3 gives 3.
                unlockedCards = mapConfig.PlayerDeck.Count;
                InputController.instance.localPlayerController.player.ResetDeck();

                UnlockAllCards();
            }
        }


        // A step triggers only once, because lastPlayedAnimation becomes currentStep. Step 0 is
        // eligible at once, since lastPlayedAnimation starts at -1.
        if (TutorialEnabled && lastPlayedAnimation < currentStep && currentStep < tutorialSteps.Count)
        {
            var step = tutorialSteps[currentStep];
            // TrueForAll returns true for an empty list, so a step without prerequisites starts as
            // soon as it is reached.
            if (step.prerequisites.TrueForAll(TestPrerequisite))
            {
                lastPlayedAnimation = currentStep;
                textIndex = 0;

                if (step.unlockedCardID >= 0)
                {
                    UnlockCard(step.unlockedCardID);
                }

                // The game stays paused until OnContinueButtonClicked has gone through every
                // "before" text.
                if (step.textBefore.Length > 0)
                {
                    GameStateManager.instance.IsPaused = true;
                    TutorialAnimationController.instance.PlayTextAnimation(step.textBefore[textIndex++]);
                }
                else
                {
                    // With no texts, this goes straight to the continue logic, which unpauses the
                    // game and starts the step's hint animation.
                    OnContinueButtonClicked();
                }
            }
        }
    }

    public static TutorialController Instance
    {
        get
        {
            return instance;
        }
    }

    public bool TutorialEnabled
    {
        get
        {
            return tutorialEnabled;
        }

        set
        {
            tutorialEnabled = value;          
        }
    }
    public int UnlockedCards
    {
        get
        {
            return unlockedCards;
        }
    }

    /// <summary>
    /// A win moves on to the next tutorial map, or finishes the tutorial when there is no next map;
    /// a loss reloads the current map.
    /// </summary>
    public void OnTutorialEnded()
    {
        // The final branch turns the tutorial off, restores the stored deck and returns to the
        // lobby.
        if (GameStateManager.instance.winnerID == Player.singlePlayerID)
        {
            if (!HasNextStep)
            {
                FirstSessionData.OnTutorialCompleted();
                GameSparksManager.Instance.UpdateTutorialStatus(true, 0);
                tutorialEnabled = false;
                InputController.instance.localPlayerController.player.Deck = Mod.Instance.StoredDeck;
                InputController.instance.localPlayerController.QuitToLobby();
            }
            else
            {
                GameSparksManager.Instance.UpdateTutorialStatus(false, config.nextMapID);
                // nextMapID is 1-based: a value of 2 loads Maps[1].
                GameStateManager.instance.LoadMap(GameStateManager.instance.tutorialMaps.Maps[config.nextMapID - 1]);
            }
        }
        else
        {
            GameStateManager.instance.LoadMap(GameStateManager.instance.gameState.MapConfig);
        }

        config = null;
    }

    /// <summary>
    /// Returns an empty list when no config is loaded.
    /// </summary>
    public List<int> GiftedCards
    {
        get
        {
            if (config == null)
            {
                return new List<int>();
            }
            return config.GiftedCards;
        }
    }

    /// <summary>
    /// The card is skipped if its ID is unknown; unlockedCards grows only when a card is actually
    /// added.
    /// </summary>
    private void UnlockCard(int cardTypeID)
    {
        Player player = GameStateManager.instance.gameState.GetPlayerByID(Player.singlePlayerID);
        Card card = Mod.Instance.GetCardByID(cardTypeID);
        if (card != null)
        {
            player.Hand.Add(card);
            unlockedCards++;
        }
    }

    /// <summary>
    /// Caps the unlocked count at 5 or the deck size, whichever is smaller, and fills the hand so
    /// the card animations can find card views to point at.
    /// </summary>
    private void UnlockAllCards()
    {
        int maxHandSize = GameStateManager.instance.gameState.MapConfig.PlayerDeck.Count;
        Player localPlayer = GameStateManager.instance.gameState.GetPlayerByID(Player.singlePlayerID);

        this.unlockedCards = System.Math.Min(maxHandSize, 5);
        localPlayer.FillHand(); // Forcefully drawing cards from deck so the tutorial can get their references
    }

    /// <summary>
    /// Always returns false until the map is initialized. A positive cityID that matches no city
    /// also returns false.
    /// </summary>
    private bool TestPrerequisite(TutorialPrerequisite preq)
    {
        GameMap map = GameStateManager.GetMap();

        if (!map.Initialized)
        {
            return false;
        }

        City city = null;

        if (preq.cityID > 0)
        {
            city = map.GetCityByID(preq.cityID);
            if (city == null)
            {
                return false;
            }
        }

        switch (preq.type)
        {
            // When enforced and not active, the result is whatever Connection.Activate returns, so
            // an activation that fails still blocks the step.
            case TutorialPrerequisite.Type.CONNECTION_ACTIVE:
                bool active = (city.OwnerID == preq.playerID && city.HasActiveConnectionToCity(preq.otherCityID));

                if (!active && preq.enforced)
                {
                    Connection connection = city.GetConnectionToCity(preq.otherCityID);
                    Player player = GameStateManager.instance.gameState.GetPlayerByID(preq.playerID);
                    active = connection.Activate(player, preq.cityID, preq.otherCityID);
                }

                return active;
            case TutorialPrerequisite.Type.CONNECTION_INACTIVE:
                return (city.OwnerID == preq.playerID && !city.HasActiveConnectionToCity(preq.otherCityID));
            case TutorialPrerequisite.Type.OWNS_CITY:
                return (city.OwnerID == preq.playerID);
            case TutorialPrerequisite.Type.REACHED_CITY_CAPACITY:
                return (city.IsFull());
            case TutorialPrerequisite.Type.HAS_NO_UNITS:
                return !map.Units.Exists(u => u.OwnerID == preq.playerID);
            // Passes once the remaining time has fallen to the configured value or below.
            case TutorialPrerequisite.Type.TIME_LEFT:
                return (GameStateManager.instance.timeLeft <= preq.timeLeft);
            default:
                return false;
        }
        
    }

    /// <summary>
    /// Finishes the current step when the local player issues a command that matches it. A command
    /// that does not match is ignored, and the step waits.
    /// </summary>
    public void OnPlayerAction(PlayerCommand playerCommand)
    {
        if (!TutorialEnabled)
        {
            return;
        }

        if (playerCommand.PlayerID != Player.singlePlayerID)
        {
            return;
        }


        // Commands are ignored once currentStep is past the last step.
        if (currentStep >= tutorialSteps.Count) //tutorial ended
        {
            return;
        }
    
        var step = tutorialSteps[currentStep];

        var tutorialPlayerCommand = (int)step.playerCommandID;

        // The command's runtime type must be the one the factory maps to the step's command ID
        // before any field is compared.
        if (PlayerCommandFactory.GetPlayerCommandType(tutorialPlayerCommand) == playerCommand.GetType())
        {
            switch (step.playerCommandID)
            {
                case PlayerCommandFactory.PLAYER_COMMAND_IDS.APPLY_CARD_ON_PROVINCE:

                    var cardCommand = (ApplyCardToProvinceCommand)playerCommand;
           
                    // For example, with step.cityID = 4, a card played on city 7 is ignored; with
                    // -1, any city is accepted.
                    if (step.cityID >= 0 && step.cityID != cardCommand.CityID)
                    {
                        return;
                    }

                    int cardTypeID = cardCommand.CardTypeID;

                    if(step.unitClassID >= 0)
                    {
                        var production = Mod.Instance.GetCardByID(cardTypeID) as Production;
                        if (production == null || production.UnitClassID != step.unitClassID)
                        {
                            return;
                        }
                    }
                    else if (step.cardTypeID >= 0 && step.cardTypeID != cardTypeID)
                    {
                        return;
                    }

                    TutorialAnimationController.instance.StopCardAnimation();
                    break;
                case PlayerCommandFactory.PLAYER_COMMAND_IDS.ESTABLISH_CONNECTION:

                    var connectionCommand = (EstablishConnectionCommand)playerCommand;
                    if (step.connectionSource >= 0 && step.connectionSource != connectionCommand.Source)
                    {
                        return;
                    }

                    if (step.connectionTarget >= 0 && step.connectionTarget != connectionCommand.Target)
                    {
                        return;
                    }

                    TutorialAnimationController.instance.StopHandPointerAnim();
                    break;
                case PlayerCommandFactory.PLAYER_COMMAND_IDS.REMOVE_CONNECTION:

                    var removeConnectionCommand = (RemoveConnectionCommand)playerCommand;
                    Connection connection = GameStateManager.GetMap().GetConnectionByID(removeConnectionCommand.ConnectionID);
                        
                    // The removed connection must touch the step's source and target cities, in
                    // either order, because IsConnectedTo is checked for each.
                    if (step.connectionSource >= 0 &&
                        !(connection.IsConnectedTo(step.connectionSource)))
                    {
                        return;
                    }

                    if (step.connectionTarget >= 0 &&
                        !(connection.IsConnectedTo(step.connectionTarget)))
                    {
                        return;
                    }

                    TutorialAnimationController.instance.StopHandPointerAnim();
                    break;
            }

            // After this increment lastPlayedAnimation is below currentStep, so Update may start
            // the next step's prerequisites check on the following frame.
            currentStep++;
            Debug.Log("Tutorial step " + currentStep + " done!");

            // The "after" texts pause the game and are read through OnContinueButtonClicked using
            // currentStep - 1.
            if (step.textAfter.Length > 0)
            {
                textIndex = 0;
                GameStateManager.instance.IsPaused = true;
                TutorialAnimationController.instance.PlayTextAnimation(step.textAfter[textIndex++]);
            }
        }
    }

    /// <summary>
    /// Shows the next text. When lastPlayedAnimation equals currentStep, it reads the current
    /// step's "before" texts; otherwise it reads the finished previous step's "after" texts. When
    /// the texts run out, it hides the bubble and unpauses; only in "before" mode does it also
    /// start the hint for the expected command.
    /// </summary>
    public void OnContinueButtonClicked()
    {
        if (lastPlayedAnimation == currentStep)
        {
            TutorialStep step = tutorialSteps[currentStep];

            if (textIndex < step.textBefore.Length)
            {
                TutorialAnimationController.instance.PlayTextAnimation(step.textBefore[textIndex++]);
            }
            else
            {
                TutorialAnimationController.instance.PlayHideTutorAnim();
                GameStateManager.instance.IsPaused = false;
                switch (step.playerCommandID)
                {
                    case PlayerCommandFactory.PLAYER_COMMAND_IDS.ESTABLISH_CONNECTION:
                        TutorialAnimationController.instance.PlayHandPointerAnim(step.connectionSource, step.connectionTarget);
                        break;
                    case PlayerCommandFactory.PLAYER_COMMAND_IDS.REMOVE_CONNECTION:
                        TutorialAnimationController.instance.PlayCutConnectionAnim(step.connectionSource, step.connectionTarget);
                        break;
                    case PlayerCommandFactory.PLAYER_COMMAND_IDS.APPLY_CARD_ON_PROVINCE:
                        // As in OnPlayerAction, unitClassID takes precedence over cardTypeID when
                        // choosing which card to point at.
                        if (step.unitClassID >= 0)
                        {
                            TutorialAnimationController.instance.PlayUnitCardAnimation(step.unitClassID, step.cityID);
                        }
                        else
                        {
                            TutorialAnimationController.instance.PlayCardAnimation(step.cardTypeID, step.cityID);
                        }
                        break;
                    default:
                        break;
                }
            }
            
        }
        else
        {
            // currentStep is at least 1 here because this branch follows an OnPlayerAction that
            // advanced the step.
            TutorialStep step = tutorialSteps[currentStep-1];

            if (textIndex < step.textAfter.Length)
            {
                TutorialAnimationController.instance.PlayTextAnimation(step.textAfter[textIndex++]);
            }
            else
            {
                TutorialAnimationController.instance.PlayHideTutorAnim();
                GameStateManager.instance.IsPaused = false;
            }
        }
    }

    /// <summary>
    /// Needs a loaded config. It is true when the config names a next map, meaning nextMapID is
    /// above 0.
    /// </summary>
    public bool HasNextStep
    {
        get
        {
            return config.nextMapID > 0;
        }
    }
}
