/*
 * JSON payload of a crafting event, read back by CraftingEvent.Resolve.
 */
using System;
using UnityEngine;
using GameSparks.Core;

[Serializable]
public class CraftingEventData
{
	public int recipeID;
}
