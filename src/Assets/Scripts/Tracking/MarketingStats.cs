/*
 * Fields that SendMarketingStatistics uploads under the same key names.
 */
namespace Melmera.Tracking
{
    public class MarketingStats : BaseData
    {
        public bool dataReceived;
        public int r;
        public string placement;
        public int c;
        public string playerID;
    }
}
