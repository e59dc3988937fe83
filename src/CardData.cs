/*
 * Serializable card reference whose id holds a card type id as text; other classes parse it with
 * int.Parse.
 */
using System;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class CardData
{
	public String id;
}
