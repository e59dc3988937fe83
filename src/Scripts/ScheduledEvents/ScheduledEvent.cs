/*
 * Tracks a timed event held on the server through GameSparksManager and keeps a local estimate of
 * server time. Scheduling registers the event on the server, and the creation callback adds it to
 * DataManager's scheduled list. ProcessEvent asks the server to finish the event; the answer
 * either completes it or returns it to the scheduled list. Each server timestamp received resets
 * Utils.ServerTimeDiffInMilliseconds.
 */
using System;
using GameSparks.Api.Responses;

public class ScheduledEvent : IScheduledEvent
{
    public enum ScheduledEventType
    {
        CraftingEvent = 1,
    }

    public long creationTime;
    public int duration;

    public string id;
    public bool waitingForServer = false;

    public virtual void Schedule()
    {
    }

    public void ScheduleInternal(int eventType, string eventData, int duration)
    {
        this.duration = duration;
        GameSparksManager.Instance.AddScheduledEvent(eventType, eventData, duration, OnEventCreated);
    }

    public void OnEventCreated(long creationTime, string id)
    {
        this.creationTime = creationTime;
        this.id = id;
        // The offset is server time minus local UTC time in milliseconds, and Utils.ServerTime
        // reads it.
        Utils.ServerTimeDiffInMilliseconds = this.creationTime - Utils.GetUnixTimeStampFromDate(DateTime.UtcNow);
        DataManager.Instance.ScheduledEvents.Add(this);
    }

    public virtual void OnEventCompleted()
    {
        if(MainMenu.instance != null && MainMenu.instance.craftingPanel != null && MainMenu.instance.craftingPanel.gameObject.activeSelf)
        {
            MainMenu.instance.craftingPanel.Init();
        }
    }

    public virtual void OnEventCancelled()
    {
        DataManager.Instance.ScheduledEvents.Remove(this);
        if (DataManager.Instance.FinalizedEvents.Contains(this))
        {
            DataManager.Instance.FinalizedEvents.Remove(this);
        }
    }

    public void ProcessEvent()
    {
        // Stays true until OnProcessCompleted runs.
        waitingForServer = true;
        GameSparksManager.Instance.ProcessScheduledEvent(id, OnProcessCompleted);
    }

    /// <summary>
    /// Removes the event from FinalizedEvents in both cases; an event that is not finished goes
    /// back into ScheduledEvents with a refreshed clock offset.
    /// </summary>
    public void OnProcessCompleted(bool isCompleted, long processTime)
    {
        waitingForServer = false;
        DataManager.Instance.FinalizedEvents.Remove(this);
        if (isCompleted)
        {
            OnEventCompleted();
        } else
        {
            Utils.ServerTimeDiffInMilliseconds = processTime - Utils.GetUnixTimeStampFromDate(DateTime.UtcNow);
            DataManager.Instance.ScheduledEvents.Add(this);
        }
    }

    public virtual ScheduledEventType GetEventType()
    {
        return ScheduledEventType.CraftingEvent;
    }

    /// <summary>
    /// duration is in seconds, and elapsed milliseconds are integer-divided by 1000. Example: a
    /// duration of 60 with 15,500 ms elapsed gives 60 - 15 = 45; the result goes negative once the
    /// event is overdue.
    /// </summary>
    public long RemainingTime
    {
        get
        {
            long diffInMilliseconds = (Utils.ServerTime - creationTime);
            return duration - diffInMilliseconds / 1000;
        }
    }

    public static void ResolveFromData(ScheduledEventSetData data)
    {
        for (int i = 0; i < data.events.Length; ++i)
        {
            Utils.ServerTimeDiffInMilliseconds = data.requestTime - Utils.GetUnixTimeStampFromDate(DateTime.UtcNow);
            var e = data.events[i];
            // Event types without a matching case are skipped.
            ScheduledEventType eventType = (ScheduledEventType)e.eventType;
            switch (eventType)
            {
                case ScheduledEventType.CraftingEvent:
                    CraftingEvent.Resolve(e);
                    break;
            }
        }
    }
}
