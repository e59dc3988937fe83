using System.Collections.Generic;

/// <summary>
/// Keeps the initialized player commands by their hash id, so that every peer can look up
/// the command of a tick's input.
/// </summary>
public static class PlayerCommandFactory
{
    /// <summary>
    /// Values run 0 to 5 in declaration order. GetPlayerCommandType casts raw ints to this enum, so
    /// reordering changes which class an id maps to.
    /// </summary>
    public enum PLAYER_COMMAND_IDS
    {
        APPLY_CARD_ON_PROVINCE,
        APPLY_CARD_ON_CONNECTION,
        ESTABLISH_CONNECTION,
        REMOVE_CONNECTION,
        REGISTER_PLAYER_NAME,
        REGISTER_PLAYER_LEADERBOARD_DATA
    }

    private static Dictionary<int, PlayerCommand> commands = new Dictionary<int, PlayerCommand>();

    /// <summary>
    /// Incremented before use, so the first id is 1 and 0 never names a command. Looking up 0
    /// returns null.
    /// </summary>
    private static int lastHashId = 0;

    /// <summary>
    /// Registers the command under a new, non-zero hash id.
    /// </summary>
    /// <returns>The hash id of the command.</returns>
    public static int RegisterPlayerCommand(PlayerCommand command)
    {
        lastHashId++;
        // Entries are never removed, so every command registered stays reachable by its id.
        commands[lastHashId] = command;
        return lastHashId;
    }

    /// <returns>The command registered under the hash id, null if there is none.</returns>
    public static PlayerCommand GetPlayerCommand(int hashId)
    {
        PlayerCommand command;
        if (commands.TryGetValue(hashId, out command))
        {
            return command;
        }
        return null;
    }

    /// <returns>The command class for a <see cref="PLAYER_COMMAND_IDS" /> value, null if unknown.</returns>
    public static System.Type GetPlayerCommandType(int id)
    {
        // Ints outside 0 to 5 reach the default branch and yield null.
        switch ((PLAYER_COMMAND_IDS)id)
        {
            case PLAYER_COMMAND_IDS.APPLY_CARD_ON_PROVINCE:
                return typeof(ApplyCardToProvinceCommand);
            case PLAYER_COMMAND_IDS.APPLY_CARD_ON_CONNECTION:
                return typeof(ApplyCardToConnectionCommand);
            case PLAYER_COMMAND_IDS.ESTABLISH_CONNECTION:
                return typeof(EstablishConnectionCommand);
            case PLAYER_COMMAND_IDS.REMOVE_CONNECTION:
                return typeof(RemoveConnectionCommand);
            case PLAYER_COMMAND_IDS.REGISTER_PLAYER_NAME:
                return typeof(RegisterPlayerNameCommand);
            case PLAYER_COMMAND_IDS.REGISTER_PLAYER_LEADERBOARD_DATA:
                return typeof(RegisterPlayerLeaderboardDataCommand);
            default:
                return null;
        }
    }
}
