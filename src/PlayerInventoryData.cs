/*
 * Serializable lists of owned cards and deck entries, one entry per card copy.
 */
using System;

[Serializable]
public class PlayerInventoryData
{
	public PlayerInventoryEntryData[] cards;
	public PlayerInventoryEntryData[] deck;

	/// <summary>
	/// Parses each text id and counts the matches, so three entries with id 7 give 3.
	/// </summary>
	public int GetInventoryAmount(int id){
		int result = 0;
		for(int i = 0; i < cards.Length;i++){
			if(int.Parse(cards[i].card.id) == id) {
				result++;
			}
		}
		return result;
	}
}

[Serializable]
public class PlayerInventoryEntryData
{
	public CardData card;
}
