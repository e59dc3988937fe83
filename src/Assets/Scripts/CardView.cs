/*
 * A card in the in-game hand that follows the mouse while dragged. Each frame it eases its tint,
 * scale and lift toward targets set by its playability and highlight state. Dragging starts only
 * when the local player has enough action points. The static dragItem marks the one card being
 * dragged, and the drop slot reads it to find the card to apply.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TrueSync;

public class CardView : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler
{
    private Vector3 startPos;
    /// <summary>
    /// Shared by all card views, so at most one card counts as dragged at a time; it is null when
    /// none is.
    /// </summary>
    public static GameObject dragItem;

    public Image levelIcon;

    public Image rarityIcon;
    public Text energyNeedText;
    public Text cardNameText;
    public Text detailsText;
    public Card assignedCard;
    /// <summary>
    /// Set only by Initialize; until then the card counts as playable and Update does nothing.
    /// </summary>
    private bool ingame = false;

    public bool highlighted;

    public float targetY = 20f;
    public Image countDownShadow;

    private void Update()
    {
        if (!ingame)
            return;

        Image image = gameObject.GetComponent<Image>();
        if (image)
        {
            bool canBePlayed = CanBePlayed() || true;

            Color targetColor = canBePlayed ? Color.white : new Color(0.6f, 0.5f, 0.5f, 1.0f);
            image.color = Color.Lerp(image.color, targetColor, 0.05f * Utils.TimeScale);
        }

        // The dragged card is skipped so these easings do not fight the shrink applied in OnDrag.
        if (gameObject != dragItem)
        {
            Vector3 targetScale = CanBePlayed() ? new Vector3(1.3f, 1.3f, 1.3f) : new Vector3(1.1f, 1.1f, 1.1f);
            transform.localScale = Vector3.Slerp(transform.localScale, targetScale, 0.2f * Utils.TimeScale);

            Vector2 position = gameObject.GetComponent<RectTransform>().anchoredPosition;
            if (Mathf.Abs(position.y - targetY) > 0.01f)
            {
                // Eases toward 145 while highlighted and toward targetY otherwise, and stops once
                // within 0.01 of targetY.
                gameObject.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(position, new Vector2(position.x, highlighted ? 145f : targetY), 0.3f * Utils.TimeScale);
            }
        }
    }

    private bool CanBePlayed()
    {
        if (!ingame)
            return true;

        FP remainingCost = assignedCard.ActionPointCosts - InputController.instance.localPlayerController.player.ActionPoints;
        remainingCost = TSMath.Max(remainingCost, 0);
        // Fills the shadow by the share of the cost still missing. For example, cost 4 with 1
        // point leaves 3, giving 0.75; with 5 points the remainder clamps to 0.
        countDownShadow.fillAmount = (float)(remainingCost / assignedCard.ActionPointCosts);
        return assignedCard == null ? false : InputController.instance.localPlayerController.player.ActionPoints >= assignedCard.ActionPointCosts;
    }

    public void Initialize(Card card, Vector2 pos)
    {
        ingame = true;

        card.InitializeView(gameObject, energyNeedText, cardNameText, detailsText, true, true,
                            null, 0, null, levelIcon, rarityIcon);

        assignedCard = card;

        // Initial values
        highlighted = false;
        targetY = 25f;
        gameObject.GetComponent<RectTransform>().anchoredPosition = pos;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (CanBePlayed())
        {
            dragItem = gameObject;
            startPos = transform.position;
            InputController.instance.ActiveCard = assignedCard;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (gameObject == dragItem)
        {
            transform.position = Input.mousePosition;
            transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(0.5f, 0.5f, 0.5f), 0.2f * Utils.TimeScale);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (gameObject == dragItem)
        {
            // CardSlotView.OnDrop reads dragItem, so clearing it here must come after the drop is
            // handled.
            dragItem = null;
            InputController.instance.ActiveCard = null;

            transform.position = startPos;
            transform.localScale = new Vector3(1f, 1f, 1f);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        highlighted = !highlighted;
        targetY = highlighted ? 145 : 25;
    }
}
