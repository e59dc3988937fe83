// Stand-in for the GameSparks SDK responses (namespace GameSparks.Api.Responses): plain result
// objects filled by the in-memory GameSparksServer.
using System.Collections.Generic;
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
    public class RegistrationResponse
    {
        public bool? NewPlayer { get; internal set; }
    }

    public class AuthenticationResponse
    {
        /// <summary>
        /// HasErrors is a stored flag here, with no Errors data; in the GameSparks SDK it reflects
        /// the response's Errors.
        /// </summary>
        public bool HasErrors { get; internal set; }
        public string UserId { get; internal set; }
    }

    public class AccountDetailsResponse
    {
        public bool HasErrors { get; internal set; }
        public string DisplayName { get; internal set; }
        public string UserId { get; internal set; }
    }

    public class LogEventResponse
    {
        public bool HasErrors { get; internal set; }
        public GSData ScriptData { get; internal set; }
    }

    public class LeaderboardDataResponse
    {
        public bool HasErrors { get; internal set; }
        public GSEnumerable<_LeaderboardData> Data { get; internal set; }

        public class _LeaderboardData
        {
            public long? Rank { get; internal set; }
            public string UserName { get; internal set; }
            public string UserId { get; internal set; }
            public IDictionary<string, object> JSONData { get; internal set; }
        }
    }
}
