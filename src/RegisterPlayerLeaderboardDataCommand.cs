/// <summary>
/// Tells every peer the leaderboard entry (e.g. the ELO) of a player.
/// </summary>
public class RegisterPlayerLeaderboardDataCommand : PlayerCommand
{
    private LeaderboardEntryData entry;

    public RegisterPlayerLeaderboardDataCommand(int playerID, LeaderboardEntryData entry) : base(playerID)
    {
        this.entry = entry;
    }

    protected override bool Execute()
    {
        // Always reports success, so every execution counts as taking effect.
        GetPlayer().LeaderboardEntry = entry;
        return true;
    }
}
