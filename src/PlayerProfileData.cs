/*
 * Serializable player profile: id, display name and the account statistics record.
 */
using System;
using GameSparks.Core;

[Serializable]
public class PlayerProfileData
{
	public PlayerProfileEntryData details;
}

[Serializable]
public class PlayerProfileEntryData
{
	public string id;
	public string displayName;
	public AccountData accountData;
}
