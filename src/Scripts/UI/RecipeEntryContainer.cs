/*
 * Shows one crafting recipe as a card with its level, and opens the crafting details popup for it.
 */
using UnityEngine;
using UnityEngine.UI;

public class RecipeEntryContainer : MonoBehaviour
{
    public Text levelText;

    public CardViewManagement view;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Initialize(CraftingRecipe recipe)
    {
        this.view.Initialize(recipe);
        // Reads assignedCard only after view.Initialize(recipe) has run.
        this.levelText.text = "Level " + view.assignedCard.CardLevel;
    }

    public void OnDetailsButtonClicked()
    {
        CraftingPanel panel = MainMenu.instance.craftingPanel;

        // Selection and details are filled before the popup is activated, so it opens showing this
        // recipe.
        panel.selectedRecipeID = this.view.recipe.recipeID;
        panel.detailsSegment.Init(this.view.assignedCard);
        panel.RedrawAllIngredients();

        panel.craftingDetailsPopup.SetActive(true);
    }
}
