/*
 * Registering a new player must store the starting inventory and a 15-card deck, schedule
 * notification 1, turn the tutorial on and load the map named Basic Training.
 */
using GameSparks.Api;
using Xunit;

public class AccountTests : World
{
    [Fact]
    public void RegisterGivesStartInventoryAndDeckAndStartsTheTutorial()
    {
        Register("alice");

        PlayerRecord record = GameSparksServer.Instance.FindPlayerByName("alice");
        Assert.Equal(Mod.Instance.InitialCardInventory.Count, record.Cards.Count);
        Assert.Equal(15, record.Deck.Count);
        Assert.True(NotificationController.Instance.Scheduled.ContainsKey(1));
        Assert.True(TutorialController.Instance.TutorialEnabled);
        Assert.Equal("Basic Training", GameStateManager.instance.gameState.MapConfig.mapName);
    }
}
