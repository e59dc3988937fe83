/*
 * Serializable pair of a card id and an amount, listed in AccountData.
 */
using System;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class CardUsageData
{
	public int cardID;
	public int amount;
}
