/// <summary>
/// Tells every peer the name of a player and shows it in the top bar.
/// </summary>
public class RegisterPlayerNameCommand : PlayerCommand
{
    private string name;

    public RegisterPlayerNameCommand(int playerID, string name) : base(playerID)
    {
        this.name = name;
    }

    protected override bool Execute()
    {
        GetPlayer().Name = name;
        // The local player's name always goes to the player1 label and the other player's to
        // player2, whatever their IDs.
        if (IsLocalPlayer())
        {
            IngameTopBarPanel.instance.player1Name.text = name;
        }
        else
        {
            IngameTopBarPanel.instance.player2Name.text = name;
        }
        return true;
    }
}
