/*
 * Serializable per-unit tally of a unit id and an amount, used for both kills and deaths.
 */
using System;
using GameSparks.Core;

[Serializable]
public class UnitKillDeathData
{
	public int unitID;

	public int amount;
}
