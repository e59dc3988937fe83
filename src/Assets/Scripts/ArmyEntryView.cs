/*
 * Shows one card entry of a deck list with its amount, filled in by the card's InitializeView, and
 * forwards its remove and info buttons to the main menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArmyEntryView : MonoBehaviour
{
    public Text energyNeedText;

    public Image levelIcon;

    public Text cardNameText;

    public Text stackText;

    public Card assignedCard;

    public Text amountText;

    public Image image;

    public int amount = 0;

    public Image rarityIcon;

    public void Initialize(Card card, int amount)
    {
        this.amount = amount;
        card.InitializeView(gameObject, energyNeedText, cardNameText, stackText, false, false,
                            amountText, this.amount, image, levelIcon, rarityIcon);

        assignedCard = card;
    }

    /// <summary>
    /// Both button handlers pass assignedCard, so Initialize must have run before either is
    /// clicked.
    /// </summary>
    public void OnRemoveButtonClicked()
    {
        MainMenu.instance.deckManagementPanel.OnRemoveCardButtonClicked(assignedCard);
    }

    public void OnOpenCardInfoPopup()
    {
        MainMenu.instance.cardInfoPopup.Init(assignedCard);
    }
}
