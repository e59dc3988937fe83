/*
 * Creates the storage adapter for a chosen kind; Unity and any other value both yield a
 * UnityTrackingAdapter.
 */
namespace Melmera.Tracking
{
    public class TrackingAdapterFactory
    {
        public static ITrackingAdapter Instentiate(SupportedTrackingAdapters adapter)
        {
            switch (adapter)
            {
                case SupportedTrackingAdapters.Unity:
                    return new UnityTrackingAdapter();
            }
            return new UnityTrackingAdapter();
        }
    }
}
