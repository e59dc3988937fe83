/*
 * Timed crafting job built on ScheduledEvent. Schedule registers the job with the recipe's
 * duration and sets a local notification. Completion grants one crafted card and shows the success
 * popup; cancellation refunds every ingredient. Resolve rebuilds an event from stored server data
 * and adds it to DataManager's scheduled events. Each path looks the recipe up in Mod by recipeID,
 * so that recipe must exist there.
 */
using System;
using UnityEngine;
using GameSparks.Core;

[Serializable]
public class CraftingEvent : ScheduledEvent
{
	private int recipeID;

	public CraftingEvent()
	{
	}

	public CraftingEvent(int recipeID)
	{
		this.recipeID = recipeID;
	}

	public int RecipeID
	{
		get{
			return recipeID;
		}
	}

	public override void Schedule()
	{
		int secs = Mod.Instance.GetCraftingRecipeByID (recipeID).seconds;
		// JSON shape that Resolve reads back as CraftingEventData; for example, recipe 3 gives
		// {"recipeID" : 3}.
		String eventData = "{\"recipeID\" : " + recipeID + "}";
		int eventType = ((int)GetEventType ());

		ScheduleInternal (eventType, eventData, secs);
		// The notification delay is in milliseconds, so a 90-second recipe gives 90000.
		NotificationController.Instance.SendNotification(2,"ic_stat_tank","Crafting Completed","You have finished upgrading your cards.",secs * 1000L);
	}

	public override void OnEventCompleted()
	{
		Debug.Log ("Crafting Completed");
		CraftingRecipe recipe = Mod.Instance.GetCraftingRecipeByID (recipeID);
		GameSparksManager.Instance.AddCardToInventory(recipe.craftedCardTypeID, 1);
		// The popup appears only when the main menu is loaded; the card is granted either way.
		if(MainMenu.instance != null)
		{
			MainMenu.instance.craftingSuccessPopup.Show (recipe);
		}
		base.OnEventCompleted();
	}

	public override void OnEventCancelled()
	{
		//Refund crafting ingredients
		CraftingRecipe recipe = Mod.Instance.GetCraftingRecipeByID (recipeID);
		foreach(CraftingIngredient ingredient in recipe.ingredients)
		{
			GameSparksManager.Instance.AddCardToInventory(ingredient.cardTypeID, ingredient.amount);
		}
		base.OnEventCancelled();
	}

	public override ScheduledEventType GetEventType ()
	{
		return ScheduledEventType.CraftingEvent;
	}

	public static void Resolve(ScheduledEventSetEntryData data)
	{
		CraftingEventData unpackedData = JsonUtility.FromJson<CraftingEventData> (data.eventData);
		CraftingEvent resolvedEvent = new CraftingEvent (unpackedData.recipeID);
		resolvedEvent.id = data.id;
		resolvedEvent.creationTime = data.creationTime;
		// The duration comes from the current recipe config, not from the stored event data.
		resolvedEvent.duration = Mod.Instance.GetCraftingRecipeByID (resolvedEvent.recipeID).seconds;
		DataManager.Instance.ScheduledEvents.Add (resolvedEvent);
	}
}
