/*
 * Serializable list of card type ids making up a deck. It is built either from Card objects or
 * from inventory entries whose text ids are parsed as integers.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Deck {

	public int[] deck;

	public Deck(){

	}

	public Deck(List<Card> currentDeck){
		Card[] deckObject = currentDeck.ToArray ();
		this.deck = new int[deckObject.Length];
		for(int i = 0; i < deckObject.Length; i++){
			deck [i] = deckObject [i].CardTypeID;
		}
	}

	public Deck(PlayerInventoryEntryData[] currentDeck){
		this.deck = new int[currentDeck.Length];
		for(int i = 0; i < currentDeck.Length; i++){
			// int.Parse throws if an id is not numeric text.
			deck [i] = int.Parse(currentDeck [i].card.id);
		}
	}
}
