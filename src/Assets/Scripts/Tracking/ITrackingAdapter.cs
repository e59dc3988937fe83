namespace Melmera.Tracking
{
    /// <summary>
    /// Stores tracked data with one analytics service.
    /// </summary>
    public interface ITrackingAdapter
    {
        void SendMatchStats(TrackingEntry<MatchStatistics> entry);
    }

    /// <summary>
    /// The tracking adapters that TrackingAdapterFactory can create.
    /// </summary>
    public enum SupportedTrackingAdapters
    {
        Unity
    }
}
