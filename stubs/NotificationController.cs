// Stand-in for NotificationController, the game's wrapper around the phone's local notifications
// plug-in: keeps what is scheduled and prints it.
using System;
using System.Collections.Generic;

public class NotificationController
{
    private static NotificationController instance;

    /// <summary>Scheduled notifications by id: (title, text, delay in ms).</summary>
    public readonly Dictionary<int, (string title, string text, long delayMs)> Scheduled = new Dictionary<int, (string, string, long)>();

    public static NotificationController Instance
    {
        get { return instance ?? (instance = new NotificationController()); }
    }

    public void SendNotification(int id, string smallIcon, string title, string text, long delayMs)
    {
        Scheduled[id] = (title, text, delayMs);
        Console.WriteLine("[notification " + id + " in " + (delayMs / 1000) + " s] " + title + ": " + text);
    }

    public void ClearNotification(int id)
    {
        Scheduled.Remove(id);
    }

    public static void Reset()
    {
        instance = null;
    }
}
