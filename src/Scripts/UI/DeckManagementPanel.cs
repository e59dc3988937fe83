using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DeckManagementPanel : MainMenu.MainViewPanel
{
    /// <summary>
    /// Panel containing all cards. The cards are generated here.
    /// </summary>
    public GameObject allCardsContainer;

    /// <summary>
    /// Panel containing the cards being placed in the deck
    /// </summary>
    public GameObject deckContainer;

    /// <summary>
    /// card prefab to create clone in all cards container
    /// </summary>
    public GameObject cardPrefab;

    /// <summary>
    /// card prefab to create deck entry in army container
    /// </summary>
    public GameObject armyCardPrefab;

    public GameObject autofillWarningPopup;

    /// <summary>
    /// Text to show current deck size;
    /// </summary>
    public Text deckSize;

    /// <summary>
    /// List of card views to enable unique IDs
    /// </summary>
    List<CardViewManagement> cardViews;

    /// <summary>
    /// Reference to toggle for units
    /// </summary>
    public GameObject unitsToggle;

    /// <summary>
    /// Reference to toggle for buildings
    /// </summary>
    public GameObject buildingsToggle;

    /// <summary>
    /// Reference to toggle for special attacks
    /// </summary>
    public GameObject specialAttackToggle;

    /// <summary>
    /// Reference to toggle for resources
    /// </summary>
    public GameObject resourcesToggle;

    /// <summary>
    /// Status of the units toggle
    /// </summary>
    bool isUnitsOn;

    /// <summary>
    /// Status of the buildings toggle
    /// </summary>
    bool isBuildingsOn;

    /// <summary>
    /// Status of the special attacks toggle
    /// </summary>
    bool isSpecialAttacksOn;

    /// <summary>
    /// Status of the resources toggle
    /// </summary>
    bool isResourcesOn;

    /// <summary>
    /// flag to mark if rewdraw needs to be requested when
    /// refreshing of the inventory data finishes
    /// </summary>
    private bool refreshRequested;

    void Start()
    {

    }

    private float widthRatio;

    private float heightRatio;

    void Update()
    {
        //check if we should refresh layout
        if (!DataManager.Instance.PlayerInventoryData.WaitingForResponse &&
            DataManager.Instance.PlayerInventoryData.Dirty &&
            GameSparksManager.Instance.pendingAddCardActionsCount == 0)
        {
            Init();
        }

        if (widthRatio != (float)Screen.width / (float)(Screen.width + Screen.height) ||
                          heightRatio != (float)Screen.height / (float)(Screen.width + Screen.height))
        {
            widthRatio = (float)Screen.width / (float)(Screen.width + Screen.height);
            heightRatio = (float)Screen.height / (float)(Screen.width + Screen.height);

            //adjust the UI panel to fit the 16:9 screen if not exceed it
            float targetWidth = 0.64f;
            float targetHeight = 0.36f;

            allCardsContainer.GetComponentInParent<ScrollRect>().gameObject.transform.parent.localScale =
                new Vector3(widthRatio / targetWidth, heightRatio / targetHeight, 1.0f);
            deckContainer.GetComponentInParent<ScrollRect>().gameObject.transform.parent.localScale =
                new Vector3(widthRatio / targetWidth, heightRatio / targetHeight, 1.0f);
        }

    }

    public void OnResetButtonClicked()
    {
        Mod.Instance.ResetStoredDeck();
        Redraw();
    }

    public void OnOpenCraftingPanelButtonClicked()
    {
        MainMenu.instance.SelectPanelView(MainMenu.MainViews.CRAFTING);
    }

    public void OnUnitsToggled(bool value)
    {
        isUnitsOn = unitsToggle.GetComponent<Toggle>().isOn;
        Redraw();
    }

    public void OnBuildingsToggled(bool value)
    {
        isBuildingsOn = buildingsToggle.GetComponent<Toggle>().isOn;
        Redraw();
    }

    public void OnSpecialAttacksToggled(bool value)
    {
        isSpecialAttacksOn = specialAttackToggle.GetComponent<Toggle>().isOn;
        Redraw();
    }

    public void OnResourcesToggled(bool value)
    {
        isResourcesOn = resourcesToggle.GetComponent<Toggle>().isOn;
        Redraw();
    }

    /// <summary>
    /// Tries to redraws the panel. If data is not available a data request
    /// gets sent and the drawing is postponed until a new UI tick.
    /// </summary>
    public void Redraw()
    {
        if (DataManager.Instance.PlayerInventoryData.Data == null)
        {
            Init();
            return;
        }

        RedrawAllCardsContainer();
        RedrawDeckContainer();
    }

    /// <summary>
    /// Redraws the container showing all available cards in the player's inventory
    /// </summary>
    public void RedrawAllCardsContainer()
    {
        //delete old cards
        var children = new List<GameObject>();
        foreach (Transform child in allCardsContainer.transform) children.Add(child.gameObject);
        children.ForEach(child => Destroy(child));

        List<Card> allCards = null;
        if (isUnitsOn == false &&
            isBuildingsOn == false &&
            isSpecialAttacksOn == false &&
            isResourcesOn == false)
        {
            //show all cards
            allCards = Mod.Instance.GetAllCardsFiltered(true, true, true, true);
        }

        else
        {
            allCards = Mod.Instance.GetAllCardsFiltered(isUnitsOn, isBuildingsOn, isSpecialAttacksOn, isResourcesOn);
        }

        //sort card list
        if (allCards.Count > 0)
        {
            allCards.Sort();
        }

        cardViews = new List<CardViewManagement>();

        List<GameObject> cardsToBeShown = new List<GameObject>();
        List<GameObject> cardsToBeHidden = new List<GameObject>();

        foreach (Card card in allCards)
        {
            int amountOwned = DataManager.Instance.PlayerInventoryData.Data.GetInventoryAmount(card.CardTypeID);

            GameObject newCard = Instantiate(cardPrefab);

            if (amountOwned == 0)
            {
                //no cards available
                cardsToBeHidden.Add(newCard);
            }

            else
            {
                //cards available
                cardsToBeShown.Add(newCard);
            }

            CardViewManagement cvm = newCard.GetComponent<CardViewManagement>();

            int amountInDeck = DeckManager.Instance.GetAmountInDeck(card.CardTypeID);

            amountInDeck = DeckManager.Instance.SanitizeDeckAmount(amountOwned, amountInDeck, card);

            cvm.Initialize(card, amountOwned - amountInDeck);

            cardViews.Add(cvm);
        }

        foreach (var card in cardsToBeShown)
        {
            card.transform.SetParent(allCardsContainer.gameObject.transform, false);
        }

        foreach (var card in cardsToBeHidden)
        {
            card.transform.SetParent(allCardsContainer.gameObject.transform, false);
        }

        int rowCount = Mathf.CeilToInt(allCards.Count / 4.0f);

        float size = rowCount * 375.0f + 20;
        allCardsContainer.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size);
    }

    /// <summary>
    /// Redraws the container holding the cards currently placed in the deck
    /// </summary>
    public void RedrawDeckContainer()
    {
        List<Card> storedCards = Mod.Instance.StoredDeck;

        deckSize.text = storedCards.Count + " / 20";

        var amountsPerCardTypeInDeck = DeckManager.Instance.GetCardCountsInDeck();

        //delete old cards
        var children = new List<GameObject>();
        foreach (Transform child in deckContainer.transform) children.Add(child.gameObject);
        children.ForEach(child => Destroy(child));

        int activeCardCount = 0;

        List<KeyValuePair<int, int>> amountPerCardTypeList = new List<KeyValuePair<int, int>>();

        foreach (KeyValuePair<int, int> pair in amountsPerCardTypeInDeck)
        {
            amountPerCardTypeList.Add(pair);
        }
        
        if (amountPerCardTypeList.Count > 0)
        {
            //sort card list
            amountPerCardTypeList.Sort((pair1, pair2) =>
            {
                Card card1 = Mod.Instance.GetCardByID(pair1.Key);
                Card card2 = Mod.Instance.GetCardByID(pair2.Key);
                return card1.CompareTo(card2);
            });
        }

        foreach (var pair in amountPerCardTypeList)
        {
            Card card = Mod.Instance.GetCardByID(pair.Key);
            int amount = pair.Value;

            GameObject newEntry = Instantiate(armyCardPrefab);

            newEntry.transform.SetParent(deckContainer.gameObject.transform, false);

            //initialize card entry
            ArmyEntryView view = newEntry.GetComponent<ArmyEntryView>();
            view.Initialize(card, amount);

            activeCardCount++;
        }

        //adjust panel height to fit all cards
        int rowCount = Mathf.CeilToInt(activeCardCount / 3.0f);

        //calculate size of scroll view depending of shown elements, 355 height of one entry
        int size = rowCount * 355 + 10;

        deckContainer.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size);


    }

    public void Init()
    {
        //first request the inventory data then wait until its fetch to redraw the panel
        DataManager.Instance.PlayerInventoryData.RequestData(DeckManager.Instance.OnInventoryFetched);
    }

    /// <summary>
    /// Called when the player issues an add card action via UI
    /// </summary>
    /// <param name="c"></param>
    public void OnCardButtonClicked(Card c)
    {
        DeckManager.Instance.AddToDeck(c);
        Redraw();
    }

    /// <summary>
    /// Called when the player issues a remove card action via UI
    /// </summary>
    /// <param name="c"></param>
    public void OnRemoveCardButtonClicked(Card c)
    {
        DeckManager.Instance.RemoveFromDeck(c);
        Redraw();
    }

    public void OnAutoFillRequested()
    {
        DeckManager.Instance.AutoFillStoredDeck();
        Redraw();
    }

    public override void OnViewShown()
    {
        Redraw();
    }

    public override bool OnViewHidden()
    {
        if (DeckManager.Instance.IsAutoFillNeeded())
        {
            if (autofillWarningPopup.activeInHierarchy == false)
            {
                autofillWarningPopup.SetActive(true);
            }
            return false;
        }


        return true;
    }
}
