/*
 * Edits and stores the player's card deck. Reads come from Mod.Instance.StoredDeck as a list of
 * Card objects. Every change is rebuilt as a Deck of card type IDs and passed to StorePlayerDeck,
 * which sends it to GameSparksManager and writes it as JSON to PlayerPrefs under "deck" plus the
 * player name. Copies of a card type are capped by the amount owned in the DataManager inventory,
 * AutoFillStoredDeck tops the deck up to at most 15 cards, and OnInventoryFetched chooses between
 * setting up a start inventory and redrawing the panels.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Api.Messages;
using GameSparks.RT;

public class DeckManager : MonoBehaviour
{

    private static DeckManager _instance = null;
    public DeckManagementPanel deckManagementPanel;

    public static DeckManager Instance
    {
        get
        {

            return _instance;
        }
    }

    // Use this for initialization
    void Awake()
    {
        // No duplicate guard: the most recently awakened instance becomes Instance.
        _instance = this;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Trims the deck when it holds more copies than owned and returns the corrected count: total 2
    /// with 5 in the deck removes 3 copies and returns 2.
    /// </summary>
    public int SanitizeDeckAmount(int totalAmount, int inDeckAmount, Card card)
    {
        if (totalAmount < inDeckAmount)
        {
            int diff = inDeckAmount - totalAmount;
            for (int i = 0; i < diff; i++)
            {
                this.RemoveFromDeck(card);
            }
            return inDeckAmount - diff;
        }
        return inDeckAmount;
    }

    public int GetAmountInDeck(int cardID)
    {
        List<Card> currentDeck = Mod.Instance.StoredDeck;
        return this.GetAmountInDeck(cardID, currentDeck);
    }

    public int GetAmountInDeck(int cardID, List<Card> explicitDeck)
    {
        Dictionary<int, int> currentCardCounts = this.GetCardCountsInDeck(explicitDeck);
        if (currentCardCounts.ContainsKey(cardID))
        {
            return currentCardCounts[cardID];
        }
        return 0;
    }

    public Dictionary<int, int> GetCardCountsInDeck()
    {
        List<Card> currentDeck = Mod.Instance.StoredDeck;
        return this.GetCardCountsInDeck(currentDeck);
    }

    /// <summary>
    /// Maps card type ID to number of copies; an empty deck gives an empty map.
    /// </summary>
    public Dictionary<int, int> GetCardCountsInDeck(List<Card> currentDeck)
    {
        Dictionary<int, int> currentCardCounts = new Dictionary<int, int>();
        foreach (Card c in currentDeck)
        {
            if (currentCardCounts.ContainsKey(c.CardTypeID))
            {
                currentCardCounts[(c.CardTypeID)]++;
            }
            else
            {
                currentCardCounts[(c.CardTypeID)] = 1;
            }
        }
        return currentCardCounts;
       
    }

    public void RemoveFromDeck(Card c)
    {
        List<Card> currentDeck = Mod.Instance.StoredDeck;

        List<Card> newDeck = new List<Card>();

        bool removed = false;
        foreach (Card card in currentDeck)
        {
            // Only the first card of the matching type is skipped; if none matches, the deck is
            // stored unchanged.
            if (!removed && card.CardTypeID == c.CardTypeID)
            {
                removed = true;
                continue;
            }
            else
            {
                newDeck.Add(card);
            }

        }
        Deck deck = new Deck();

        List<int> newCardIDs = new List<int>();
        foreach (Card card in newDeck)
        {
            newCardIDs.Add(card.CardTypeID);
        }
        deck.deck = newCardIDs.ToArray();
        this.StorePlayerDeck(deck);
    }

    public bool IsAutoFillNeeded()
    {
        List<Card> deck = Mod.Instance.StoredDeck;
        if (deck == null)
        {
            deck = new List<Card>();
        }
        PlayerInventoryData pid = DataManager.Instance.PlayerInventoryData.Data;
        // The target size is the number of inventory entries, capped at 15.
        int maxPossibleDeckSize = Mathf.Min(pid.cards.Length, 15);
        return deck.Count < maxPossibleDeckSize;

    }

    public void AutoFillStoredDeck()
    {
        List<Card> deck = Mod.Instance.StoredDeck;
        if (deck == null)
        {
            deck = new List<Card>();
        }

        PlayerInventoryData pid = DataManager.Instance.PlayerInventoryData.Data;
        int maxPossibleDeckSize = Mathf.Min(pid.cards.Length, 15);
        if (deck.Count < maxPossibleDeckSize)
        {
            // Three passes fill the gap in priority order: city and road upgrades, then production
            // cards, then anything owned; each pass adds at most one card per inventory entry and
            // stops once the gap is closed.
            int fillSize = maxPossibleDeckSize - deck.Count;
            //fill in upgrades first

            for (int i = 0; i < pid.cards.Length; i++)
            {
                if (fillSize == 0) break;
                int cardTypeID = int.Parse(pid.cards[i].card.id);
                Card card = Mod.Instance.GetCardByID(cardTypeID);
                // Upgrades are taken in inventory order and only when no copy is in the deck yet.
                if (card.GetType() == typeof(CityUpgrade) || card.GetType() == typeof(RoadUpgrade))
                {
                    int inDeckAmount = this.GetAmountInDeck(cardTypeID, deck);
                    if (inDeckAmount == 0)
                    {
                        deck.Add(Mod.Instance.GetCardByID(cardTypeID));
                        fillSize--;
                    }
                }

            }


            // The later passes walk the inventory in one random order shared by both.
            List<int> shuffledIndexes = new List<int>();
            for (int i = 0; i < pid.cards.Length; i++)
            {
                shuffledIndexes.Add(i);
            }
            shuffledIndexes.ShuffleList();

            for (int i = 0; i < shuffledIndexes.Count; i++)
            {

                if (fillSize == 0) break;
                int cardTypeID = int.Parse(pid.cards[shuffledIndexes[i]].card.id);
                Card card = Mod.Instance.GetCardByID(cardTypeID);
                // Exact type check, so subclasses of Production wait for the final pass.
                if (card.GetType() != typeof(Production))
                {
                    continue;
                }
                int inDeckAmount = this.GetAmountInDeck(cardTypeID, deck);
                int totalAmount = pid.GetInventoryAmount(cardTypeID);
                // A card is added only while fewer copies are in the deck than owned.
                if (inDeckAmount < totalAmount)
                {
                    deck.Add(Mod.Instance.GetCardByID(cardTypeID));
                    fillSize--;
                }

            }
            for (int i = 0; i < shuffledIndexes.Count; i++)
            {
                if (fillSize == 0) break;
                int cardTypeID = int.Parse(pid.cards[shuffledIndexes[i]].card.id);
                int inDeckAmount = this.GetAmountInDeck(cardTypeID, deck);
                int totalAmount = pid.GetInventoryAmount(cardTypeID);
                if (inDeckAmount < totalAmount)
                {
                    deck.Add(Mod.Instance.GetCardByID(cardTypeID));
                    fillSize--;
                }

            }
            this.StorePlayerDeck(new Deck(deck));
        }
    }

    

    public void AddToDeck(Card c)
    {
        // Adding beyond the owned amount does nothing.
        if(this.GetAmountInDeck(c.CardTypeID) >= DataManager.Instance.PlayerInventoryData.Data.GetInventoryAmount(c.CardTypeID))
        {
            return;
        }
        List<Card> currentDeck = Mod.Instance.StoredDeck;

       
        // At 20 or more cards nothing is added, but the deck is still stored.
        if (currentDeck.Count < 20)
        {
            currentDeck.Add(c);
        }
        Deck deck = new Deck();

        List<int> newCardIDs = new List<int>();
        foreach (Card card in currentDeck)
        {
            newCardIDs.Add(card.CardTypeID);
        }
        deck.deck = newCardIDs.ToArray();
        this.StorePlayerDeck(deck);
    }

    public void StorePlayerDeck(Deck newDeck)
    {
        GameSparksManager.Instance.StorePlayerDeck(newDeck);
        this.StorePlayerDeckLocally(newDeck);
    }

    public void StorePlayerDeckLocally(Deck newDeck)
    {
        string playerName = DataManager.Instance.GetPlayerName();
        // The key includes the player name, so each name on a device has its own local deck.
        PlayerPrefs.SetString("deck"+ playerName, JsonUtility.ToJson(newDeck));
    }

    public List<Card> LoadPlayerDeckLocally()
    {
        List<Card> deck = new List<Card>();
        string playerName = DataManager.Instance.GetPlayerName();
        if (PlayerPrefs.HasKey("deck" + playerName))
        {
            string deckJsonString = PlayerPrefs.GetString("deck" + playerName);
            Deck d = JsonUtility.FromJson<Deck>(deckJsonString);
            // A missing key or JSON without a deck array yields an empty list.
            if (d != null && d.deck != null)
            {
                for (int i = 0; i < d.deck.Length; i++)
                {
                    deck.Add(Mod.Instance.GetCardByID(d.deck[i]));
                }
            }

            
        }
        return deck;
    }

    public void OnInventoryFetched(PlayerInventoryData inventoryData)
    {
        // An empty inventory triggers start inventory setup with the deck panel's Init as
        // callback; otherwise the deck and crafting panels are refreshed from existing data.
        if (DataManager.Instance.PlayerInventoryData.Data.cards.Length == 0)
        {
            Mod.Instance.SetupStartInventory(deckManagementPanel.Init);
        }
        else
        {
            deckManagementPanel.Redraw();
            MainMenu.instance.craftingPanel.Init();
        }
    }
}
