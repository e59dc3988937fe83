// Stand-in for the GameSparks SDK (namespace GameSparks.Core): the GS client facade with its
// sign-in state and the queue of response callbacks (delivered by GS.DeliverPending, never
// inside Send), GSData (the script data object of a response) and GSEnumerable<T>.
using System;
using System.Collections;
using System.Collections.Generic;
using GameSparks.Api;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameSparks.Core
{
    public static class GS
    {
        private static readonly Queue<Action> pending = new Queue<Action>();
        private static int generation;

        public static bool Available
        {
            // Fixed at true here; in the real SDK it is true only while the client is connected to
            // the service.
            get { return true; }
        }

        public static bool Authenticated
        {
            get { return GameSparksServer.Instance.SignedInPlayer != null; }
        }

        // Signs the client out.
        public static void Reset()
        {
            GameSparksServer.Instance.SignOut();
        }

        // Calls the callbacks queued so far, in order; callbacks queued meanwhile wait for the next call.
        public static void DeliverPending()
        {
            int count = pending.Count;
            int startGeneration = generation;
            for (int i = 0; i < count && generation == startGeneration && pending.Count > 0; i++)
            {
                pending.Dequeue()();
            }
        }

        internal static void Queue<T>(Action<T> callback, T response)
        {
            if (callback != null)
            {
                pending.Enqueue(() => callback(response));
            }
        }

        internal static void ClearPending()
        {
            pending.Clear();
            generation++;
        }
    }

    public class GSData
    {
        private readonly JObject data;

        internal GSData(JObject data)
        {
            this.data = data ?? new JObject();
        }

        public string JSON
        {
            get { return data.ToString(Formatting.None); }
        }

        public long? GetNumber(string name)
        {
            JToken token = data[name];
            if (token == null || (token.Type != JTokenType.Integer && token.Type != JTokenType.Float))
            {
                return null;
            }
            return token.Value<long>();
        }

        public bool? GetBoolean(string name)
        {
            JToken token = data[name];
            if (token == null || token.Type != JTokenType.Boolean)
            {
                return null;
            }
            return token.Value<bool>();
        }

        public string GetString(string name)
        {
            JToken token = data[name];
            if (token == null || token.Type == JTokenType.Null)
            {
                return null;
            }
            return token.Type == JTokenType.String ? token.Value<string>() : token.ToString(Formatting.None);
        }
    }

    public class GSEnumerable<T> : IEnumerable<T>
    {
        private readonly List<T> items;

        internal GSEnumerable(IEnumerable<T> items)
        {
            this.items = new List<T>(items);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
