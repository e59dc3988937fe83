/*
 * Fills one card tile of the menu's deck and crafting screens. One entry point shows a crafting
 * recipe's result with its ingredient count. The other shows a card with an amount and a use
 * button, which is locked when none are available or the stored deck is full.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CardViewManagement : MonoBehaviour
{
    public Text energyNeedText;

    public Image levelIcon;

    public Text cardNameText;

    public Text detailsText;

    public Text amountText;

    [Tooltip("Value: Number of incrediences availble / needed")]
    public Text availableText;

    public Card assignedCard;
    public Button useButton;

    public CraftingRecipe recipe;

    public bool usePopupName;

    public Image rarityIcon;

    /* This method is only called to determine the amount of possible crafts for a
     * given recipe. This amount is crafted by the input order in the hierarchy*/
    public void Initialize(CraftingRecipe recipe)
    {
        Card card = Mod.Instance.GetCardByID(recipe.craftedCardTypeID);

        this.recipe = recipe;
        Initialize(card, 1);

        int need = this.recipe.NeededIngrediences();
        int available = this.recipe.AvailableIngrediences();
        Image image = GetComponent<Image>();
        if (image)
        {
            // Greys the tile and turns the count red when ingredients are short; for example, 2 of
            // 3 shows "2 / 3" in red.
            Color targetColor = need <= available ? Color.white : new Color(0.6f, 0.5f, 0.5f, 1.0f);

            image.color = targetColor;
        }

        if (availableText)
        {
            availableText.text = available + " / " + need;

            availableText.color = need <= available ? Color.black : Color.red;
        }
    }

    public void Initialize(Card card, int amount)
    {
        assignedCard = card;
        card.InitializeView(gameObject, energyNeedText, cardNameText, detailsText, false, false,
                            amountText, amount, null, levelIcon, rarityIcon);

        // Runs after InitializeView so the popup title replaces the name that call wrote.
        if (usePopupName)
        {
            cardNameText.text = card.PopupTitle;
        }

        if (useButton != null)
            if (amount == 0 || Mod.Instance.StoredDeck != null && Mod.Instance.StoredDeck.Count == 20)
            {
                useButton.interactable = false;
                // With the button locked, the tile is greyed only when the inventory holds none of
                // this card, not when the deck is merely full.
                if (DataManager.Instance.PlayerInventoryData.Data.GetInventoryAmount(card.CardTypeID) <= 0)
                {
                    GetComponent<Image>().color = new Color(0.6f, 0.5f, 0.5f, 1.0f);
                }
            }
    }

    /* The delegate function for the "use" button */

    public void OnUseButtonClicked()
    {
        MainMenu.instance.deckManagementPanel.OnCardButtonClicked(assignedCard);
    }

    public void OnOpenCardInfoPopup()
    {
        MainMenu.instance.cardInfoPopup.Init(assignedCard);
    }
}
