/// <summary>
/// Activates the connection from the source city to the target city, sending the player's units along it.
/// </summary>
public class EstablishConnectionCommand : PlayerCommand
{
    private int source;
    private int target;

    public EstablishConnectionCommand(int playerID, int source, int target) : base(playerID)
    {
        this.source = source;
        this.target = target;
    }

    public int Source
    {
        get { return source; }
    }

    public int Target
    {
        get { return target; }
    }

    /// <summary>
    /// Success is whatever Activate returns for the connection from source to target.
    /// </summary>
    protected override bool Execute()
    {
        return GameStateManager.GetMap().GetCityByID(source).GetConnectionToCity(target).Activate(GetPlayer(), source, target);
    }
}
