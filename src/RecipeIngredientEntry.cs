/*
 * Shows one crafting ingredient as a card with an available/required count, coloured green or red,
 * and exposes whether the player has enough.
 */
using UnityEngine;
using UnityEngine.UI;

public class RecipeIngredientEntry : CardViewManagement {

    public Text AmountRequirementText;
    public Text CardPopupName;
    public bool isEnough;

	public void Initialize(CraftingIngredient ingredient) {
        Card card = Mod.Instance.GetCardByID(ingredient.cardTypeID);
        Initialize(card, 1);
        int amountInInventory = DataManager.Instance.PlayerInventoryData.Data.GetInventoryAmount(card.CardTypeID);
        int amountInUse = DeckManager.Instance.GetAmountInDeck(card.CardTypeID);
        // Copies already in the deck are not counted as available; e.g. 5 owned, 2 in the deck and
        // 3 needed gives "3/3" in green.
        int amount = (amountInInventory-amountInUse);
        isEnough = amount >= ingredient.amount;
        AmountRequirementText.text = amount + "/" + ingredient.amount;
        AmountRequirementText.color = isEnough ? Color.green : Color.red;
        CardPopupName.text = card.PopupTitle;
    }
}
