// Stand-in for the GameSparks SDK namespaces GameSparks.Api.Messages and GameSparks.RT: the game
// only imports them, so each holds one empty internal type to make the namespace exist.
namespace GameSparks.Api.Messages
{
    internal static class MessagesPlaceholder
    {
    }
}

namespace GameSparks.RT
{
    internal static class RealTimePlaceholder
    {
    }
}
