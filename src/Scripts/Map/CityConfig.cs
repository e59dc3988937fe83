/*
 * Per-city start settings read by GameMap.ApplyMapConfig: cards to apply, routes to activate, and
 * an owner, where -1 keeps the current one.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CityConfig
{
    public int cityID;
    [SerializeField]
    [Tooltip("List of card type IDs which are automatically applied to this city on init.")]
    public List<int> autoAppliedCards;
    [Tooltip("List of cities that this city will have an active connection to at the start of the game.")]
    public List<int> autoConnectedCities;
    [Tooltip("If >=0, the city's owner is changed to this player on level start.")]
    public int ownerID = -1;
}
