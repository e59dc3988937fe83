/*
 * Generic envelope that tags a tracking payload with the submitting player, a category and its
 * creation time in Unix milliseconds (UTC). Getter-only properties keep the fields fixed after
 * construction.
 */
using System;
using UnityEngine;
using Melmera.Utils;

namespace Melmera.Tracking
{
    [Serializable]
    public class TrackingEntry<T>
    {
        [SerializeField, Tooltip("Creation date for the data entry")]
        private long creationDate;

        [SerializeField, Tooltip("Data Category for the data entry")]
        private string category;

        [SerializeField, Tooltip("player identifier who created this data entry")]
        private string playerID;

        [SerializeField, Tooltip("data to be tracked")]
        private T data;

        /// <summary>
        /// Leaves every field at its default: creationDate is 0 and the strings are null.
        /// </summary>
        public TrackingEntry()
        {

        }

        public TrackingEntry(string playerID, string category, T data)
        {
            this.playerID = playerID;

            this.category = category;
            this.data = data;

            // Stamped at construction rather than at send time, so a delayed upload still carries
            // the moment the entry was made.
            this.creationDate = Melmera.Utils.Utils.GetUnixTimeStampFromDate(System.DateTime.UtcNow);
        }

        public long CreationDate
        {
            get
            {
                return creationDate;
            }
        }

        public string Category
        {
            get
            {
                return category;
            }
        }

        public string PlayerID
        {
            get
            {
                return playerID;
            }
        }

        public T Data
        {
            get
            {
                return data;
            }
        }
    }
}
