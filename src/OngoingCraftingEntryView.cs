/*
 * Shows one running crafting job: Init resolves the job's recipe to the card it makes and displays
 * that card. On every GUI pass, OnGUI then refreshes the countdown and the progress bar.
 * Cancelling is sent to the server and is not applied here.
 */
using UnityEngine;
using UnityEngine.UI;

public class OngoingCraftingEntryView : MonoBehaviour {

    public CardViewManagement cardView;
    public Image progress;
    public Text nameText;
    public Text TimeLeft;

    private CraftingEvent craftingEvent;

    public void Init(CraftingEvent craftingEvent) {
        // Recipe ID → recipe → crafted card type ID → card, all looked up in Mod.
        Card card = Mod.Instance.GetCardByID(Mod.Instance.GetCraftingRecipeByID(craftingEvent.RecipeID).craftedCardTypeID);
        nameText.text = card.PopupTitle;
        this.craftingEvent = craftingEvent;
        cardView.Initialize(card, 1);
    }

    public void OnCancelButtonClicked() {
        //cancel done on the server
        if (!craftingEvent.waitingForServer) {
            GameSparksManager.Instance.CancelScheduledEvent(craftingEvent.id);
        }
    }

    public void OnSpeedupButtonClicked() {
        Debug.Log("Not Yet Implemented");
    }

    public void OnGUI() {
        if (craftingEvent != null && craftingEvent.RemainingTime >= 0) {
            var t = System.TimeSpan.FromSeconds(craftingEvent.RemainingTime);
            TimeLeft.text = Utils.GetFormettedTimeSpan(t);
            // Fill is elapsed time as a share of the duration, clamped to 0–1; e.g. 30 of 120
            // seconds left gives 0.75.
            float fill = 1 - ((float)craftingEvent.RemainingTime) / ((float)craftingEvent.duration);
            progress.fillAmount = Mathf.Min(Mathf.Max(fill, 0), 1);
        }
    }

}
