using System.Collections.Generic;
using TrueSync;

public class AiConnectionAction : AiAction {
    private int startCityID;
    private int targetCityID;

    public AiConnectionAction(City cityA, City cityB)
        : this(cityA.LocationID, cityB.LocationID) {
    }

    public AiConnectionAction(int startCityID, int targetCityID) {
        this.startCityID = startCityID;
        this.targetCityID = targetCityID;
    }

    public override void ExecuteAction(ActionsController playerController) {
        playerController.EstablishConnection(this.startCityID, this.targetCityID);
    }

    /// <summary>
    /// Returns 0 for moves that should not be taken. These actions stay in the list and can still
    /// be picked when they fall inside the difficulty window.
    /// </summary>
    protected override FP CalculateActionValue(ActionsController playerController) {
        int ownPlayerId = playerController.player.PlayerID;
        GameMap map = GameStateManager.GetMap();

        City startCity = map.GetCityByID(this.startCityID);
        City targetCity = map.GetCityByID(this.targetCityID);

        // Cannot send units that do not exist...
        if (startCity.OwnerID != ownPlayerId) {
            return 0;
        }

        // Do not send units if the connection is already active
        if (startCity.HasActiveConnectionToCity(this.targetCityID)) {
            return 0;
        }

        List<Unit> enemyUnits = new List<Unit>();
        List<Unit> ownUnits = new List<Unit>();

        List<Unit> unitsOnField = new List<Unit>();
        unitsOnField.AddRange(startCity.Stack.Units);
        unitsOnField.AddRange(targetCity.Stack.Units);
        // Units already travelling on this connection count toward the matchup as well.
        unitsOnField.AddRange(startCity.GetConnectionToCity(targetCity.LocationID).Units);

        foreach (Unit unit in unitsOnField) {
            if (unit.OwnerID == ownPlayerId) {
                ownUnits.Add(unit);
            } else {
                // Every unit not owned by this player counts as an enemy.
                enemyUnits.Add(unit);
            }
        }

        FP unitCounterValue = 0;
        // Sums the matchup over every own and enemy pair, so larger armies weigh more.
        foreach (Unit ownUnit in ownUnits) {
            foreach (Unit enemyUnit in enemyUnits) {
                unitCounterValue += GetUnitCounterValue(enemyUnit.UnitClass, ownUnit.UnitClass);
            }
        }

        // Do not send units if they are bad against the enemy!
        if (unitCounterValue < 0) {
            return 0;
        }

        // If the enemy is undefended and we are attacking a civ city, this is a nice thing.
        if (enemyUnits.Count == 0 && ownUnits.Count > 0 && targetCity.OwnerID != ownPlayerId) {
            // Replaces the counter value. With no enemies, the pairwise sum is always 0 here.
            unitCounterValue = 20;
        }

        FP value = 0;
        value += unitCounterValue;

        // Attacking is good
        if (targetCity.OwnerID != ownPlayerId) {
            value += 1;
        }

        // Sending units out of a full stack is good
        if (startCity.Stack.GetStackSize() == startCity.Stack.GetMaxStackSize()) {
            // For example, a full stack attacking an undefended foreign city scores 20 + 1 + 10 =
            // 31.
            value += 10;
        }

        return value;
    }

    public int StartCityID {
        get {
            return startCityID;
        }

        set {
            startCityID = value;
        }
    }

    public int TargetCityID {
        get {
            return targetCityID;
        }

        set {
            targetCityID = value;
        }
    }
}
