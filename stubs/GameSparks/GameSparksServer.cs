// Stand-in for the GameSparks server: an in-memory server behind the GameSparks SDK stand-in.
// It stores players (account, cards, deck, tutorial status, leaderboard entry, account data,
// scheduled events) and the mod version, and answers requests from that stored state. The mod
// version starts at the environment variable GS_MOD_VERSION, 0 when it is unset.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Newtonsoft.Json.Linq;

namespace GameSparks.Api
{
    public class GameSparksServer
    {
        private static GameSparksServer instance;
        private readonly List<PlayerRecord> players = new List<PlayerRecord>();
        private int nextEventId = 1;

        public static GameSparksServer Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameSparksServer();
                }
                return instance;
            }
        }

        // A fresh empty server, a signed-out client and no pending callbacks.
        public static void Reset()
        {
            instance = new GameSparksServer();
            GS.ClearPending();
        }

        public int ModVersion { get; set; } = int.TryParse(Environment.GetEnvironmentVariable("GS_MOD_VERSION"), out int version) ? version : 0;

        public PlayerRecord SignedInPlayer { get; private set; }

        public PlayerRecord FindPlayerByName(string userName)
        {
            return players.FirstOrDefault(p => p.UserName == userName);
        }

        // Server time in Unix milliseconds (UTC).
        public static long Now
        {
            get { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }
        }

        internal void SignOut()
        {
            SignedInPlayer = null;
        }

        internal RegistrationResponse Register(string userName, string displayName, string password)
        {
            RegistrationResponse response = new RegistrationResponse { NewPlayer = false };
            if (string.IsNullOrEmpty(userName) || FindPlayerByName(userName) != null)
            {
                return response;
            }
            PlayerRecord player = new PlayerRecord("player-" + (players.Count + 1), userName, displayName ?? userName, password);
            players.Add(player);
            SignedInPlayer = player;
            response.NewPlayer = true;
            return response;
        }

        internal AuthenticationResponse Authenticate(string userName, string password)
        {
            PlayerRecord player = FindPlayerByName(userName);
            if (player == null || player.Password != password)
            {
                return new AuthenticationResponse { HasErrors = true };
            }
            SignedInPlayer = player;
            return new AuthenticationResponse { UserId = player.UserId };
        }

        internal AccountDetailsResponse AccountDetails()
        {
            if (SignedInPlayer == null)
            {
                return new AccountDetailsResponse { HasErrors = true };
            }
            return new AccountDetailsResponse { DisplayName = SignedInPlayer.DisplayName, UserId = SignedInPlayer.UserId };
        }

        internal LeaderboardDataResponse Leaderboard(string shortCode, long? entryCount)
        {
            if (SignedInPlayer == null || shortCode != "scores")
            {
                return new LeaderboardDataResponse { HasErrors = true };
            }
            List<PlayerRecord> ranked = Ranked();
            int count = (int)Math.Max(0, Math.Min(entryCount ?? ranked.Count, ranked.Count));
            List<LeaderboardDataResponse._LeaderboardData> entries = new List<LeaderboardDataResponse._LeaderboardData>();
            for (int i = 0; i < count; i++)
            {
                PlayerRecord p = ranked[i];
                Dictionary<string, object> json = new Dictionary<string, object>
                {
                    { "score", (long)p.Score }, { "win", (long)p.Win }, { "draw", (long)p.Draw },
                    { "lost", (long)p.Lost }, { "elo", (long)p.Elo }
                };
                entries.Add(new LeaderboardDataResponse._LeaderboardData { Rank = i + 1, UserName = p.DisplayName, UserId = p.UserId, JSONData = json });
            }
            return new LeaderboardDataResponse { Data = new GSEnumerable<LeaderboardDataResponse._LeaderboardData>(entries) };
        }

        internal LogEventResponse LogEvent(string eventKey, IDictionary<string, object> attributes)
        {
            try
            {
                if (SignedInPlayer == null)
                {
                    throw new RequestError();
                }
                return new LogEventResponse { ScriptData = new GSData(HandleEvent(SignedInPlayer, eventKey, attributes)) };
            }
            catch (Exception)
            {
                // A missing or malformed attribute, an unknown key or id: the server answers with an error.
                return new LogEventResponse { HasErrors = true, ScriptData = new GSData(new JObject()) };
            }
        }

        private JObject HandleEvent(PlayerRecord p, string key, IDictionary<string, object> a)
        {
            JObject r = new JObject();
            long now = Now;
            switch (key)
            {
                case "get_player_inventory":
                    r["cards"] = new JArray(p.Cards.Select(CardEntry));
                    r["deck"] = new JArray(p.Deck.Select(CardEntry));
                    break;
                case "get_player_profile":
                    JObject account = new JObject
                    {
                        { "victoryPoints", p.VictoryPoints }, { "cardUsages", Amounts(p.CardUsages, "cardID") },
                        { "killCounts", Amounts(p.KillCounts, "unitID") }, { "deathCounts", Amounts(p.DeathCounts, "unitID") },
                        { "highestElo", p.HighestElo }, { "citiesCaptured", p.CitiesCaptured }, { "citiesLost", p.CitiesLost }
                    };
                    r["details"] = new JObject { { "id", p.UserId }, { "displayName", p.DisplayName }, { "accountData", account } };
                    break;
                case "get_mod":
                    r["mod"] = new JObject { { "versionID", ModVersion } };
                    break;
                case "get_player_leaderboard_entry":
                    r["leaderboardEntry"] = new JObject
                    {
                        { "score", p.Score }, { "win", p.Win }, { "lost", p.Lost }, { "draw", p.Draw },
                        { "rank", Ranked().IndexOf(p) + 1 }, { "elo", p.Elo }
                    };
                    break;
                case "get_tutorial_status":
                    r["tutorialStatus"] = new JObject { { "hasFinished", p.TutorialHasFinished }, { "nextStep", p.TutorialNextStep } };
                    break;
                case "update_tutorial_status":
                    int nextStep = Int(a, "nextStep");
                    p.TutorialHasFinished = Int(a, "hasFinished");
                    p.TutorialNextStep = nextStep;
                    break;
                case "add_card":
                case "remove_card":
                    int cardId = Int(a, "shortCode");
                    int amount = Int(a, "amount");
                    for (int i = 0; i < amount; i++)
                    {
                        if (key == "add_card")
                        {
                            p.Cards.Add(cardId);
                        }
                        else
                        {
                            p.Cards.Remove(cardId);
                        }
                    }
                    break;
                case "add_deck":
                    List<int> ids = ((JArray)JObject.Parse(Str(a, "deck"))["deck"]).Select(t => (int)t).ToList();
                    p.Deck.Clear();
                    p.Deck.AddRange(ids);
                    break;
                case "add_scheduled_event":
                    ScheduledEventRecord created = new ScheduledEventRecord
                    {
                        Id = "event-" + nextEventId++, EventType = Int(a, "eventType"), EventData = Str(a, "eventData"),
                        Duration = Int(a, "duration"), CreationTime = now
                    };
                    p.ScheduledEvents.Add(created);
                    r["creationTime"] = created.CreationTime;
                    r["id"] = created.Id;
                    break;
                case "get_scheduled_events":
                    r["events"] = new JArray(p.ScheduledEvents.Select(e => new JObject
                    {
                        { "id", e.Id }, { "eventType", e.EventType }, { "eventData", e.EventData }, { "creationTime", e.CreationTime }
                    }));
                    r["requestTime"] = now;
                    break;
                case "process_scheduled_event":
                    ScheduledEventRecord processed = FindEvent(p, Str(a, "id"));
                    bool completed = now >= processed.CreationTime + processed.Duration * 1000L;
                    if (completed)
                    {
                        p.ScheduledEvents.Remove(processed);
                    }
                    r["processTime"] = now;
                    r["isCompleted"] = completed;
                    break;
                case "cancel_scheduled_event":
                    ScheduledEventRecord cancelled = FindEvent(p, Str(a, "eventUID"));
                    p.ScheduledEvents.Remove(cancelled);
                    r["event-cancelled"] = cancelled.Id;
                    r["creationTime"] = cancelled.CreationTime;
                    break;
                case "register_score":
                    int score = Int(a, "score"), win = Int(a, "win"), lost = Int(a, "lost"), draw = Int(a, "draw"), elo = Int(a, "elo");
                    p.Score += score;
                    p.Win += win;
                    p.Lost += lost;
                    p.Draw += draw;
                    p.Elo = elo;
                    break;
                case "submit_match_stat":
                    int victoryPoints = Int(a, "victoryPoints"), highest = Int(a, "elo");
                    int captured = Int(a, "citiesCaptured"), citiesLost = Int(a, "citiesLost");
                    List<KeyValuePair<int, int>> usages = ParseAmounts(Str(a, "cardUsages"), "cardID");
                    List<KeyValuePair<int, int>> kills = ParseAmounts(Str(a, "killCounts"), "unitID");
                    List<KeyValuePair<int, int>> deaths = ParseAmounts(Str(a, "deathCounts"), "unitID");
                    p.VictoryPoints += victoryPoints;
                    p.CitiesCaptured += captured;
                    p.CitiesLost += citiesLost;
                    p.HighestElo = Math.Max(p.HighestElo, highest);
                    AddAmounts(p.CardUsages, usages);
                    AddAmounts(p.KillCounts, kills);
                    AddAmounts(p.DeathCounts, deaths);
                    break;
                case "submit_new_mod_version":
                    ModVersion = Int(a, "versionID");
                    break;
                default:
                    throw new RequestError();
            }
            return r;
        }

        private List<PlayerRecord> Ranked()
        {
            // OrderByDescending is stable: ties keep registration order.
            return players.OrderByDescending(p => p.Elo).ToList();
        }

        private static JObject CardEntry(int cardId)
        {
            return new JObject { { "card", new JObject { { "id", cardId.ToString(CultureInfo.InvariantCulture) } } } };
        }

        private static JArray Amounts(SortedDictionary<int, int> amounts, string idName)
        {
            return new JArray(amounts.Select(kv => new JObject { { idName, kv.Key }, { "amount", kv.Value } }));
        }

        private static List<KeyValuePair<int, int>> ParseAmounts(string json, string idName)
        {
            return JArray.Parse(json).Select(t => new KeyValuePair<int, int>((int)t[idName], (int)t["amount"])).ToList();
        }

        private static void AddAmounts(SortedDictionary<int, int> amounts, List<KeyValuePair<int, int>> entries)
        {
            foreach (KeyValuePair<int, int> entry in entries)
            {
                int old;
                amounts.TryGetValue(entry.Key, out old);
                amounts[entry.Key] = old + entry.Value;
            }
        }

        private static ScheduledEventRecord FindEvent(PlayerRecord p, string id)
        {
            ScheduledEventRecord found = p.ScheduledEvents.FirstOrDefault(e => e.Id == id);
            if (found == null)
            {
                throw new RequestError();
            }
            return found;
        }

        private static string Str(IDictionary<string, object> a, string name)
        {
            object value;
            if (!a.TryGetValue(name, out value) || value == null)
            {
                throw new RequestError();
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static int Int(IDictionary<string, object> a, string name)
        {
            return int.Parse(Str(a, name), NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        private class RequestError : Exception
        {
        }
    }

    // A stored player: account, inventory, tutorial status, leaderboard entry, account data, scheduled events.
    public class PlayerRecord
    {
        internal PlayerRecord(string userId, string userName, string displayName, string password)
        {
            UserId = userId;
            UserName = userName;
            DisplayName = displayName;
            Password = password;
        }

        public string UserId { get; private set; }
        public string UserName { get; private set; }
        public string DisplayName { get; private set; }
        public string Password { get; private set; }
        public List<int> Cards { get; } = new List<int>();
        public List<int> Deck { get; } = new List<int>();
        public int TutorialHasFinished { get; set; }
        public int TutorialNextStep { get; set; } = 1;
        public int Score { get; set; }
        public int Win { get; set; }
        public int Draw { get; set; }
        public int Lost { get; set; }
        public int Elo { get; set; } = 1400;
        public int VictoryPoints { get; set; }
        public int HighestElo { get; set; }
        public int CitiesCaptured { get; set; }
        public int CitiesLost { get; set; }
        public SortedDictionary<int, int> CardUsages { get; } = new SortedDictionary<int, int>();
        public SortedDictionary<int, int> KillCounts { get; } = new SortedDictionary<int, int>();
        public SortedDictionary<int, int> DeathCounts { get; } = new SortedDictionary<int, int>();
        public List<ScheduledEventRecord> ScheduledEvents { get; } = new List<ScheduledEventRecord>();
    }

    public class ScheduledEventRecord
    {
        public string Id { get; set; }
        public int EventType { get; set; }
        public string EventData { get; set; }
        public int Duration { get; set; }
        public long CreationTime { get; set; }
    }
}
