/*
 * Serializable account statistics: victory points, card usage, unit kills and deaths, highest Elo,
 * and cities captured and lost.
 */
using System;
using GameSparks.Core;

[Serializable]
public class AccountData
{
	public int victoryPoints;
	public CardUsageData[] cardUsages;
	public UnitKillDeathData[] killCounts;
	public UnitKillDeathData[] deathCounts;
	public int highestElo;
	public int citiesCaptured;
	public int citiesLost;
}
