/*
 * Builds the game scene in code from one parsed game.json. It places the camera and the core
 * managers, builds shared road and city templates, and creates a map hierarchy for each entry of
 * mapObjects. Next it fills GameStateManager and the tutorial maps by overwriting their fields
 * from JSON. Finally it creates the UI under one canvas and wires each part through public fields
 * or through Build.Set with a field name as a string. The order matters where a later object takes
 * an earlier one, as with the AI template given to InputController and the hand given to the
 * tutorial animation.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using TrueSync;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game scene ("CoW MAX/Scenes/Game"): camera, lockstep, the game state with its maps, the
/// players' input, the in-game views (top bar, energy bar, hand of cards, tutorial, result) and the
/// prefabs of maps, cities, roads and cards.
/// </summary>
public static class GameSceneBuilder
{
    public static void Load()
    {
        // The maps, the game state manager and the tutorial maps each read their own key of this
        // one document.
        JObject data = JObject.Parse(Build.Data("game.json"));

        GameObject cameraObject = Build.Obj("Main Camera");
        // The camera stands 10 units above the ground plane y = 0 that InputController projects
        // the pointer onto.
        cameraObject.transform.position = new Vector3(0f, 10f, 0f);
        cameraObject.AddComponent<Camera>();
        cameraObject.AddComponent<CameraShaker>();
        Build.Obj("TrueSyncManager").AddComponent<TrueSyncManager>();
        Build.Obj("SoundLibrary").AddComponent<SoundLibrary>();

        // Built once and passed to every map, so all maps share the same road and city templates.
        ConnectionView connectionPrefab = ConnectionPrefab();
        CityView cityPrefab = CityPrefab();
        foreach (JToken map in data["mapObjects"])
        {
            MapPrefab(map, connectionPrefab, cityPrefab);
        }

        Transform canvas = Build.UI("Canvas", null).transform;

        GameStateManager gameStateManager = Build.Obj("GameStateManager").AddComponent<GameStateManager>();
        // FromJsonOverwrite replaces only the fields named in the JSON, so fields the data leaves
        // out keep the component's values; the tutorial maps are read the same way and then set on
        // the manager.
        JsonUtility.FromJsonOverwrite(data["gameStateManager"].ToString(), gameStateManager);
        CampaignModel tutorialMaps = Build.Obj("TutorialMaps").AddComponent<CampaignModel>();
        JsonUtility.FromJsonOverwrite(data["tutorialMaps"].ToString(), tutorialMaps);
        gameStateManager.tutorialMaps = tutorialMaps;

        // The result panel's text, gift container and gift card template reach private fields of
        // GameStateManager by name, and its button calls OnResultButtonClicked.
        GameObject result = Build.UI("ResultPanel", canvas, 960, 540, false);
        Build.Set(gameStateManager, "resultPanel", result);
        Build.Set(gameStateManager, "resultText", Build.Text("ResultText", result.transform));
        Build.Set(gameStateManager, "giftContainer", Build.UI("Gifts", result.transform).transform);
        Build.Set(gameStateManager, "giftCardPrefab", GiftCardPrefab());
        Build.Button("ResultButton", result.transform, gameStateManager.OnResultButtonClicked, "Continue");

        // This object becomes InputController's aiActionsControllerPrefab, and
        // InputController.Start instantiates a copy of it when there is no room or only one
        // player.
        GameObject ai = Build.Obj("AiActionsController");
        ai.AddComponent<AiActionsController>();
        Build.Prefab(ai);
        Build.Obj("InputController").AddComponent<InputController>().aiActionsControllerPrefab = ai.GetComponent<AiActionsController>();

        // In-game views
        IngameTopBarPanel topBar = Build.UI("TopBar", canvas, 960, 1050).AddComponent<IngameTopBarPanel>();
        // The two player names sit at x -400 and x 400 of the top bar.
        topBar.player1Name = Build.Text("Player1Name", topBar.transform, "", -400, 0);
        topBar.player2Name = Build.Text("Player2Name", topBar.transform, "", 400, 0);
        topBar.timer = Build.Text("Timer", topBar.transform);

        EnergyBarView energy = Build.UI("EnergyBar", canvas, 100, 200).AddComponent<EnergyBarView>();
        energy.remainingEnergyText = Build.Text("EnergyText", energy.transform);
        energy.energyBarFillImage = Build.Image("EnergyFill", energy.transform);

        Build.UI("CardSlot", canvas).AddComponent<CardSlotView>();
        CardContainerView hand = Build.UI("Hand", canvas, 300, 0).AddComponent<CardContainerView>();
        // The hand receives the template from HandCardPrefab as its cardPrefab.
        hand.cardPrefab = HandCardPrefab();

        // The panel gets an Animator, and its speech text gets a TypewritingEffect; the continue
        // button calls back into the same TutorialPanel.
        GameObject tutorialPanel = Build.UI("TutorialPanel", canvas, 960, 800);
        tutorialPanel.AddComponent<Animator>();
        TutorialPanel panel = tutorialPanel.AddComponent<TutorialPanel>();
        Text speech = Build.Text("SpeechBubble", tutorialPanel.transform);
        speech.gameObject.AddComponent<TypewritingEffect>();
        Build.Set(panel, "continueButton", Build.Button("ContinueButton", tutorialPanel.transform, panel.OnContinueButtonClicked, "Continue"));
        GameObject handPointer = Build.Image("HandPointer", canvas).gameObject;

        // These strings must match private field names of TutorialController and
        // TutorialAnimationController, because Build.Set receives the field by name.
        TutorialController tutorial = Build.Obj("TutorialController").AddComponent<TutorialController>();
        Build.Set(tutorial, "tutorialPanel", panel);
        TutorialAnimationController animation = Build.Obj("TutorialAnimationController").AddComponent<TutorialAnimationController>();
        Build.Set(animation, "tutorialPanel", tutorialPanel);
        Build.Set(animation, "handPointer", handPointer);
        Build.Set(animation, "cardContainer", hand.gameObject);
        Build.Set(animation, "speechBubbleText", speech.gameObject);
    }

    /// <summary>A map: a MapView with its cities, placed and joined as the data says.</summary>
    private static void MapPrefab(JToken map, ConnectionView connectionPrefab, CityView cityPrefab)
    {
        // Each city becomes a child of the map root, placed at the data's x and z.
        GameObject root = Build.Obj((string)map["name"]);
        MapView view = root.AddComponent<MapView>();
        view.connectionPrefab = connectionPrefab;
        view.cityPrefab = cityPrefab;
        List<City> cities = new List<City>();
        foreach (JToken city in map["cities"])
        {
            cities.Add(Build.Obj((string)city["name"], root.transform, (float)city["x"], (float)city["z"]).AddComponent<City>());
        }
        // a prefab first, so that its cities' names find these cities, not those of an earlier load
        Build.Prefab(root);
        // The second pass walks the same token list in the same order, so the i-th city token is
        // applied to the i-th City created above, and the two loops must stay in step.
        int i = 0;
        foreach (JToken city in map["cities"])
        {
            JsonUtility.FromJsonOverwrite(city["city"].ToString(), cities[i++]);
        }
    }

    /// <summary>
    /// The segment template with its SpriteRenderer is built first, because the road view keeps
    /// that renderer as its segmentPrefab. The road view also gets three sets of three sprites, for
    /// plain roads, active roads and roads active for the enemy.
    /// </summary>
    private static ConnectionView ConnectionPrefab()
    {
        GameObject segment = Build.Obj("SegmentView");
        segment.AddComponent<SegmentView>();
        segment.AddComponent<SpriteRenderer>();
        Build.Prefab(segment);

        GameObject road = Build.Obj("ConnectionView");
        ConnectionView view = road.AddComponent<ConnectionView>();
        Build.Set(view, "segmentPrefab", segment.GetComponent<SpriteRenderer>());
        Build.Set(view, "roadSprites", Sprites("Road", 3));
        Build.Set(view, "roadActiveSprites", Sprites("RoadActive", 3));
        Build.Set(view, "roadActiveEnemySprites", Sprites("RoadActiveEnemy", 3));
        Build.Prefab(road);
        return view;
    }

    /// <summary>
    /// Creates count sprites with a 1-based suffix; Sprites("Road", 3) gives Road1, Road2 and
    /// Road3, and only their names are set.
    /// </summary>
    private static Sprite[] Sprites(string name, int count)
    {
        Sprite[] sprites = new Sprite[count];
        for (int i = 0; i < count; i++)
        {
            sprites[i] = new Sprite { name = name + (i + 1) };
        }
        return sprites;
    }

    /// <summary>
    /// The production and upgrade templates are separate objects that the city view only refers to.
    /// Its label, background, HP bar and highlight are children of the city object.
    /// </summary>
    private static CityView CityPrefab()
    {
        GameObject production = Build.Obj("CityProduction");
        CityProduction cityProduction = production.AddComponent<CityProduction>();
        Build.Set(cityProduction, "productionRenderer", production.AddComponent<SpriteRenderer>());
        Build.Set(cityProduction, "progressImage", Build.Image("ProductionProgress", production.transform));
        Build.Prefab(production);

        GameObject upgrade = Build.Obj("CityUpgrade");
        upgrade.AddComponent<SpriteRenderer>();
        Build.Prefab(upgrade);

        GameObject city = Build.Obj("CityView");
        CityView view = city.AddComponent<CityView>();
        city.AddComponent<AudioSource>();
        city.AddComponent<SphereCollider>();
        Build.Set(view, "nameLabel", Build.Text("CityLabel", city.transform));
        Build.Set(view, "cityProductionPrefab", cityProduction);
        Build.Set(view, "cityUpgradePrefab", upgrade.GetComponent<SpriteRenderer>());
        Build.Set(view, "cityBG", Build.Image("CityBackground", city.transform));
        Build.Set(view, "hpBarBg", Build.Image("HPBarBackground", city.transform));
        Build.Set(view, "hpBar", Build.Image("HPBar", city.transform));
        Build.Set(view, "highlight", Build.Image("Highlight", city.transform));
        Build.Prefab(city);
        return view;
    }

    /// <summary>
    /// A card of the hand: an Image, a CardView and six child texts and images. The returned value
    /// of Build.Prefab is what the hand receives as cardPrefab.
    /// </summary>
    private static GameObject HandCardPrefab()
    {
        GameObject card = Build.UI("HandCard", null);
        card.AddComponent<Image>();
        CardView view = card.AddComponent<CardView>();
        view.energyNeedText = Build.Text("EnergyText", card.transform);
        view.cardNameText = Build.Text("CardName", card.transform);
        view.detailsText = Build.Text("Details", card.transform);
        view.levelIcon = Build.Image("LevelIcon", card.transform);
        view.rarityIcon = Build.Image("RarityIcon", card.transform);
        view.countDownShadow = Build.Image("CostShadow", card.transform);
        return Build.Prefab(card);
    }

    /// <summary>
    /// Clicking the gift card calls the rotater's OnClickGiftCard. Its back sprite has only the
    /// name CardBack set.
    /// </summary>
    private static GameObject GiftCardPrefab()
    {
        GameObject gift = Build.UI("GiftCard", null);
        gift.AddComponent<Image>();
        GiftCardRotater rotater = gift.AddComponent<GiftCardRotater>();
        Build.Set(rotater, "cardBackSprite", new Sprite { name = "CardBack" });
        gift.AddComponent<Button>().onClick.AddListener(rotater.OnClickGiftCard);
        Build.Text("GiftCardName", gift.transform);
        return Build.Prefab(gift);
    }
}
