/*
 * Serializable recipe ingredient: a card type id and the number of copies needed.
 */
using System;

[Serializable]
public class CraftingIngredient{
	public int cardTypeID;
	public int amount;
}
