/*
 * Keeps the on-screen hand in step with the local player's hand on every synced update. It
 * creates, reuses or rebuilds card views by index, and shows the energy bar only while at least
 * one card view exists.
 */
using System.Collections.Generic;
using UnityEngine;
using TrueSync;


public class CardContainerView : TrueSyncBehaviour
{
    public GameObject cardPrefab;

    public List<CardView> cardViews;

    public override void OnSyncedStart()
    {
        base.OnSyncedStart();
    }

    public override void OnSyncedUpdate()
    {
        Player player = InputController.instance.localPlayerController.player;
        UpdateCards(player.Hand);
    }

    private void UpdateCards(List<Card> cards)
    {
        if (cardViews == null)
        {
            cardViews = new List<CardView>();
        }
        else if (cardViews.Count > cards.Count)
        {
            while (cardViews.Count > 0)
            {
                Destroy(cardViews[0].gameObject);
                cardViews.RemoveAt(0);
            }
        }

        for (int i = 0; i < cards.Count; ++i)
        {
            Card card = cards[i];

            if (i >= cardViews.Count)
            {
                GameObject cardObj = Instantiate(cardPrefab);
                cardObj.transform.SetParent(gameObject.transform, false);
                CardView cardView = cardObj.GetComponent<CardView>();

                // Cards are laid out left to right 202.8 units apart starting at x 112; for
                // example, index 2 sits at x 517.6, y -300.
                cardView.Initialize(card, new Vector2(202.8f * i + 112.0f, -300.0f));
                cardViews.Add(cardView);
            }
            else
            {
                CardView cardView = cardViews[i];

                // An existing view is re-initialized only when the card type at its index changed;
                // cards of the same type keep their view.
                if (cardView.assignedCard.CardTypeID != card.CardTypeID)
                {
                    cardView.Initialize(card, new Vector2(202.8f * i + 112.0f, -300.0f));
                }
            }
        }

        EnergyBarView.instance.gameObject.SetActive(cardViews.Count > 0);
    }

    private void Update()
    {
    }
}
