/*
 * Drives crafting through the panel and GameSparksManager against bob's server record: the recipe
 * list and its order, ingredient counts and colours, starting, cancelling and finishing a craft,
 * and two starts back to back. Ingredients count only when they are outside the deck, so expected
 * amounts are owned minus in-deck. The Nuke craft takes 3 s of real time, so the finishing step
 * sleeps.
 */
using System.Linq;
using System.Threading;
using GameSparks.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CraftingTests : World
{
    /// <summary>
    /// Returns the first line of each recipe entry's card name, in the order
    /// GetComponentsInChildren returns the entries.
    /// </summary>
    private static string[] RecipesShown()
    {
        return Find("Recipes").GetComponentsInChildren<RecipeEntryContainer>().Select(r => r.view.cardNameText.text.Split('\n')[0]).ToArray();
    }

    [Fact]
    public void CraftingShowsRecipesStartsCancelsAndCompletesACard()
    {
        PlayerRecord bob = ExistingPlayer("bob");
        Login("bob");
        Do("press CraftingToggle");
        Assert.Equal(new[] { "Nuke", "Elite Infantry" }, RecipesShown());

        Do("press RecipeDetailsButton#2");
        foreach (var (row, id) in new[] { (1, 2), (2, 3) }) // tanks and artillery, those not in the deck
        {
            // Only cards outside the deck count. For example, owning 3 tanks with 2 in the deck
            // shows 1/2 in red, while 2 or more free shows green.
            int free = bob.Cards.Count(c => c == id) - bob.Deck.Count(c => c == id);
            Assert.Equal(free + "/2", TextOf("IngredientAmount#" + row));
            Assert.Equal(free >= 2 ? Color.green : Color.red, Find("IngredientAmount#" + row).GetComponent<Text>().color);
        }
        Assert.False(Find("StartCraftingButton").GetComponent<Button>().interactable);

        Do("press ModalBackground", "press RecipeDetailsButton#1");
        Assert.Equal("Nuke", TextOf("InfoTitle"));
        Assert.Equal("Sabotage", TextOf("IngredientName"));
        // bob starts with three type-30 cards, the Sabotage this recipe needs, which is also why
        // three come back after the cancel below.
        Assert.Equal("3/3", TextOf("IngredientAmount"));
        Assert.Equal(Color.green, Find("IngredientAmount").GetComponent<Text>().color);
        Assert.Equal("03s", TextOf("RequiredTime"));
        Assert.True(Find("StartCraftingButton").GetComponent<Button>().interactable);

        Do("press StartCraftingButton", "wait 1");
        // Starting takes the ingredients off the server record at once and schedules one event
        // plus notification 2. Its 3000 ms matches the 03s shown; notification 1 is the daily
        // reminder.
        Assert.DoesNotContain(30, bob.Cards);
        Assert.Single(bob.ScheduledEvents);
        Assert.Equal(3000L, NotificationController.Instance.Scheduled[2].delayMs);
        Assert.Equal("Nuke", TextOf("CraftingName"));
        // Time passes during the wait, so anything from 00s to 03s is accepted.
        Assert.Matches("^0[0-3]s$", TextOf("CraftingTimeLeft"));
        Assert.False(Find("StartCraftingButton").GetComponent<Button>().interactable);

        // The event ID is kept so that cancelling it a second time can be checked not to throw.
        string cancelled = DataManager.Instance.ScheduledEvents[0].id;
        Do("press CancelCraftingButton", "wait 1");
        Assert.Equal(3, bob.Cards.Count(c => c == 30));
        Assert.Empty(bob.ScheduledEvents);
        Assert.Null(Find("CraftingName"));
        Assert.Null(Record.Exception(() => GameSparksManager.Instance.CancelScheduledEvent(cancelled)));

        Do("press StartCraftingButton", "wait 1");
        // 3.1 s outlasts the 3 s craft, and the wait after it lets the game handle the finish. bob
        // already owned one Nuke (type 31), so two are expected.
        Thread.Sleep(3100);
        Do("wait 1");
        Assert.Equal(2, bob.Cards.Count(c => c == 31));
        Assert.DoesNotContain(30, bob.Cards);
        Assert.Empty(bob.ScheduledEvents);
        Assert.Equal("Nuke Level 1", TextOf("CraftedCardName"));
        Assert.Null(Find("CraftingName"));
    }

    [Fact]
    public void ACraftStartedWhileAnotherIsStartingStillTakesItsIngredients()
    {
        PlayerRecord bob = ExistingPlayer("bob");
        bob.Cards.AddRange(Enumerable.Repeat(30, 6));
        Login("bob");
        CraftingRecipe nuke = Mod.Instance.GetCraftingRecipeByID(1);

        // Both calls run before any frame, so the second starts while the first is still starting.
        // The wait then lets both go through.
        GameSparksManager.Instance.StartCrafting(nuke, () => { });
        GameSparksManager.Instance.StartCrafting(nuke, () => { });
        Do("wait 1");

        Assert.DoesNotContain(30, bob.Cards);
        Assert.Equal(2, bob.ScheduledEvents.Count);
    }

    [Fact]
    public void RecipeIsAvailableOnlyWithIngredientsOutsideTheDeckAndAvailableOnesComeFirst()
    {
        PlayerRecord bob = ExistingPlayer("bob");
        bob.Cards.AddRange(Mod.Instance.InitialCardInventory);
        bob.Deck.AddRange(new[] { 1, 1, 1, 1, 1, 1, 1, 1, 2, 2, 2, 3, 3, 10, 11 });
        Login("bob");
        CraftingRecipe nuke = Mod.Instance.GetCraftingRecipeByID(1);
        CraftingRecipe elite = Mod.Instance.GetCraftingRecipeByID(2);
        Assert.True(nuke.IsAvailable());
        Assert.False(elite.IsAvailable());

        Card tanks = Mod.Instance.GetCardByID(2), artillery = Mod.Instance.GetCardByID(3);
        DeckManager.Instance.RemoveFromDeck(tanks);
        DeckManager.Instance.RemoveFromDeck(artillery);
        DeckManager.Instance.RemoveFromDeck(artillery);
        Assert.False(elite.IsAvailable()); // one tank short: 2 of 3 are in the deck
        DeckManager.Instance.RemoveFromDeck(tanks);
        // Moving one type-30 card into the deck leaves two Sabotage free, below the three that
        // Nuke needs.
        DeckManager.Instance.AddToDeck(Mod.Instance.GetCardByID(30));
        Assert.True(elite.IsAvailable());
        Assert.False(nuke.IsAvailable());

        Do("press CraftingToggle");
        Assert.Equal(new[] { "Elite Infantry", "Nuke" }, RecipesShown());
        // Available recipes are listed first, so Elite Infantry now leads. Row 2 is Nuke, with 2
        // of its 3 Sabotage free.
        Assert.Equal("2 / 3", TextOf("Available#2"));
    }
}
