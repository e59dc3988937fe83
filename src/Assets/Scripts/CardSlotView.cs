/*
 * Drop target for dragged hand cards. Unless the game is over, a drop with the mouse over a city
 * sends that card and city to the input controller; other drops are ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CardSlotView : MonoBehaviour, IDropHandler
{
    public void OnDrop(PointerEventData eventData)
    {
        if (GameStateManager.instance.gameOver)
            return;

        if (CardView.dragItem != null)
        {
            City city = InputController.instance.GetCityAtMouse();
            Card card = CardView.dragItem.GetComponent<CardView>().assignedCard;

            if (city != null)
            {
                InputController.instance.OnApplyCardInputGiven(city, card);

                return;
            }
        }
    }
}
