/*
 * Scores and performs an AI move that applies a production card to one of the AI's own cities.
 * CalculateActionValue rules out full, foreign, already producing or unaffordable cities. It then
 * starts from a base of 2 plus a counter value gathered by a breadth-first walk over connected
 * cities, scaled by free stack space and the city's production rate for the unit type.
 * ExecuteAction plays the card through the controller's command queue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TrueSync;
public class AiProductionAction : AiAction {

	private int cityID;
	private Production production;


	public AiProductionAction(City city, Production production){

		// Only the ID is kept; the city is looked up again from the map at each evaluation.
		this.cityID = city.LocationID;
		this.production = production;
	}

	public override void ExecuteAction(ActionsController playerController)
	{
		playerController.ApplyCardToProvince (production.CardTypeID, cityID);
	}

	protected override FP CalculateActionValue(ActionsController playerController)
	{
		City c = GameStateManager.GetMap ().GetCityByID (cityID);
		FP freeStack = c.Stack.GetMaxStackSize () - c.Stack.GetStackSize ();
		FP mult = 1;
		if (freeStack == 0) {
			// we don't like this
			return -10000;
		}
		if (freeStack < production.ProductionCount) {
			// For example 2 free slots for a production of 4 units halves the multiplier to 0.5.
			mult = mult * freeStack / production.ProductionCount;
		}
		if (c.OwnerID != playerController.PlayerID || c.Production != null) {
			return 0;
		}
		if (playerController.player.ActionPoints < production.ActionPointCosts) {
			return 0;
		}
		if (c.Production != null) {
			mult /= 2;
		}

		mult *= c.GetProductionRate(production.UnitClass.UnitTypeID);
		/* this is for taking into consideration counter-units
		 * because many units(but not all) can be spawned at once,
		 * this followes the idea of multiplying the counter value
		 * with the number of units.
		 */
		FP counterValue = 2; 
		counterValue += GetTotalUnitCounterValue (playerController, c);
		// Negative totals are divided rather than multiplied, so a smaller multiplier makes a bad
		// choice look worse: -4 with mult 0.5 gives -8.
		if (counterValue < 0) {
			counterValue /= mult;
		} else {
			counterValue *= mult; 
		}


		return counterValue;
	}

	private FP GetCityCounterValue(ActionsController playerController, City city, List<int> processedConnections){
		FP counter = 0;
		foreach (Connection con in city.Connections) {
			// The list is shared across the whole walk, so units on a connection between two
			// cities are counted once.
			if (processedConnections.Contains (con.ConnectionID)) {
				continue;
			} else {
				processedConnections.Add (con.ConnectionID);
			}
			foreach (Unit u in con.Units) {
				if (u.OwnerID != playerController.PlayerID) {
					counter += GetUnitCounterValue (u.UnitClass, production.UnitClass);
				}
			}
		}
		foreach (Unit u in city.Stack.Units) {
			if (u.OwnerID != playerController.PlayerID) {
				counter += GetUnitCounterValue (u.UnitClass, production.UnitClass);
			}
		}
		return counter;
	}

	private FP GetTotalUnitCounterValue(ActionsController playerController, City city){
		FP totalCounter = 0;
		Queue<City> processQueue = new Queue<City> ();
		Queue<int> weightQueue = new Queue<int> ();
		List<int> cityIDsProcessed = new List<int> ();
		List<int> processedConnections = new List<int> ();
		processQueue.Enqueue (city);
		weightQueue.Enqueue (1);
		while (processQueue.Count > 0) {
			City processedCity = processQueue.Dequeue ();
			int weight = weightQueue.Dequeue ();
			// A city can be enqueued more than once; breadth-first order means its first, smallest
			// weight is the one used.
			if (cityIDsProcessed.Contains (processedCity.LocationID)) {
				continue;
			}
			cityIDsProcessed.Add (processedCity.LocationID);
			// Weight is the walk depth plus one, giving the start city factor 1, its neighbours
			// 0.5 and the next ring 0.25.
			totalCounter += GetCityCounterValue (playerController, processedCity, processedConnections) * (1f / Mathf.Pow (2, (weight - 1)));
			foreach (City nextCity in processedCity.ConnectedCities) {
				if (!cityIDsProcessed.Contains (nextCity.LocationID)) {
					processQueue.Enqueue (nextCity);
					weightQueue.Enqueue (weight + 1);
				}
			}
		}
		Debug.Log ("counter value for unit " + this.production.UnitClass.Name +" in city " + city.name + " is: " + totalCounter);
		return totalCounter;
	}

}
