/*
 * Holds one player's identity, colour, action points, score and cards. Cards cycle through three
 * lists: FillHand draws from Deck until the hand limit is reached. PlayCardFromHand moves a played
 * card into UsedDeck and fills its hand slot with a fresh draw. When Deck runs empty, DrawCard
 * moves UsedDeck back into it. Deck must be assigned before any draw, since DrawCard reads its
 * Count directly.
 */
using System.Collections.Generic;
using TrueSync;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// In-game player.
/// </summary>
[System.Serializable]
public class Player {
    public static int singlePlayerID = 1;
    public static int neutralPlayerID = 0;

	// The ID of the player; set externally.
	[SerializeField]
	private int playerId;

	[SerializeField]
	private string name;

	// The player's color; set externally.
	[SerializeField]
	private Color color;

	[SerializeField]
	private FP actionPoints;

	// The player's deck (indexing card type ids)
	private List<Card> deck;
	//The players hand.
	private List<Card> hand;
    /// <summary>
    /// Created on first access through UsedDeck.
    /// </summary>
    private List<Card> usedDeck;
    private int totalPoints;
    private LeaderboardEntryData leaderboardEntry;


    public LeaderboardEntryData LeaderboardEntry {
        get { return leaderboardEntry; }
        set { leaderboardEntry = value; }
    }

    public int PlayerID {
        get { return playerId; }
        set { playerId = value; }
    }

	public FP ActionPoints {
		get { return actionPoints; }
		set { actionPoints = value; }
	}
    //The players color that was set in the GameState in the start game message.
    public Color Color {
        get { return color; }
    }
    public Color ColorDesaturated
    {
        // Moves the colour 60% of the way toward white; e.g. pure red (1,0,0) becomes (1,0.6,0.6).
        get { return Color.Lerp(Color, Color.white, 0.6f); }
    }

    /// <summary>
    /// Defaults to true, so the tutorial hand limit in FillHand applies only once a player is
    /// marked as not AI.
    /// </summary>
    private bool aiPlayer = true;

    public bool AiPlayer {
        get { return aiPlayer; }
        set { aiPlayer = value; }
    }

    public string Name {
        get { return name; }
        set { name = value; }
    }

    public List<Card> Deck {
        get { return deck; }
        set { deck = value; }
    }

    public List<Card> Hand {
        get { return hand; }
        set { hand = value; }
    }

    public List<Card> UsedDeck
    {
        get
        {
            if (usedDeck == null)
            {
                usedDeck = new List<Card>();
            }
            return usedDeck;
        }
    }

    /// <summary>
    /// Returns null only when Deck and UsedDeck are both empty.
    /// </summary>
    private Card DrawCard() {
        List<Card> curDeck = this.Deck;
        if (curDeck.Count == 0)
        {
            curDeck.AddRange(UsedDeck);
            UsedDeck.Clear();
        }
        Card newCard = null;
        if (curDeck.Count > 0)
        {
            // In the tutorial the first card is taken, so draws follow deck order; otherwise the
            // pick is random.
            int randomIndex = TutorialController.Instance.TutorialEnabled ? 0 : Random.Range(0, curDeck.Count);
            newCard = curDeck[randomIndex];
            curDeck.RemoveAt(randomIndex);
        }
        return newCard;
    }


    /// <returns>if it has added a card to the hand</returns>
    public bool FillHand() {
        if (Hand == null) {
            Hand = new List<Card>();
        }
        bool changed = false;
        // The limit only caps filling: a hand already over max is left as it is.
        int max = 5;
        if(!AiPlayer && TutorialController.Instance.TutorialEnabled)
            max = TutorialController.Instance.UnlockedCards;
        while (Hand.Count < max) {
			Card newCard = DrawCard();
			if (newCard == null) {
				break;
			}
			Hand.Add(newCard);
			changed = true;
		}
        return changed;
    }

    public void ResetDeck() {
        Hand = new List<Card>();
        usedDeck = new List<Card>();
    }

    /// <summary>
    /// Matches by card type, and only the first matching slot is used; if nothing matches, the call
    /// does nothing. The played card enters UsedDeck before the draw, so with an empty Deck it can
    /// be drawn straight back.
    /// </summary>
    public void PlayCardFromHand(Card card) {
        List<Card> curHand = Hand;
		for (int i = 0; i < curHand.Count; i++) {
			Card curCard = curHand[i];
			if (curCard.CardTypeID == card.CardTypeID) {
                UsedDeck.Add(curCard);
                Card newCard = DrawCard();
				if (newCard != null) {
					curHand[i] = newCard;
				} else {
					curHand.RemoveAt(i);
				}
				break;
			}
		}
    }

    /// <summary>
    /// Only the colours are exchanged.
    /// </summary>
    public void SwapPlayerColors(Player player2) {
        Color tmpColor = player2.color;
        player2.color = this.color;
        this.color = tmpColor;
    }

    public int TotalPoints {
        get { return totalPoints; }
        set { totalPoints = value; }
    }
}
