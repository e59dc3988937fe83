/// <summary>
/// Plays a card from the player's hand onto a city.
/// </summary>
public class ApplyCardToProvinceCommand : PlayerCommand
{
    private int cardTypeID;
    private int cityID;

    public ApplyCardToProvinceCommand(int playerID, int cardTypeID, int cityID) : base(playerID)
    {
        this.cardTypeID = cardTypeID;
        this.cityID = cityID;
    }

    /// <summary>
    /// Public getter for the card type that Execute looks up in the player's hand.
    /// </summary>
    public int CardTypeID
    {
        get { return cardTypeID; }
    }

    public int CityID
    {
        get { return cityID; }
    }

    protected override bool Execute()
    {
        Player player = GetPlayer();
        Card card = GetCardFromHand(player, cardTypeID);
        // Rejected without cost when no card of this type is held or the action points are below
        // its cost.
        if (card == null || player.ActionPoints < card.ActionPointCosts)
        {
            return false;
        }

        City city = GameStateManager.GetMap().GetCityByID(cityID);
        // A city of any other owner accepts only cards that report being applicable to enemy
        // cities.
        if (city.OwnerID != PlayerID && !card.IsApplicableToEnemyCity())
        {
            return false;
        }

        if (!card.ApplyToCity(city))
        {
            return false;
        }
        // Points are paid and the card replaced only after ApplyToCity succeeded.
        PayForCard(player, card);
        return true;
    }
}
