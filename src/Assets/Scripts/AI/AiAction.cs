/*
 * Base for scored AI moves: each action caches a score from the controller's state so a list of
 * actions can be sorted best first. Subclasses supply ExecuteAction and may override the scoring,
 * which defaults to 1.
 */
using TrueSync;
using System;

[Serializable]
public abstract class AiAction : IComparable<AiAction> {
    protected FP actionValue;

    public abstract void ExecuteAction(ActionsController playerController);


    public void UpdateActionValue(ActionsController playerController) {
        this.actionValue = CalculateActionValue(playerController);
    }

    protected virtual FP CalculateActionValue(ActionsController playerController) {
        return 1;
    }

    public FP ActionValue {
        get {
            return actionValue;
        }
    }

    /// <summary>
    /// Returns the sign of other minus this, so Sort puts higher scores first. For example, scores
    /// 3 and 5 give +1, which places the 5 ahead.
    /// </summary>
    public int CompareTo(AiAction other) {
        FP diff = other.ActionValue - ActionValue;
        return TSMath.Sign(diff);
    }

    /// <summary>
    /// Own survival time under enemy damage per second, minus the enemy's survival time. For
    /// example, 100 HP against 10 DPS is 10 s and 50 HP against 10 DPS is 5 s, giving 5.
    /// </summary>
    protected FP GetUnitCounterValue(UnitClass enemyUC, UnitClass ownUC) {
        FP enemyDmgModifier = enemyUC.GetDamageModifier(ownUC.ClassID);
        FP ownDmgModifier = ownUC.GetDamageModifier(enemyUC.ClassID);

        FP enemyDamagePerSecond = enemyUC.Damage * enemyDmgModifier * enemyUC.AttackSpeed;
        FP ownDamagePerSecond = ownUC.Damage * ownDmgModifier * ownUC.AttackSpeed;

        FP ownSurvival = ownUC.Hitpoints / enemyDamagePerSecond;
        FP enemySurvival = enemyUC.Hitpoints / ownDamagePerSecond;

        return ownSurvival - enemySurvival;
    }
}
