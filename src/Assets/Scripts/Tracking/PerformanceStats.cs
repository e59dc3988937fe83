/*
 * Frame-rate and session figures for one player, which SendPerformanceData uploads together with
 * device details.
 */
using Melmera.Utils;
using UnityEngine;

namespace Melmera.Tracking
{
    public class PerformanceStats : BaseData
    {
        public float minFPS;
        public float avgFPS;
        public float maxFPS;
        public int timeElapsed;
        public int numUnits;
        public string playerID;
    }
}
