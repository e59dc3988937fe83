// Stand-in for the GameSparks SDK requests (namespace GameSparks.Api.Requests): each Send has
// the in-memory GameSparksServer compute the answer at once and queues the callback, which
// GS.DeliverPending() calls later.
using System;
using System.Collections.Generic;
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
    public class RegistrationRequest
    {
        private string displayName;
        private string password;
        private string userName;

        public RegistrationRequest SetDisplayName(string displayName)
        {
            this.displayName = displayName;
            return this;
        }

        public RegistrationRequest SetPassword(string password)
        {
            this.password = password;
            return this;
        }

        public RegistrationRequest SetUserName(string userName)
        {
            this.userName = userName;
            return this;
        }

        public void Send(Action<RegistrationResponse> callback)
        {
            GS.Queue(callback, GameSparksServer.Instance.Register(userName, displayName, password));
        }
    }

    public class AuthenticationRequest
    {
        private string userName;
        private string password;

        public AuthenticationRequest SetUserName(string userName)
        {
            this.userName = userName;
            return this;
        }

        public AuthenticationRequest SetPassword(string password)
        {
            this.password = password;
            return this;
        }

        public void Send(Action<AuthenticationResponse> callback)
        {
            GS.Queue(callback, GameSparksServer.Instance.Authenticate(userName, password));
        }
    }

    public class AccountDetailsRequest
    {
        public void Send(Action<AccountDetailsResponse> callback)
        {
            GS.Queue(callback, GameSparksServer.Instance.AccountDetails());
        }
    }

    public class LogEventRequest
    {
        private string eventKey;
        private readonly Dictionary<string, object> attributes = new Dictionary<string, object>();

        public LogEventRequest SetEventKey(string eventKey)
        {
            this.eventKey = eventKey;
            return this;
        }

        public LogEventRequest SetEventAttribute(string name, long value)
        {
            attributes[name] = value;
            return this;
        }

        public LogEventRequest SetEventAttribute(string name, string value)
        {
            attributes[name] = value;
            return this;
        }

        public void Send(Action<LogEventResponse> callback)
        {
            GS.Queue(callback, GameSparksServer.Instance.LogEvent(eventKey, new Dictionary<string, object>(attributes)));
        }
    }

    public class LeaderboardDataRequest
    {
        private string shortCode;
        private long? entryCount;

        public LeaderboardDataRequest SetLeaderboardShortCode(string shortCode)
        {
            this.shortCode = shortCode;
            return this;
        }

        public LeaderboardDataRequest SetEntryCount(long entryCount)
        {
            this.entryCount = entryCount;
            return this;
        }

        public void Send(Action<LeaderboardDataResponse> callback)
        {
            GS.Queue(callback, GameSparksServer.Instance.Leaderboard(shortCode, entryCount));
        }
    }
}
