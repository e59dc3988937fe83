/// <summary>
/// Cuts the player's connection at a segment, sending the units back.
/// </summary>
public class RemoveConnectionCommand : PlayerCommand
{
    private int connectionID;
    private int segmentIndex;

    public RemoveConnectionCommand(int playerID, int connectionID, int segmentIndex) : base(playerID)
    {
        this.connectionID = connectionID;
        this.segmentIndex = segmentIndex;
    }

    public int ConnectionID
    {
        get { return connectionID; }
    }

    protected override bool Execute()
    {
        Connection connection = GameStateManager.GetMap().GetConnectionByID(connectionID);
        // The connection is looked up by ID on the current map. Success is whatever Deactivate
        // reports for this player and segment.
        return connection.Deactivate(GetPlayer(), segmentIndex);
    }
}
