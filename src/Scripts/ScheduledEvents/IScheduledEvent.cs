/// <summary>
/// An event that the server schedules for the player and completes when its time is up.
/// </summary>
public interface IScheduledEvent
{
}
