/*
 * Fills a profile view from PlayerProfileData. It rebuilds the stats list: one entry per unit
 * class with kill and death counts, plus entries for cities captured and lost. It then sizes the
 * container to fit, sets level, progress and victory points through Mod, and shows the most used
 * card.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class ProfilePanel : MonoBehaviour
{
    public Text playerName;

    public Text victoryPoints;

    public Text levelNow;

    public Text levelNext;

    public Image levelProgress;

    public RectTransform statsEntryContainer;

    public GameObject unitStatEntryPrefab;

    public GameObject textStatEntryPrefab;

    public CardViewManagement mostPlayedCardView;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Initialize(PlayerProfileData data)
    {
        playerName.text = data.details.displayName;

        //remove old entries
        var children = new List<GameObject>();
        // The old entries are collected first and then destroyed, since destroying while
        // enumerating the container's children would change what is being iterated.
        foreach (RectTransform child in statsEntryContainer) children.Add(child.gameObject);
        children.ForEach(child => GameObject.Destroy(child));

        //create unit death and kill entries
        foreach (var unitClass in Mod.Instance.UnitClasses)
        {
            // A unit class with no matching entry shows 0 kills and 0 deaths.
            int playerKills = 0;
            int playerDeaths = 0;

            var kills = data.details.accountData.killCounts;
            var deaths = data.details.accountData.deathCounts;

            for (int i = 0; i < kills.Length; i++)
            {
                if (kills[i].unitID == unitClass.ClassID)
                {
                    // If several entries share a unit ID, the last one in the array wins.
                    playerKills = kills[i].amount;
                }
            }

            for (int i = 0; i < deaths.Length; i++)
            {
                if (deaths[i].unitID == unitClass.ClassID)
                {
                    playerDeaths = deaths[i].amount;
                }
            }

            GameObject newEntry = Instantiate(unitStatEntryPrefab);
            newEntry.GetComponent<UnitStatEntry>().Initialize(unitClass, playerKills, playerDeaths);

            newEntry.GetComponent<RectTransform>().SetParent(statsEntryContainer, false);
        }

        //create cities capture entry
        GameObject capture = Instantiate(textStatEntryPrefab);
        capture.GetComponent<TextStatEntry>().Initialize("Cities Captured", data.details.accountData.citiesCaptured + string.Empty);

        capture.GetComponent<RectTransform>().SetParent(statsEntryContainer, false);


        //create cities lost entry
        GameObject lost = Instantiate(textStatEntryPrefab);
        lost.GetComponent<TextStatEntry>().Initialize("Cities Lost", data.details.accountData.citiesLost + string.Empty);

        lost.GetComponent<RectTransform>().SetParent(statsEntryContainer, false);

        //adjust size of entry container
        int rowCount = Mathf.CeilToInt(Mod.Instance.UnitClasses.Count) + 2; //+2 for cities captured and lost
        // Each row is 120 high plus a 10 margin; with 5 unit classes, 7 rows give 7 * 120 + 10 =
        // 850.
        float size = rowCount * 120 + 10;
        statsEntryContainer.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size);

        //set level and vp
        levelNow.text = Mod.Instance.GetCurrentLevel(data.details.accountData.victoryPoints) + string.Empty;
        levelNext.text = Mod.Instance.GetNextLevel(data.details.accountData.victoryPoints) + string.Empty;
        levelProgress.fillAmount = Mod.Instance.GetLevelProgress(data.details.accountData.victoryPoints);
        victoryPoints.text = data.details.accountData.victoryPoints + " / " + Mod.Instance.GetNextLevelRequirement(data.details.accountData.victoryPoints);

        //set most played card
        CardUsageData[] uses = data.details.accountData.cardUsages;

        // With no usage records the card view is hidden rather than left showing an earlier card.
        if (uses.Length == 0)
        {
            mostPlayedCardView.gameObject.SetActive(false);
        }
        else
        {
            mostPlayedCardView.gameObject.SetActive(true);

            //find most used card
            int mostUsedCard = -1;
            int mostUses = 0;

            for (int i = 0; i < uses.Length; i++)
            {
                // Using >= makes a tie go to the later entry; e.g. amounts 4, 7, 7 pick the third
                // card.
                if (uses[i].amount >= mostUses)
                {
                    mostUsedCard = uses[i].cardID;
                    mostUses = uses[i].amount;
                }
            }

            // The second argument is 0 here, where the deck panel passes an owned-minus-in-deck
            // amount.
            mostPlayedCardView.Initialize(Mod.Instance.GetCardByID(mostUsedCard), 0);
        }
    }

}
