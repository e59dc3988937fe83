/*
 * Lays out a match entry as a flat key/value map in the same shape
 * TrackingController.SendMatchStats uploads: playerID, the numeric result, per-card deck counts
 * and per-card play counts.
 */
using Melmera.Tracking;
using System.Collections.Generic;

namespace Melmera.Tracking
{
    public class UnityTrackingAdapter : ITrackingAdapter
    {

        public void SendMatchStats(TrackingEntry<MatchStatistics> entry)
        {
            Dictionary<string, object> formattedDic = new Dictionary<string, object>();
            MatchStatistics data = entry.Data;

            //submitting playerID, winner, deck layouts with win count per deck card for currently match
            formattedDic["playerID"] = entry.PlayerID;
            formattedDic["result"] = (int)data.result;

            // Each deck_ key counts repeats in the deck; for example, {5,5,8} gives deck_5 = 2 and
            // deck_8 = 1. playerDeck must not be null.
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

            //submitting all cards used in this match
            foreach (var entries in data.usedCards)
            {
                // Play counts are copied as they are, with one used_ key per card id.
                formattedDic["used_" + entries.Key] = entries.Value;
            }
        }
    }
}
