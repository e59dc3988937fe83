/*
 * Scene-persistent singleton that turns game events into flat key/value maps and posts each one as
 * a JSON object over HTTP. Each Send method fills a dictionary and starts the Upload coroutine
 * with an index and type that form the endpoint path. Upload serialises the map, appends a UTC
 * timestamp, adds Basic authorization built from serverLogin, and logs the response. Instance
 * stays null until the first Awake runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Melmera.Utils;
using Melmera.Tracking;
using System;

namespace Melmera.Tracking
{
    public class TrackingController : MonoBehaviour
    {
        
        private static TrackingController _instance = null;

        public static TrackingController Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Built in Awake from the kind chosen in the inspector.
        /// </summary>
        private ITrackingAdapter dataStorageAdapter;

        [SerializeField, Tooltip("Adapter to be used for data storing")]
        private SupportedTrackingAdapters adapter; // adapter type chosen in the inspector

        [SerializeField, Tooltip("Login of the tracking server (user:password), given with the build, never in the code")]
        private string serverLogin = string.Empty;

        private void Awake()
        {
            //make sure only one exists!
            if (_instance == null)
            {
                // Only the first instance builds the adapter and survives scene loads. Later
                // copies destroy their whole game object, so anything else on that object goes
                // with them.
                dataStorageAdapter = TrackingAdapterFactory.Instentiate(adapter);
                _instance = this;
                DontDestroyOnLoad(this.gameObject);
            }
            else
            {
                Destroy(this.gameObject);
            }
        }

        #region match statistics
        /// <summary>
        /// Submits a match statistics entry to the attached data storage adapter.
        /// </summary>
        /// <param name="playerID">who submitted this data</param>
        /// <param name="data">the data itself</param>
        public void SubmitMatchStatistics(string playerID, string category, MatchStatistics data)
        {
            // Wraps the data with the player ID, the category and a UTC creation time before
            // sending.
            TrackingEntry<MatchStatistics> entry = new TrackingEntry<MatchStatistics>(playerID, category, data);
            SendMatchStats(entry);
        }
        #endregion

        #region tracking network submission wrapper
        /// <summary>
        /// Tracking network submission wrapper
        /// </summary>
        /// <param name="entry"></param>
        public void SendMatchStats(TrackingEntry<MatchStatistics> entry)
        {
            // Flattens the match into keys: playerID, the numeric result, deck_ plus a card id
            // holding how often that id appears in the deck, and used_ plus a card id holding play
            // counts. For example, deck {3,3,7} gives deck_3 = 2 and deck_7 = 1. playerDeck and
            // usedCards must be set.
            MatchStatistics data = entry.Data;

            Dictionary<string, object> formattedDic = new Dictionary<string, object>();

            formattedDic["playerID"] = entry.PlayerID;
            formattedDic["result"] = (int)data.result;

            int[] usedDeckCards = data.playerDeck.deck;
            for (int i = 0; i < usedDeckCards.Length; i++)
            {
                string statisticName = "deck_" + usedDeckCards[i];

                if (formattedDic.ContainsKey(statisticName))
                {
                    formattedDic[statisticName] = (int)formattedDic[statisticName] + 1;
                }
                else
                {
                    formattedDic[statisticName] = 1;
                }
            }

            //all cards used in this match
            foreach (var entries in data.usedCards)
            {
                formattedDic["used_" + entries.Key] = entries.Value;
            }

            StartCoroutine(Upload(formattedDic, "balancing", "match"));
        }

        public void SendMarketingStatistics(MarketingStats data)
        {
            Dictionary<string, object> formattedDic = new Dictionary<string, object>();

            formattedDic["playerID"] = data.playerID;
            formattedDic["r"] = data.r;
            formattedDic["placement"] = data.placement;
            formattedDic["c"] = data.c;

            StartCoroutine(Upload(formattedDic, "marketing", "install"));
        }

        public void SendPerformanceData(PerformanceStats data)
        {
            Dictionary<string, object> formattedDic = new Dictionary<string, object>();

            formattedDic["playerID"] = data.playerID;
            formattedDic["avgFPS"] = data.avgFPS;
            formattedDic["minFPS"] = data.minFPS;
            formattedDic["maxFPS"] = data.maxFPS;
            formattedDic["timeElapsed"] = data.timeElapsed;
            formattedDic["numUnits"] = data.numUnits;

            // Adds hardware details to the same map, so they upload as extra keys alongside the
            // frame rates.
            CollectDeviceInfo(formattedDic);

            StartCoroutine(Upload(formattedDic, "performance", "fps"));
        }

        /// <summary>
        /// Writes six device keys from Unity's SystemInfo into the given map, overwriting any
        /// existing values.
        /// </summary>
        private void CollectDeviceInfo(Dictionary<string, object> values)
        {
            if (values == null)
            {
                values = new Dictionary<string, object>();
            }

            values["deviceModel"] = SystemInfo.deviceModel;
            values["OS"] = SystemInfo.operatingSystem;
            values["processorCount"] = SystemInfo.processorCount;
            values["processorFrequency"] = SystemInfo.processorFrequency;
            values["processorType"] = SystemInfo.processorType;
            values["memory"] = SystemInfo.systemMemorySize;
        }

        public delegate void OnUploadFinished();

        /// <summary>
        /// callBack runs after Upload finishes, whether or not the request succeeded.
        /// </summary>
        public void SendSessionData(string playerID, long sessionStart, int sessionLength, OnUploadFinished callBack = null)
        {
            Dictionary<string, object> formattedDic = new Dictionary<string, object>();
            formattedDic["playerID"] = playerID;
            formattedDic["start"] = sessionStart;
            formattedDic["length"] = sessionLength;

            StartCoroutine(Upload(formattedDic, "session", "session", callBack));
        }

        public void SendFirstSessionData(string playerID, long sessionStart, int timeInTutorial, int timeAfterTutorial, bool hasFinishedTutorial)
        {
            Dictionary<string, object> formattedDic = new Dictionary<string, object>();
            formattedDic["playerID"] = playerID;
            formattedDic["start"] = sessionStart;
            formattedDic["timeInTutorial"] = timeInTutorial;
            formattedDic["timeAfterTutorial"] = timeAfterTutorial;
            // A bool is not one of the numeric types Upload checks, so it is sent as the quoted
            // string True or False.
            formattedDic["hasFinishedTutorial"] = hasFinishedTutorial;

            StartCoroutine(Upload(formattedDic, "firstsession", "firstsession"));
        }

        public void SendCraftingData(string playerID, int recipeID, int cardTypeID, string cardName, int cardLevel)
        {
            Dictionary<string, object> formattedDic = new Dictionary<string, object>();
            formattedDic["playerID"] = playerID;
            formattedDic["recipeID"] = recipeID;
            formattedDic["cardTypeID"] = cardTypeID;
            formattedDic["cardName"] = cardName;
            formattedDic["cardLevel"] = cardLevel;

            StartCoroutine(Upload(formattedDic, "crafting", "crafting"));
        }

        #endregion

        #region activities
        public void SendUserActivity(string playerID)
        {
            Dictionary<string, object> formattedDic = new Dictionary<string, object>();

            formattedDic["playerID"] = playerID;

            StartCoroutine(Upload(formattedDic, "activity", "login"));
        }

        public void SendTutorialActivity(string playerID, string mapName, bool success)
        {
            Dictionary<string, object> formattedDic = new Dictionary<string, object>();

            formattedDic["playerID"] = playerID;
            formattedDic["map"] = mapName;
            formattedDic["success"] = success;
            
            StartCoroutine(Upload(formattedDic, "tutorial", "step"));
        }

        public void SendMatchActivity(string playerID, bool vsAI)
        {
            Dictionary<string, object> formattedDic = new Dictionary<string, object>();

            formattedDic["playerID"] = playerID;

            // The type path segment is AI or PvP, depending on the opponent.
            StartCoroutine(Upload(formattedDic, "match", vsAI ? "AI" : "PvP"));
        }
        #endregion

        #region low level functionality

        /// <summary>
        /// Builds the JSON by hand. Int, float and long values are written bare in invariant
        /// culture, so 1.5 never becomes 1,5. Anything else is converted to text and quoted, with
        /// backslashes and quotes escaped. timestamp goes last without a trailing comma, e.g.
        /// {"playerID":"p1","result":1,"timestamp":&lt;ms&gt;}.
        /// </summary>
        private IEnumerator Upload(Dictionary<string, object> trackedData, string index, string type, OnUploadFinished callBack = null)
        {
            string formData = string.Empty;
            foreach (var entry in trackedData)
            {
                if (entry.Value is int || entry.Value is float || entry.Value is long)
                {
                    formData += "\"" + entry.Key + "\":" + ((IFormattable)entry.Value).ToString(null, CultureInfo.InvariantCulture) + ",";
                }
                else
                {
                    formData += "\"" + entry.Key + "\":\"" + Convert.ToString(entry.Value).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\",";
                }
            }
            formData += "\"timestamp\":" + Melmera.Utils.Utils.GetUnixTimeStampFromDate(System.DateTime.UtcNow);

            UTF8Encoding encoding = new UTF8Encoding();

            Dictionary<string, string> postHeader = new Dictionary<string, string>();
            postHeader.Add("Content-Type", "application/json");
            // Basic scheme: the ASCII bytes of serverLogin, Base64 encoded.
            postHeader.Add("Authorization", "Basic " + Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(serverLogin)));

            formData = "{" + formData + "}";

            Debug.Log(formData);

            WWW postRequest = new WWW("https://tracking.example/e2data-" + index + "/" + type + "/", encoding.GetBytes(formData), postHeader);
            // Yielding the request suspends the coroutine until the transfer completes or fails.
            yield return (postRequest);

            // Failures are only logged, and the request is not retried.
            if (postRequest.error != null)
            {
                Debug.LogWarning(postRequest.error);
            }
            else
            {
                Debug.Log(postRequest.data);
            }

            if(callBack != null)
            {
                callBack();
            }
        }
        #endregion
    }
}
