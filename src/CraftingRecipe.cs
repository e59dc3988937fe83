/*
 * Inspector-set crafting recipe that turns ingredient cards into one crafted card after a given
 * number of seconds, and checks whether the player owns enough spare ingredients.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class CraftingRecipe{
	public int recipeID;
	public int seconds;
	public List<CraftingIngredient> ingredients;
	public int craftedCardTypeID;

	public Card GetCard(){
		return Mod.Instance.GetCardByID (craftedCardTypeID);
	}

	public int NeededIngrediences(){
		int result = 0;
		foreach(CraftingIngredient ingredient in ingredients){
			result += ingredient.amount;
		}
		return result;
	}

	/// <summary>
	/// Counts owned copies that are not in the deck, capped at the needed amount for each
	/// ingredient. Example: an ingredient needing 2, with 5 owned and 4 in the deck, gives min(2,
	/// 1) = 1.
	/// </summary>
	public int AvailableIngrediences(){
		int result = 0;
		foreach(CraftingIngredient ingredient in ingredients){
			int available = DataManager.Instance.PlayerInventoryData.Data.GetInventoryAmount(ingredient.cardTypeID);
			int inDeck = DeckManager.Instance.GetAmountInDeck(ingredient.cardTypeID);
			result += Math.Min(ingredient.amount, Math.Max(0,available - inDeck));
		}
		return result;
	}

	/// <summary>
	/// True once every needed copy is covered by spare copies.
	/// </summary>
	public bool IsAvailable(){
		return AvailableIngrediences () >= NeededIngrediences ();
	}
}
