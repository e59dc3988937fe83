/*
 * Drives the crafting screen, which has three parts: a grid of recipes, the ingredient and detail
 * area for the selected recipe, and a grid of ongoing craftings. Init redraws all three. Each
 * redraw destroys the container's old children, creates a new entry prefab for each item and sizes
 * the container from the item count. Starting a craft sends the recipe to GameSparksManager with
 * Init as the callback, so the screen redraws when that call reports back. Update reloads the deck
 * management panel once the inventory is settled, and rescales both scroll areas whenever the
 * screen's aspect changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class CraftingPanel : MainMenu.MainViewPanel
{
    public RectTransform availableRecipesContainer;
    public RectTransform ongoingCraftingsContainer;
    public RectTransform ingredientContainer;
    public GameObject recipeEntry;
    public GameObject craftingEntry;
    public GameObject ingredientEntry;
    public GameObject craftingDetailsPopup;
    public CardInfoPopup detailsSegment;
    public Button StartButton;
    public Text RequiredTime;
    /// <summary>
    /// These hold the last seen width/(width+height) and height/(width+height). They start at 0, so
    /// the first Update always applies a scale.
    /// </summary>
    private float widthRatio;
    private float heightRatio;

    /// <summary>
    /// A value of -1 means no recipe is selected; RedrawAllIngredients then picks the first recipe.
    /// </summary>
    public int selectedRecipeID = -1;


    void Start()
    {
    }

    void Update()
    {
        
        // The inventory counts as settled only when no request is in flight, the data is marked
        // dirty and no add-card actions are pending.
        bool inventoryUpdated = !DataManager.Instance.PlayerInventoryData.WaitingForResponse && 
            DataManager.Instance.PlayerInventoryData.Dirty &&
            GameSparksManager.Instance.pendingAddCardActionsCount == 0;

        if (inventoryUpdated)
        {
            MainMenu.instance.deckManagementPanel.Init();
        }

        // At 1920x1080 this gives 0.64 and 0.36, which match the standard ratios, so the scale is
        // 1.
        var currentWidthRatio = (float)Screen.width / (Screen.width + Screen.height);
        var currentHeightRatio = (float)Screen.height / (Screen.width + Screen.height);

        // The following is a dirty hack to set card sizes on the crafting panel.
        // For now, it's necessary, because otherwise we have to re-implement
        // cardView.InitializeForScroller() twice (once for deck management panel, once for
        // recipe cards)
        if (widthRatio != currentWidthRatio || heightRatio != currentHeightRatio)
        {
            widthRatio = currentWidthRatio;
            heightRatio = currentHeightRatio;

            const float stdWidthRatio = 0.64f;
            const float stdHeightRatio = 0.36f;

            // At 1280x1024 the ratios are about 0.556 and 0.444, so the scale is about (0.868,
            // 1.234). It is applied to the parent of each ScrollRect.
            availableRecipesContainer.GetComponentInParent<ScrollRect>().gameObject.transform.parent.localScale =
                new Vector3(widthRatio / stdWidthRatio, heightRatio / stdHeightRatio, 1.0f);
            ongoingCraftingsContainer.GetComponentInParent<ScrollRect>().gameObject.transform.parent.localScale =
                new Vector3(widthRatio / stdWidthRatio, heightRatio / stdHeightRatio, 1.0f);
        }
    }

    public void Init()
    {
        RedrawAvailableRecipes();
        RedrawAllIngredients();
        RedrawOngoingCraftings();
    }

    public void RedrawAvailableRecipes()
    {
        // The children are collected into a list first and destroyed afterwards. Unity's Destroy
        // takes effect at the end of the frame.
        List<GameObject> old = new List<GameObject>();
        foreach (Transform child in availableRecipesContainer.transform)
        {
            old.Add(child.gameObject);
        }
        old.ForEach(child => Destroy(child));


        List<CraftingRecipe> recipes = Mod.Instance.CraftingRecipes;
        List<CraftingRecipe> unavailableRecipes = new List<CraftingRecipe>();
        // Available recipes are added during this pass and unavailable ones are held back, so
        // every unavailable recipe ends up after all available ones.
        foreach (CraftingRecipe recipe in recipes)
        {
            if (recipe.IsAvailable() == false)
            {
                unavailableRecipes.Add(recipe);
                continue;
            }

            AddRecipeEntry(recipe, availableRecipesContainer);
        }

        foreach (CraftingRecipe recipe in unavailableRecipes)
        {
            AddRecipeEntry(recipe, availableRecipesContainer);
        }


        // Two entries per row, each row 310 units plus 25 padding: 5 recipes give ceil(2.5) = 3
        // rows, so 955. The count includes unavailable recipes.
        int numRows = Mathf.CeilToInt((float)recipes.Count / 2);
        float rowRealSize = numRows * 310 + 25;
        availableRecipesContainer.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rowRealSize);
    }

    /// <summary>
    /// Creates one recipe entry from the prefab and lets RecipeEntryContainer fill it. Passing
    /// false to SetParent keeps the prefab's local layout instead of its world position.
    /// </summary>
    private void AddRecipeEntry(CraftingRecipe recipe, RectTransform parent)
    {
        //entry container set up
        GameObject entry = UnityEngine.Object.Instantiate(recipeEntry);
        RecipeEntryContainer entryContainer = entry.GetComponent<RecipeEntryContainer>();

        entryContainer.Initialize(recipe);

        entry.GetComponent<RectTransform>().SetParent(parent, false);
    }

    public void RedrawAllIngredients()
    {
        // The default is the ID of the first recipe in the mod's list, which assumes the list is
        // not empty.
        if (selectedRecipeID == -1)
            selectedRecipeID = Mod.Instance.CraftingRecipes[0].recipeID;

        // The detail popup shows the card that the selected recipe produces.
        detailsSegment.Init(Mod.Instance.GetCardByID(Mod.Instance.GetCraftingRecipeByID(selectedRecipeID).craftedCardTypeID));

        List<GameObject> old = new List<GameObject>();
        foreach (Transform child in ingredientContainer.transform)
        {
            old.Add(child.gameObject);
        }
        old.ForEach(child => Destroy(child));


        CraftingRecipe recipe = Mod.Instance.GetCraftingRecipeByID(selectedRecipeID);
        RequiredTime.text = Utils.GetFormettedTimeSpan(TimeSpan.FromSeconds(recipe.seconds));

        var ingredients = recipe.ingredients;
        // Craftable only if every ingredient entry reports isEnough. A recipe with no ingredients
        // stays craftable.
        bool craftable = true;
        foreach (CraftingIngredient ingredient in ingredients)
        {
            GameObject entry = UnityEngine.Object.Instantiate(ingredientEntry);
            entry.GetComponent<RecipeIngredientEntry>().Initialize(ingredient);
            entry.GetComponent<RectTransform>().SetParent(ingredientContainer, false);
            craftable = craftable && entry.GetComponent<RecipeIngredientEntry>().isEnough;
        }
        int cnt = ingredients.Count;
        // The container grows sideways, 230 units per ingredient plus 10: 3 ingredients give 700.
        float realSize = cnt * 230 + 10;
        ingredientContainer.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, realSize);

        StartButton.interactable = craftable;
    }

    public void RedrawOngoingCraftings()
    {
        List<GameObject> old = new List<GameObject>();
        foreach (Transform child in ongoingCraftingsContainer.transform)
        {
            old.Add(child.gameObject);
        }
        old.ForEach(child => Destroy(child));


        List<CraftingEvent> craftingEvents = DataManager.Instance.CraftingEvents;
        foreach (CraftingEvent craftingEvent in craftingEvents)
        {
            GameObject entry = UnityEngine.Object.Instantiate(craftingEntry);
            entry.GetComponent<OngoingCraftingEntryView>().Init(craftingEvent);
            entry.GetComponent<RectTransform>().SetParent(ongoingCraftingsContainer, false);
        }

        // Two entries per row, each row 230 units plus 10: 3 crafting events give 2 rows, so 470.
        int numRows = Mathf.CeilToInt((float)craftingEvents.Count / 2);
        float rowRealSize = numRows * 230 + 10;
        ongoingCraftingsContainer.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rowRealSize);
    }

    public void OnStartCraftingClicked()
    {

        CraftingRecipe recipe = Mod.Instance.GetCraftingRecipeByID(selectedRecipeID);

        // Init is handed over as the callback, so all three lists redraw when the crafting call
        // reports back. The inventory is requested again at the same time.
        GameSparksManager.Instance.StartCrafting(recipe, Init);
        DataManager.Instance.PlayerInventoryData.RequestData(DeckManager.Instance.OnInventoryFetched);

        string gameSparksID = DataManager.Instance.GetGameSparksID();
        // Crafting data goes to the tracking controller only when a GameSparks ID is known.
        if (gameSparksID != null)
        {
            Melmera.Tracking.TrackingController.Instance.SendCraftingData(gameSparksID,
				recipe.recipeID,
                recipe.craftedCardTypeID,
                recipe.GetCard().Name,
                recipe.GetCard().CardLevel
            );
        }
    }
    public override void OnViewShown()
    {
        Init();
    }
}
