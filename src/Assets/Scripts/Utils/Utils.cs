/*
 * Shared static helpers for server time, frame scaling, gizmos, child cleanup and text formatting.
 * It also holds TextAnimation, which reveals a string or counts up to a number over a set duration
 * as the caller feeds it frame times.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Melmera.Utils
{
    public class Utils
    {
        /// <summary>
        /// Difference of the server's clock to this device's clock, learnt from the server's answers.
        /// </summary>
        public static long ServerTimeDiffInMilliseconds;

        /// <summary>
        /// The server's time in Unix milliseconds: this device's clock corrected by the difference.
        /// </summary>
        public static long ServerTime
        {
            get { return GetUnixTimeStampFromDate(DateTime.UtcNow) + ServerTimeDiffInMilliseconds; }
        }

        /// <summary>
        /// Scales per-frame lerp factors (tuned for 60 frames a second) to the frame's time.
        /// </summary>
        public static float TimeScale
        {
            // For example, at 30 frames a second deltaTime is about 0.033, giving 2, so a
            // per-frame factor is applied twice as strongly.
            get { return Time.deltaTime * 60f; }
        }

        /// <summary>
        /// Marks a labelled point in the editor's gizmos (gizmos cannot draw the text itself).
        /// </summary>
        public static void DrawGizmoString(string text, Vector3 position, Color color)
        {
            Gizmos.color = color;
            Gizmos.DrawWireSphere(position, 0.05f);
        }

        public static void DestroyAllChildren(GameObject container)
        {
            List<GameObject> children = new List<GameObject>();
            foreach (Transform child in container.transform)
            {
                children.Add(child.gameObject);
            }
            // Unity defers Destroy until after the current update, so the children stay in the
            // hierarchy until then.
            children.ForEach(child => GameObject.Destroy(child));
        }

        public static string ToPercentage(float f)
        {
            // P2 multiplies by 100 and shows two decimals, and the format string appends a literal
            // period. For example, 0.1234 gives 12.34 % followed by a period, with spacing and
            // symbol set by the current culture.
            return string.Format("{0:P2}.", f);
        }

        public static long GetUnixTimeStampFromDate(DateTime date)
        {
            // Milliseconds since the Unix epoch, with the epoch built in the input's Kind, so pass
            // UTC times for a true Unix stamp. One second past the epoch gives 1000, and fractions
            // are truncated by the cast.
            return (long)date.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, date.Kind)).TotalMilliseconds;
        }

        public static string GetFormettedTimeSpan(TimeSpan ts)
        {
            // Shows units from the largest nonzero one down, two digits each. For example, 1 h 5
            // min 3 s gives 01h 05m 03s and 45 s gives 45s.
            if (ts.Days > 0)
            {
                return string.Format("{0:D2}d {1:D2}h {2:D2}m {3:D2}s", ts.Days, ts.Hours, ts.Minutes, ts.Seconds);
            }

            if (ts.Hours > 0)
            {
                return string.Format("{0:D2}h {1:D2}m {2:D2}s", ts.Hours, ts.Minutes, ts.Seconds);
            }

            if (ts.Minutes > 0)
            {
                return string.Format("{0:D2}m {1:D2}s", ts.Minutes, ts.Seconds);
            }

            return string.Format("{0:D2}s", ts.Seconds);
        }
    }

    /// <summary>
    /// Call one of the Setup overloads first, then GetUpdatedText each frame. ready only marks that
    /// Setup has run, and isFinished becomes true once the duration has elapsed.
    /// </summary>
    public class TextAnimation
    {
        public bool isFinished = false;
        private string text = string.Empty;
        private float elapsedTime = 0;
        private bool isCounter = false;
        private float duration = 0;
        private int countTo = 0;
        public bool ready = false;

        public void Setup(float duration, string text)
        {
            ready = true;
            elapsedTime = 0f;
            this.countTo = 0;
            this.text = text;
            this.isCounter = false;
            this.duration = duration;
            this.isFinished = false;
        }

        public void Setup(float duration, int countTo)
        {
            this.ready = true;
            this.elapsedTime = 0f;
            this.countTo = countTo;
            this.text = countTo + "";
            this.isCounter = true;
            this.duration = duration;
            this.isFinished = false;
        }

        /// <summary>
        /// Advances elapsed time and returns the visible part. Text is cut to ceil(length ×
        /// progress) characters, and counters show ceil(countTo × progress). For example, Hello
        /// over 2 s after 0.5 s gives He, and a count to 100 gives 25. Once progress reaches 1, or
        /// if duration is 0 or less, it finishes and returns the full text.
        /// </summary>
        public string GetUpdatedText(float deltaTime)
        {
            if (duration > 0)
            {
                if (!isFinished)
                {
                    elapsedTime += deltaTime;
                    float relDuration = elapsedTime / duration;
                    if(relDuration >= 1f)
                    {
                        isFinished = true;
                        return text;
                    }

                    if (isCounter)
                    {
                        return Mathf.CeilToInt(countTo * relDuration) + "";
                    }
                    else
                    {
                        int length = text.Length;
                        return text.Substring(0, Mathf.CeilToInt(length * relDuration));
                    }
                }
            }
            else
            {
                isFinished = true;
            }

            return text;
        }
    }

}
