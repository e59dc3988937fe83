/*
 * Serializable set of server-stored scheduled events; each entry's eventType and JSON eventData
 * let a resolver such as CraftingEvent.Resolve rebuild it.
 */
using System;
using GameSparks.Core;

[Serializable]
public class ScheduledEventSetData
{
	public ScheduledEventSetEntryData[] events;
	public long requestTime;
}

[Serializable]
public class ScheduledEventSetEntryData
{
	public string id;
	public int eventType;
	public string eventData;
	public long creationTime;
}
