using TrueSync;

/// <summary>
/// An action of a player. It is put into the lockstep input as a hash id and executed
/// on every peer in the same tick.
/// </summary>
public abstract class PlayerCommand
{
    /// <summary>
    /// The player who gave this command.
    /// </summary>
    private int playerID;

    protected PlayerCommand(int playerID)
    {
        this.playerID = playerID;
    }

    public int PlayerID
    {
        get { return playerID; }
    }

    /// <summary>
    /// Registers this command under a new hash id and puts that id into this tick's input.
    /// </summary>
    public void InitializeCommand()
    {
        // Only the hash id goes into input slot 0. The command object stays in
        // PlayerCommandFactory under that id.
        TrueSyncInput.SetInt(0, PlayerCommandFactory.RegisterPlayerCommand(this));
    }

    /// <summary>
    /// Carries out the command and tells the tutorial about a player action that took effect.
    /// </summary>
    /// <returns><c>true</c>, if the command took effect.</returns>
    public bool ExecuteCommand()
    {
        bool executed = Execute();
        // Name and leaderboard registrations take effect but are not reported to the tutorial as
        // player actions.
        bool playerAction = !(this is RegisterPlayerNameCommand || this is RegisterPlayerLeaderboardDataCommand);
        if (executed && playerAction)
        {
            TutorialController.Instance.OnPlayerAction(this);
        }
        return executed;
    }

    /// <returns><c>true</c>, if the command took effect.</returns>
    protected abstract bool Execute();

    protected Player GetPlayer()
    {
        return GameStateManager.instance.gameState.GetPlayerByID(playerID);
    }

    protected bool IsLocalPlayer()
    {
        return InputController.instance.localPlayerController.PlayerID == playerID;
    }

    /// <returns>The card of the given type in the player's hand, null if there is none.</returns>
    protected static Card GetCardFromHand(Player player, int cardTypeID)
    {
        // A null hand counts as no card and null slots are skipped. The first match is returned.
        if (player.Hand == null)
        {
            return null;
        }
        foreach (Card card in player.Hand)
        {
            if (card != null && card.CardTypeID == cardTypeID)
            {
                return card;
            }
        }
        return null;
    }

    /// <summary>
    /// Pays a played card's action points, replaces it in the hand and counts its usage for the local player.
    /// </summary>
    protected void PayForCard(Player player, Card card)
    {
        // The cost is read and paid before the card leaves the hand.
        player.ActionPoints -= card.ActionPointCosts;
        player.PlayCardFromHand(card);
        // Usage statistics only track the local player's cards.
        if (IsLocalPlayer())
        {
            GameStateManager.instance.stats.InsertCardUsage(card.CardTypeID);
        }
    }
}
