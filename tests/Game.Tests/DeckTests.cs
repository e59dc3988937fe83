/*
 * Drives the deck screen and DeckManager against bob's server record and the deck saved on the
 * device. Covered: the sorted card list with its amounts, adding, removing and filtering, the info
 * popup, the card sort order, the deck's limits and auto-fill, the warning on leaving with too few
 * cards, and one device shared by two users. Rows and StoredLocally read back what is shown and
 * what PlayerPrefs holds, so each test can compare the screen, the device and the server.
 */
using System.Collections.Generic;
using System.Linq;
using GameSparks.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DeckTests : World
{
    /// <summary>The rows of a card list, top to bottom: the card's name (first line) and the amount shown.</summary>
    private static List<(string name, string amount)> Rows(string list)
    {
        List<(string, string)> rows = new List<(string, string)>();
        foreach (Transform entry in Find(list).transform)
        {
            Text[] texts = entry.gameObject.GetComponentsInChildren<Text>();
            rows.Add((texts.First(t => t.gameObject.name == "CardName").text.Split('\n')[0],
                      texts.First(t => t.gameObject.name == "Amount").text));
        }
        return rows;
    }

    /// <summary>
    /// The device keeps each user's deck as JSON of a Deck under the key "deck" plus the user name.
    /// </summary>
    private static int[] StoredLocally(string user)
    {
        return JsonUtility.FromJson<Deck>(PlayerPrefs.GetString("deck" + user)).deck;
    }

    [Fact]
    public void DeckViewListsSortedCardsAddsRemovesFiltersAndStoresTheDeck()
    {
        PlayerRecord bob = ExistingPlayer("bob");
        Login("bob");
        Do("press DeckToggle");

        var rows = Rows("AllCards");
        Assert.Equal(new[] { "Artillery", "Infantry", "Tanks", "Barracks", "Fortress", "Housing", "Nuke", "Bio Bomb", "Missile", "Sabotage", "Highway", "Elite Infantry" },
                     rows.Select(r => r.name));
        foreach (var (name, amount) in rows)
        {
            int id = Mod.Instance.AllCards.First(c => c.Name == name).CardTypeID;
            // The amount shown is what is owned but not in the deck.
            Assert.Equal((bob.Cards.Count(c => c == id) - bob.Deck.Count(c => c == id)).ToString(), amount);
        }
        Assert.Equal("15 / 20", TextOf("DeckSize"));

        // The suffix counts rows from 1, so this picks row 7, Nuke. bob owns one, so after it is
        // used the amount drops to 0 and its button turns off, while the server deck and the
        // device copy both gain type 31.
        Do("press UseButton#7");
        Assert.Equal(("Nuke", "0"), Rows("AllCards")[6]);
        Assert.False(Find("UseButton#7").GetComponent<Button>().interactable);
        Assert.Contains(("Nuke", "1"), Rows("DeckCards"));
        Assert.Equal("16 / 20", TextOf("DeckSize"));
        Assert.Contains(31, bob.Deck);
        Assert.Equal(bob.Deck, StoredLocally("bob"));

        Do("press RemoveButton#" + (Rows("DeckCards").FindIndex(r => r.name == "Nuke") + 1));
        Assert.Equal("15 / 20", TextOf("DeckSize"));
        Assert.DoesNotContain(31, bob.Deck);
        Assert.DoesNotContain(31, StoredLocally("bob"));

        // Each press flips one category toggle, so every pair switches the next category on and
        // the previous one off before the list is checked.
        Do("press UnitsToggle");
        Assert.Equal(new[] { "Artillery", "Infantry", "Tanks", "Elite Infantry" }, Rows("AllCards").Select(r => r.name));
        Do("press SpecialAttacksToggle", "press UnitsToggle");
        Assert.Equal(new[] { "Nuke", "Bio Bomb", "Missile", "Sabotage" }, Rows("AllCards").Select(r => r.name));
        Do("press SpecialAttacksToggle", "press BuildingsToggle");
        Assert.Equal(new[] { "Barracks", "Fortress", "Housing", "Highway" }, Rows("AllCards").Select(r => r.name));
    }

    [Fact]
    public void CardInfoPopupShowsTitleStatsTextsAndAmountOwned()
    {
        ExistingPlayer("bob");
        Login("bob");
        Do("press DeckToggle", "press InfoButton#1");

        Assert.Equal("Artillery", TextOf("InfoTitle"));
        Assert.Equal("13.20", TextOf("InfoHP")); // 12 hit points times the level-1 multiplier 1.1
        Assert.Equal("0.40", TextOf("InfoSpeed"));
        Assert.Equal("2.50", TextOf("InfoProductionTime"));
        Assert.Equal("Tanks", TextOf("InfoGoodAgainst"));
        Assert.Equal("Heavy guns that break tanks and cities.", TextOf("InfoDescription"));
        Assert.Equal("-", TextOf("InfoSpecialEffect"));
        Assert.Equal("2", TextOf("InfoAmount"));

        Do("press ModalBackground", "press InfoButton#7");
        Assert.Equal("Nuke", TextOf("InfoTitle"));
        Assert.Null(Find("UnitInfo"));
        Assert.Equal("Kills all units around", TextOf("InfoSpecialEffect"));
        Assert.Equal("1", TextOf("InfoAmount"));
    }

    [Fact]
    public void CardsSortByCategoryThenRarerFirstThenTitleThenHigherLevelThenId()
    {
        List<Card> cards = Mod.Instance.AllCards;
        cards.Add(JsonUtility.FromJson<Production>("{\"cardTypeID\":41,\"popupTitle\":\"Infantry\",\"cardLevel\":1}"));
        cards.Add(JsonUtility.FromJson<Production>("{\"cardTypeID\":40,\"popupTitle\":\"Infantry\",\"cardLevel\":2}"));
        // Reversing first means the result cannot just keep the list's existing order. Trace after
        // 4: Artillery (3) comes before the Infantry cards, which come before Tanks (2), by title.
        // Among the Infantry cards, level 2 (40) comes first, then 1 before 41 by ID.
        cards.Reverse();
        cards.Sort();
        Assert.Equal(new[] { 4, 3, 40, 1, 41, 2, 10, 11, 12, 31, 32, 33, 30, 20 }, cards.Select(c => c.CardTypeID));
    }

    [Fact]
    public void DeckHoldsNoMoreThanOwnedAndTwentyAtMostAndAutoFillsFifteenOrAllOwned()
    {
        PlayerRecord bob = ExistingPlayer("bob");
        ExistingPlayer("tim").Cards.AddRange(new[] { 1, 1, 2, 30, 31 });
        Login("bob");

        Card nuke = Mod.Instance.GetCardByID(31);
        Mod.Instance.ResetStoredDeck();
        DeckManager.Instance.AddToDeck(nuke);
        DeckManager.Instance.AddToDeck(nuke);
        // bob owns a single Nuke, so the second add is refused.
        Assert.Equal(1, DeckManager.Instance.GetAmountInDeck(31));

        // Every owned card is offered, and the deck stops at 20.
        foreach (int id in bob.Cards.ToList())
        {
            DeckManager.Instance.AddToDeck(Mod.Instance.GetCardByID(id));
        }
        Assert.Equal(20, Mod.Instance.StoredDeck.Count);
        Assert.All(DeckManager.Instance.GetCardCountsInDeck(), kv => Assert.True(kv.Value <= bob.Cards.Count(c => c == kv.Key)));

        Mod.Instance.ResetStoredDeck();
        DeckManager.Instance.AutoFillStoredDeck();
        Assert.Equal(15, bob.Deck.Count);
        Assert.All(DeckManager.Instance.GetCardCountsInDeck(), kv => Assert.True(kv.Value <= bob.Cards.Count(c => c == kv.Key)));

        Do("press LogoutButton");
        Login("tim");
        // tim's saved deck is exactly the five cards added to his record. This is the case where
        // auto-fill takes all owned cards instead of fifteen.
        Assert.Equal(new[] { 1, 1, 2, 30, 31 }, StoredLocally("tim").OrderBy(c => c));
    }

    [Fact]
    public void LeavingTheDeckViewWithTooFewCardsShowsTheAutoFillWarning()
    {
        PlayerRecord bob = ExistingPlayer("bob");
        Login("bob");
        Do("press DeckToggle", "press ResetDeckButton");
        Assert.Equal("0 / 20", TextOf("DeckSize"));
        Assert.Empty(bob.Deck);

        // Leaving for Ranking with an empty deck is held back: the warning appears and the deck
        // panel stays open.
        Do("press RankingToggle", "wait 1");
        Assert.NotNull(Find("AutoFillWarning"));
        Assert.NotNull(Find("DeckPanel"));
        Assert.Null(Find("RankingPanel"));

        // The warning's button fills the deck and ModalBackground closes the popup. With 15 cards
        // in the deck, the next tab change is no longer held back.
        Do("press AutoFillWarningButton", "press ModalBackground", "press CraftingToggle", "wait 1");
        Assert.Equal(15, bob.Deck.Count);
        Assert.Null(Find("DeckPanel"));
        Assert.NotNull(Find("CraftingPanel"));
    }

    [Fact]
    public void DeckIsKeptPerUserOnTheDeviceAndTakenFromTheServerWhereMissing()
    {
        int[] deck = { 1, 1, 1, 1, 1, 1, 1, 1, 30, 30, 30, 31, 32, 33, 10 };
        PlayerRecord bob = ExistingPlayer("bob");
        PlayerRecord amy = ExistingPlayer("amy");
        amy.Cards.AddRange(Mod.Instance.InitialCardInventory);
        amy.Deck.AddRange(deck);

        // bob's deck is saved first. amy then logs in on the same device, and her deck comes from
        // her server record, while bob's saved copy must stay as it was.
        Login("bob");
        int[] bobsDeck = StoredLocally("bob");
        Do("press LogoutButton");
        Login("amy");

        Assert.Equal(deck, StoredLocally("amy"));
        Assert.Equal(deck, amy.Deck);
        Assert.Equal(bobsDeck, StoredLocally("bob"));
        Assert.Equal(bob.Deck, bobsDeck);
    }
}
