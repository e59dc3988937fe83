/*
 * Collects one player's match record: result, deck, per-id tallies of cards played, unit kills and
 * unit deaths, and city counts. The Insert methods bump the tallies, and the JSON properties
 * serialise each tally as an array of key/amount objects.
 */
using Melmera.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Melmera.Tracking
{
    [Serializable]
    public class MatchStatistics : BaseData
    {
        //data to send to tracker
        public ELORating.MatchResult result; // result of the match
        public Deck playerDeck; // deck at the time
        public Dictionary<int, int> usedCards; // all cards played
        public string playerID; // whos submitted this data

        public Dictionary<int, int> unitKills;
        public Dictionary<int, int> unitDeaths;
        public int cityCaptures;
        public int cityLosts;

        /// <summary>
        /// Starts every tally empty, so the Insert methods and JSON properties work before any
        /// event has been recorded.
        /// </summary>
        public MatchStatistics()
        {
            usedCards = new Dictionary<int, int>();
            unitKills = new Dictionary<int, int>();
            unitDeaths = new Dictionary<int, int>();
            cityCaptures = 0;
            cityLosts = 0;
        }

        /// <summary>
        /// Adds amount to the id's tally, creating the entry on first use.
        /// </summary>
        private void IncrementStat(Dictionary<int, int> stat, int id, int amount)
        {
            if (stat.ContainsKey(id))
            {
                stat[id] += amount;
            }
            else
            {
                stat[id] = amount;
            }
        }

        public void InsertCardUsage(int cardID)
        {
            IncrementStat(usedCards, cardID, 1);
        }

        public void InsertUnitKill(int unitID)
        {
            IncrementStat(unitKills, unitID, 1);
        }

        public void InsertUnitDeath(int unitID)
        {
            IncrementStat(unitDeaths, unitID, 1);
        }

        /// <summary>
        /// Joins one object per entry with commas, then trims the last comma inside brackets. For
        /// example, {4:2} with cardID/amount gives [{ "cardID" : 4, "amount" : 2}], and an empty
        /// tally gives []. Order follows the dictionary's enumeration.
        /// </summary>
        string GetStatJSON(Dictionary<int, int> stat, string keyIdentifier, string valueIdentifier)
        {
            string statFormatted = string.Empty;
            foreach (var obj in stat)
            {
                statFormatted += "{ \"" + keyIdentifier + "\" : " + obj.Key + ", \"" + valueIdentifier + "\" : " + obj.Value + "},";
            }

            if (statFormatted.Length > 0)
                statFormatted = "[" + statFormatted.Substring(0, statFormatted.Length - 1) + "]";
            else
                statFormatted = "[]";

            return statFormatted;
        }

        public string UsedCardJSON
        {
            get { return GetStatJSON(usedCards, "cardID", "amount"); }
        }

        public string UnitKillsJSON
        {
            get { return GetStatJSON(unitKills, "unitID", "amount"); }
        }
        public string UnitDeathJSON
        {
            get { return GetStatJSON(unitDeaths, "unitID", "amount"); }
        }
    }
}
