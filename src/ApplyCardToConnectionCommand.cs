/// <summary>
/// Plays a card from the player's hand onto a connection.
/// </summary>
public class ApplyCardToConnectionCommand : PlayerCommand
{
    /// <summary>
    /// Type of the card to play; Execute plays the first card in the hand with this type ID.
    /// </summary>
    private int cardTypeID;
    private int connectionID;

    public ApplyCardToConnectionCommand(int playerID, int cardTypeID, int connectionID) : base(playerID)
    {
        this.cardTypeID = cardTypeID;
        this.connectionID = connectionID;
    }

    protected override bool Execute()
    {
        Player player = GetPlayer();
        Card card = GetCardFromHand(player, cardTypeID);
        // Nothing is spent when the hand lacks the card or the points fall short; equal points
        // suffice, e.g. 3 points pay a cost of 3.
        if (card == null || player.ActionPoints < card.ActionPointCosts)
        {
            return false;
        }

        Connection connection = GameStateManager.GetMap().GetConnectionByID(connectionID);
        // A connection counts as the player's own when either end city is theirs.
        bool ownConnection = connection.GetCityA().OwnerID == PlayerID || connection.GetCityB().OwnerID == PlayerID;
        if (!ownConnection && !card.IsApplicableToEnemyCity())
        {
            return false;
        }

        if (!card.ApplyToConnection(connection))
        {
            return false;
        }
        // Payment follows a successful ApplyToConnection, so a rejected card keeps its points and
        // its place in the hand.
        PayForCard(player, card);
        return true;
    }
}
