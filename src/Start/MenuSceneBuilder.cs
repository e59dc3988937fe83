/*
 * Builds the menu scene in code: the shared unit templates first, then the managers, then all UI
 * under one canvas. The UI is wired to MainMenu and the panels through public fields, through
 * Build.Set with field names as strings, and through button callbacks. The Mod is filled from
 * mod.json, and the info texts from the infoTexts key of game.json, by overwriting fields. Each
 * main view is a MainViewPanel with a ViewID, and the panels are listed in menu.viewPanels in the
 * same order as the menu bar toggles, which share one ToggleGroup. Popups are children of the
 * modal background, so they sit on the modal layer.
 */
using System.Collections.Generic;
using Melmera.Tracking;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The menu scene: the managers that live on through the game (data, server, tracking, the mod), the
/// login panel, the menu bar, the arena, deck, ranking and crafting views, and the popups.
/// </summary>
public static class MenuSceneBuilder
{
    public static void Load()
    {
        // Runs before mod.json is applied to the Mod, so the templates exist by then.
        BuildSharedPrefabs();

        Mod mod = Build.Obj("Mod").AddComponent<Mod>();
        // Only the Mod fields named in mod.json are overwritten; the rest keep their values.
        JsonUtility.FromJsonOverwrite(Build.Data("mod.json"), mod);
        Build.Obj("DataManager").AddComponent<DataManager>();
        DeckManager deckManager = Build.Obj("DeckManager").AddComponent<DeckManager>();
        Build.Obj("GameSparksManager").AddComponent<GameSparksManager>();
        TrackingController tracking = Build.Obj("TrackingController").AddComponent<TrackingController>();
        // The tracking login comes from the TRACKING_LOGIN environment variable and not from the
        // data files; when the variable is unset, ?? passes string.Empty, so the field never
        // receives null.
        Build.Set(tracking, "serverLogin", System.Environment.GetEnvironmentVariable("TRACKING_LOGIN") ?? string.Empty);
        Build.Obj("DebugController").AddComponent<DebugController>();
        MainMenu menu = Build.Obj("MainMenu").AddComponent<MainMenu>();

        Transform canvas = Build.UI("Canvas", null).transform;

        // Menu bar
        Transform bar = Build.UI("MenuBar", canvas, 0, 1000).transform;
        ToggleGroup group = bar.gameObject.AddComponent<ToggleGroup>();
        // One toggle for each main view, all in the same group; MenuToggle turns on only the arena
        // toggle at the start.
        MenuToggle(bar, "ArenaToggle", MainMenu.MainViews.ARENA, group);
        MenuToggle(bar, "DeckToggle", MainMenu.MainViews.DECK, group);
        MenuToggle(bar, "RankingToggle", MainMenu.MainViews.RANKING, group);
        MenuToggle(bar, "CraftingToggle", MainMenu.MainViews.CRAFTING, group);
        // These are plain buttons, so pressing them changes no toggle in the group.
        Build.Button("ProfileButton", bar, menu.OnProfileButtonClicked, "Profile");
        Build.Button("SoundButton", bar, menu.ToggleSound, "Sound");
        Build.Button("LogoutButton", bar, menu.OnLogoutButtonClicked, "Logout");
        Build.Button("QuitButton", bar, menu.OnQuitButtonClicked, "Quit");
        InfoTextRotator info = Build.Text("InfoText", bar).gameObject.AddComponent<InfoTextRotator>();
        // Only the infoTexts key of game.json is used here, and its fields overwrite those of the
        // InfoTextRotator.
        JsonUtility.FromJsonOverwrite(JObject.Parse(Build.Data("game.json"))["infoTexts"].ToString(), info);

        // Views
        ArenaPanel arena = Build.UI("ArenaPanel", canvas, 0, 0, false).AddComponent<ArenaPanel>();
        // ARENA is also the value the ArenaToggle gets as openedView.
        arena.ViewID = MainMenu.MainViews.ARENA;
        menu.FindOpponentButton = Build.Button("FindOpponentButton", arena.transform, menu.OnFindOpponentButtonClicked, "Find opponent");
        Build.Button("VsAIButton", arena.transform, menu.OnVSAIRequested, "Play against the AI");
        // Lambdas pass fixed arguments: the room name "tournament" and tutorial number 1.
        Build.Button("TournamentButton", arena.transform, () => menu.OnJoinTournamentRoom("tournament"), "Tournament");
        Build.Button("TutorialButton", arena.transform, () => menu.LoadTutorial(1), "Tutorial");

        GameObject popups = Build.UI("Popups", canvas);
        ModalBgUI modal = popups.AddComponent<ModalBgUI>();
        // The modal background is a Button, and all popups below are children of its transform
        // rather than of the Popups object.
        modal.modalBG = Build.UI("ModalBackground", popups.transform).AddComponent<Button>();
        Transform modalLayer = modal.modalBG.transform;

        menu.cardInfoPopup = CardInfoPopup(modalLayer, "CardInfoPopup");
        // One deck panel instance is set both on MainMenu and on DeckManager.
        menu.deckManagementPanel = DeckPanel(canvas, modalLayer);
        deckManager.deckManagementPanel = menu.deckManagementPanel;
        RankingPanel ranking = RankingPanel(canvas);
        menu.craftingPanel = CraftingPanel(canvas, modalLayer);
        menu.craftingSuccessPopup = CraftingSuccessPopup(modalLayer);
        menu.profilePanel = ProfilePanel(modalLayer);
        // The order here is arena, deck, ranking and crafting, the same as the toggles above; the
        // profile panel and the popups are not in this list.
        menu.viewPanels = new List<MainMenu.MainViewPanel> { arena, menu.deckManagementPanel, ranking, menu.craftingPanel };

        // Matchmaking
        menu.searchingOpponentPanel = Build.UI("SearchingOpponentPanel", canvas);
        menu.opponentCountDown = Build.Text("OpponentCountDown", menu.searchingOpponentPanel.transform);
        menu.opponentEstimate = Build.Text("OpponentEstimate", menu.searchingOpponentPanel.transform);
        menu.cancelfindOpponentButton = Build.Button("CancelSearchButton", menu.searchingOpponentPanel.transform, menu.OnCancelFindOpponentButtonClick, "Cancel");
        menu.tournamentPanel = Build.UI("TournamentPanel", canvas, 0, 0, false);

        // Login
        GameObject login = Build.UI("LoginPanel", canvas);
        RegisterOrLoginPanel loginPanel = login.AddComponent<RegisterOrLoginPanel>();
        Build.Set(loginPanel, "userNameInput", Build.Input("UserNameInput", login.transform));
        Build.Set(loginPanel, "passwordInput", Build.Input("PasswordInput", login.transform));
        // The error text starts hidden. ShowError turns it back on, and the login and register
        // buttons pass it to GameSparksManager.
        Text error = Build.Text("LoginError", login.transform);
        error.gameObject.SetActive(false);
        Build.Set(loginPanel, "errorText", error);
        Build.Button("LoginButton", login.transform, loginPanel.OnLoginButtonClicked, "Login");
        Build.Button("RegisterButton", login.transform, loginPanel.OnRegisterButtonClicked, "Register");
        // MainMenu receives the whole login panel object, not the RegisterOrLoginPanel component.
        menu.loginPanel = login;

        // Loading screen doors
        LoadingScreen loading = Build.UI("LoadingScreen", canvas).AddComponent<LoadingScreen>();
        // Each door is 1920 by 540 (see Door), so the two together span 1920 by 1080.
        loading.topDoor = Door("TopDoor", loading.transform);
        loading.bottomDoor = Door("BottomDoor", loading.transform);
        loading.doorSpeed = 0.2f;
    }

    /// <summary>Prefabs that the mod's data names; they live as long as the mod.</summary>
    private static void BuildSharedPrefabs()
    {
        // When Engine.FindByName returns an object for UnitView, the method returns at once; the
        // templates are kept by DontDestroyOnLoad below, so a second menu load doesn't build them
        // again.
        if (Engine.FindByName("UnitView") != null)
        {
            return;
        }
        GameObject effect = Build.Obj("SpecialAttackEffect");
        // Each effect is a particle system with its own duration, 1.5 and 0.5 seconds, plus a
        // ParticleSystemAutoDestroy component.
        effect.AddComponent<ParticleSystem>().duration = 1.5f;
        effect.AddComponent<ParticleSystemAutoDestroy>();
        GameObject dead = Build.Obj("DeadEffect");
        dead.AddComponent<ParticleSystem>().duration = 0.5f;
        dead.AddComponent<ParticleSystemAutoDestroy>();

        GameObject unit = Build.Obj("UnitView");
        UnitView view = unit.AddComponent<UnitView>();
        unit.AddComponent<Animator>();
        // The unit's sprite, the player mask child and the level marker child with its TextMesh
        // are all kept on the UnitView.
        view.unitRenderer = unit.AddComponent<SpriteRenderer>();
        view.playerMask = Build.Obj("PlayerMask", unit.transform).AddComponent<SpriteRenderer>();
        view.unitLevelMarker = Build.Obj("UnitLevelMarker", unit.transform);
        Build.Obj("UnitLevel", view.unitLevelMarker.transform).AddComponent<TextMesh>();
        view.deadEffect = dead;
        view.colorizeUnitRenderer = true;

        // All three become prefabs marked DontDestroyOnLoad, so they survive scene changes, and
        // the UnitView check above depends on this.
        foreach (GameObject prefab in new[] { effect, dead, unit })
        {
            Object.DontDestroyOnLoad(Build.Prefab(prefab));
        }
    }

    private static void MenuToggle(Transform parent, string name, MainMenu.MainViews view, ToggleGroup group)
    {
        Toggle toggle = Build.UI(name, parent).AddComponent<Toggle>();
        // Only the ARENA toggle starts on; the shared group switches the others off when one is
        // turned on, and each toggle's MenuToggle stores the view it opens.
        toggle.isOn = view == MainMenu.MainViews.ARENA;
        toggle.group = group;
        toggle.gameObject.AddComponent<MenuToggle>().openedView = view;
    }

    private static GameObject Door(string name, Transform parent)
    {
        GameObject door = Build.UI(name, parent);
        ((RectTransform)door.transform).sizeDelta = new Vector2(1920f, 540f);
        return door;
    }

    private static CardInfoPopup CardInfoPopup(Transform parent, string name)
    {
        // Called twice: for the menu's card info popup and for the crafting popup's details, with
        // the name telling the two apart. The five unit stat texts are children of
        // unitInfoSection, so switching that object on or off shows or hides them together.
        GameObject go = Build.UI(name, parent, 0, 0, false);
        CardInfoPopup popup = go.AddComponent<CardInfoPopup>();
        popup.cardView = Build.CardView<CardViewManagement>(Build.UI("InfoCard", go.transform));
        popup.cardName = Build.Text("InfoTitle", go.transform);
        popup.unitInfoSection = Build.UI("UnitInfo", go.transform);
        popup.HP = Build.Text("InfoHP", popup.unitInfoSection.transform);
        popup.Speed = Build.Text("InfoSpeed", popup.unitInfoSection.transform);
        popup.ProductionTime = Build.Text("InfoProductionTime", popup.unitInfoSection.transform);
        popup.GoodAgainst = Build.Text("InfoGoodAgainst", popup.unitInfoSection.transform);
        popup.AttackSpeed = Build.Text("InfoAttackSpeed", popup.unitInfoSection.transform);
        popup.description = Build.Text("InfoDescription", go.transform);
        popup.specialEffect = Build.Text("InfoSpecialEffect", go.transform);
        popup.Amount = Build.Text("InfoAmount", go.transform);
        return popup;
    }

    private static DeckManagementPanel DeckPanel(Transform canvas, Transform modalLayer)
    {
        GameObject go = Build.UI("DeckPanel", canvas, 0, 0, false);
        DeckManagementPanel panel = go.AddComponent<DeckManagementPanel>();
        panel.ViewID = MainMenu.MainViews.DECK;
        // The panel gets two scroll lists, for all cards and for the deck, and four filter toggles
        // that each call their own panel callback.
        panel.allCardsContainer = Build.ScrollList("AllCards", go.transform).gameObject;
        panel.deckContainer = Build.ScrollList("DeckCards", go.transform).gameObject;
        panel.deckSize = Build.Text("DeckSize", go.transform);
        panel.unitsToggle = Build.Toggle("UnitsToggle", go.transform, panel.OnUnitsToggled).gameObject;
        panel.buildingsToggle = Build.Toggle("BuildingsToggle", go.transform, panel.OnBuildingsToggled).gameObject;
        panel.specialAttackToggle = Build.Toggle("SpecialAttacksToggle", go.transform, panel.OnSpecialAttacksToggled).gameObject;
        panel.resourcesToggle = Build.Toggle("ResourcesToggle", go.transform, panel.OnResourcesToggled).gameObject;
        Build.Button("ResetDeckButton", go.transform, panel.OnResetButtonClicked, "Reset");
        Build.Button("AutoFillButton", go.transform, panel.OnAutoFillRequested, "Auto-fill");
        Build.Button("OpenCraftingButton", go.transform, panel.OnOpenCraftingPanelButtonClicked, "Crafting");

        // The auto-fill warning lives on the modal layer, and its button calls the same
        // OnAutoFillRequested as the panel's own Auto-fill button.
        panel.autofillWarningPopup = Build.UI("AutoFillWarning", modalLayer, 0, 0, false);
        Build.Text("AutoFillWarningText", panel.autofillWarningPopup.transform, "Your deck has too few cards. Fill it up automatically?");
        Build.Button("AutoFillWarningButton", panel.autofillWarningPopup.transform, panel.OnAutoFillRequested, "Auto-fill");

        // The card entry is built without a parent and becomes the panel's cardPrefab. Its Add
        // button is kept on the view as useButton, and its Info button calls OnOpenCardInfoPopup.
        GameObject card = Build.UI("CardEntry", null);
        CardViewManagement view = Build.CardView<CardViewManagement>(card);
        view.useButton = Build.Button("UseButton", card.transform, view.OnUseButtonClicked, "Add");
        Build.Button("InfoButton", card.transform, view.OnOpenCardInfoPopup, "Info");
        panel.cardPrefab = Build.Prefab(card);

        // The army entry template shows a card of the deck; its Details text is stored as
        // stackText beside the amount text, and its Remove and Info buttons call the entry.
        GameObject army = Build.UI("ArmyEntry", null);
        army.AddComponent<Image>();
        ArmyEntryView entry = army.AddComponent<ArmyEntryView>();
        entry.energyNeedText = Build.Text("EnergyText", army.transform);
        entry.cardNameText = Build.Text("CardName", army.transform);
        entry.stackText = Build.Text("Details", army.transform);
        entry.amountText = Build.Text("Amount", army.transform);
        entry.levelIcon = Build.Image("LevelIcon", army.transform);
        entry.rarityIcon = Build.Image("RarityIcon", army.transform);
        Build.Button("RemoveButton", army.transform, entry.OnRemoveButtonClicked, "Remove");
        Build.Button("InfoButton", army.transform, entry.OnOpenCardInfoPopup, "Info");
        panel.armyCardPrefab = Build.Prefab(army);
        return panel;
    }

    private static RankingPanel RankingPanel(Transform canvas)
    {
        GameObject go = Build.UI("RankingPanel", canvas, 0, 0, false);
        RankingPanel panel = go.AddComponent<RankingPanel>();
        panel.ViewID = MainMenu.MainViews.RANKING;
        panel.entryContainer = Build.ScrollList("RankingEntries", go.transform).gameObject;
        // The same RankingEntry builder makes the own entry, a child of the panel, and the
        // template for other rows, which is built without a parent and becomes entryPrefab.
        panel.ownPlayerEntry = RankingEntry(Build.UI("OwnRanking", go.transform));
        panel.entryPrefab = Build.Prefab(RankingEntry(Build.UI("RankingEntry", null)).gameObject);
        Build.Button("RankingExitButton", go.transform, panel.OnExitButtonClicked, "Back");
        return panel;
    }

    private static RankingEntry RankingEntry(GameObject go)
    {
        // Adds an Image and seven texts to the given object; the score text is the child named
        // Elo.
        go.AddComponent<Image>();
        RankingEntry entry = go.AddComponent<RankingEntry>();
        entry.rankText = Build.Text("Rank", go.transform);
        entry.nameText = Build.Text("Name", go.transform);
        entry.scoreText = Build.Text("Elo", go.transform);
        entry.gamesText = Build.Text("Games", go.transform);
        entry.winText = Build.Text("Wins", go.transform);
        entry.drawText = Build.Text("Draws", go.transform);
        entry.lostText = Build.Text("Losses", go.transform);
        return entry;
    }

    private static CraftingPanel CraftingPanel(Transform canvas, Transform modalLayer)
    {
        GameObject go = Build.UI("CraftingPanel", canvas, 0, 0, false);
        CraftingPanel panel = go.AddComponent<CraftingPanel>();
        panel.ViewID = MainMenu.MainViews.CRAFTING;
        panel.availableRecipesContainer = Build.ScrollList("Recipes", go.transform);
        panel.ongoingCraftingsContainer = Build.ScrollList("OngoingCraftings", go.transform);

        // The details popup is on the modal layer and reuses CardInfoPopup for its card part, next
        // to the ingredients, the start button and the required time.
        panel.craftingDetailsPopup = Build.UI("CraftingDetailsPopup", modalLayer, 0, 0, false);
        panel.detailsSegment = CardInfoPopup(panel.craftingDetailsPopup.transform, "CraftingDetails");
        panel.ingredientContainer = (RectTransform)Build.UI("Ingredients", panel.craftingDetailsPopup.transform).transform;
        panel.StartButton = Build.Button("StartCraftingButton", panel.craftingDetailsPopup.transform, panel.OnStartCraftingClicked, "Start");
        panel.RequiredTime = Build.Text("RequiredTime", panel.craftingDetailsPopup.transform);

        // The recipe template shows a level text and a card, and its Details button calls the
        // entry's OnDetailsButtonClicked.
        GameObject recipe = Build.UI("RecipeEntry", null);
        RecipeEntryContainer container = recipe.AddComponent<RecipeEntryContainer>();
        container.levelText = Build.Text("RecipeLevel", recipe.transform);
        container.view = Build.CardView<CardViewManagement>(Build.UI("RecipeCard", recipe.transform));
        Build.Button("RecipeDetailsButton", recipe.transform, container.OnDetailsButtonClicked, "Details");
        panel.recipeEntry = Build.Prefab(recipe);

        GameObject ingredient = Build.UI("IngredientEntry", null);
        // Build.CardView returns the requested type, here RecipeIngredientEntry, which also gets
        // the amount and name texts.
        RecipeIngredientEntry ingredientEntry = Build.CardView<RecipeIngredientEntry>(ingredient);
        ingredientEntry.AmountRequirementText = Build.Text("IngredientAmount", ingredient.transform);
        ingredientEntry.CardPopupName = Build.Text("IngredientName", ingredient.transform);
        panel.ingredientEntry = Build.Prefab(ingredient);

        GameObject crafting = Build.UI("CraftingEntry", null);
        // An ongoing crafting shows its card, a progress image, a name, the time left and a Cancel
        // button.
        OngoingCraftingEntryView ongoing = crafting.AddComponent<OngoingCraftingEntryView>();
        ongoing.cardView = Build.CardView<CardViewManagement>(Build.UI("CraftingCard", crafting.transform));
        ongoing.progress = Build.Image("CraftingProgress", crafting.transform);
        ongoing.nameText = Build.Text("CraftingName", crafting.transform);
        ongoing.TimeLeft = Build.Text("CraftingTimeLeft", crafting.transform);
        Build.Button("CancelCraftingButton", crafting.transform, ongoing.OnCancelButtonClicked, "Cancel");
        panel.craftingEntry = Build.Prefab(crafting);
        return panel;
    }

    private static CraftingSuccessPopup CraftingSuccessPopup(Transform modalLayer)
    {
        GameObject go = Build.UI("CraftingSuccessPopup", modalLayer, 0, 0, false);
        // The popup receives the name text and the card view of the crafted card.
        CraftingSuccessPopup popup = go.AddComponent<CraftingSuccessPopup>();
        popup.name = Build.Text("CraftedCardName", go.transform);
        popup.view = Build.CardView<CardViewManagement>(Build.UI("CraftedCard", go.transform));
        return popup;
    }

    private static ProfilePanel ProfilePanel(Transform modalLayer)
    {
        // The profile lives on the modal layer. Its stats list takes rows from two templates:
        // UnitStatEntry, with icon, name, kills and deaths, and TextStatEntry, with a label and a
        // value. Each row's Initialize fills in its texts.
        GameObject go = Build.UI("ProfilePanel", modalLayer, 0, 0, false);
        ProfilePanel panel = go.AddComponent<ProfilePanel>();
        panel.playerName = Build.Text("ProfileName", go.transform);
        panel.victoryPoints = Build.Text("VictoryPoints", go.transform);
        panel.levelNow = Build.Text("LevelNow", go.transform);
        panel.levelNext = Build.Text("LevelNext", go.transform);
        panel.levelProgress = Build.Image("LevelProgress", go.transform);
        panel.statsEntryContainer = Build.ScrollList("Stats", go.transform);
        panel.mostPlayedCardView = Build.CardView<CardViewManagement>(Build.UI("MostPlayedCard", go.transform));

        GameObject unitStat = Build.UI("UnitStatEntry", null);
        UnitStatEntry unitEntry = unitStat.AddComponent<UnitStatEntry>();
        unitEntry.icon = Build.Image("UnitIcon", unitStat.transform);
        unitEntry.nameText = Build.Text("UnitName", unitStat.transform);
        unitEntry.killsText = Build.Text("Kills", unitStat.transform);
        unitEntry.deathsText = Build.Text("Deaths", unitStat.transform);
        panel.unitStatEntryPrefab = Build.Prefab(unitStat);

        GameObject textStat = Build.UI("TextStatEntry", null);
        TextStatEntry textEntry = textStat.AddComponent<TextStatEntry>();
        textEntry.labelText = Build.Text("StatLabel", textStat.transform);
        textEntry.valueText = Build.Text("StatValue", textStat.transform);
        panel.textStatEntryPrefab = Build.Prefab(textStat);
        return panel;
    }
}
