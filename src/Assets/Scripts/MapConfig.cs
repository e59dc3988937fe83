/*
 * Serializable settings for one map, including AI and city configs, an optional tutorial, and a
 * scripted deck whose card IDs are turned into cards on each read.
 */
using System.Collections.Generic;
using UnityEngine;
using TrueSync;

[System.Serializable]
public class MapConfig
{
    [System.Serializable]
    public class PlayerHandConfig
    {
        public int index;

        public int cardTypeID;
    }

    public static int DEFAULT_MATCH_DURATION = 300;

    [Tooltip("Duration of the map (0 for unlimited)")]
    public int mapTime = DEFAULT_MATCH_DURATION;

    public string mapName;

    public string mapDescription;

    public MapView mapObject;

    public List<AiConfig> aiConfigs;
    public List<CityConfig> cityConfigs;

    [SerializeField, Tooltip("The player's deck for the tutorial. Cards will be drawn in the order defined.")]
    private List<int> playerDeck;

    [SerializeField, Tooltip("camera's focal distance for this map default is 2.8")]
    private float focalDistance;

    [SerializeField]
    private TutorialConfig tutorialConfig;

    public List<Card> PlayerDeck
    {
        get
        {
            // Builds a new list on every read in the order of the IDs, so duplicate IDs give
            // repeated cards.
            List<Card> result = new List<Card>();
            foreach (int id in playerDeck)
            {
                result.Add(Mod.Instance.GetCardByID(id));
            }

            return result;
        }
    }

    public float FocalDistance
    {
        get
        {
            // A zero or negative focal distance is replaced by 2.8 and stored, so later reads skip
            // the check.
            if (focalDistance <= 0.0f)
                focalDistance = 2.8f;

            return focalDistance;
        }
    }

    /// <summary>
    /// Only whether the tutorial config is set decides if the map counts as a tutorial.
    /// </summary>
    public bool IsTutorialMap => tutorialConfig != null;

    public TutorialConfig TutorialConfig => tutorialConfig;
}
