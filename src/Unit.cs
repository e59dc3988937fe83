using System.Collections.Generic;
using TrueSync;
using UnityEngine;

//unit class as an actual object that can move. Should have id so server is the only one to create them.
public class Unit {
    private UnitClass unitClass;
    /// <summary>
    /// Health is a fraction of HitPoints; 1 means full.
    /// </summary>
    private FP health = FP.One;
    private FP movementProgress;
    private UnitView unitView;
    private int ownerID;
    private UnitStack target;
    private UnitStack stack;
    private UnitStack defenseTarget;
    private UnitStack movementTarget;
    private UnitStack attackTarget;
    private int level;
    /// <summary>
    /// The counter is shared by all units in this process, so ids start at 0 and depend on creation
    /// order.
    /// </summary>
    private static int lastID = -1;
    public int id;

    /// <summary>
    /// Creates a new unit.
    /// </summary>
    /// <param name="stack">The position of this unit.</param>
    /// <param name="target">where the unit is heading.</param>
    public Unit(UnitClass unitClass, int ownerID, UnitStack stack, UnitStack target, int level) {
        this.unitClass = unitClass;
        this.stack = stack;
        this.target = target;
        this.ownerID = ownerID;
        this.level = level;
        this.attackTarget = null;
        // Starts as the unit's own stack, so IsMoving stays false until UpdateTargets runs.
        this.movementTarget = stack;
        this.id = ++lastID;
    }

    public bool HasReachedTarget {
        get {
            return target == stack;
        }
    }
    
    /// <summary>
    /// Move the unit towards the target.
    /// </summary>
    /// <returns><c>true</c>, if unit has moved to a new stack, <c>false</c> otherwise.</returns>
    /// <param name="deltaTime">Delta time in lock-step time, i.e. this value is equal on all players' peers.</param>
    public bool Move(FP deltaTime) {
        if (HasReachedTarget) {
            return false;
        }
        if (IsInCity) {
            if (movementTarget.AddUnit(this)) {
                int connDir = Stack.Connection.GetDirection(Target.City);
                MovementProgress = -connDir;
                UpdateTargets();
                return true;
            }
        } else {
            MovementProgress += CalculateMovement(deltaTime);
            
            int connDir = Stack.Connection.GetDirection(Target.City);
            // Reached once progress is at least |connDir| with the same sign. Subtracting 2 *
            // connDir keeps any overshoot; with connDir 1, a progress of 1.1 becomes -0.9. If the
            // next stack refuses the unit, progress is held at connDir so the unit waits there.
            if (TSMath.Abs(MovementProgress) >= TSMath.Abs(connDir) && connDir*MovementProgress > FP.Zero) {
                if (movementTarget.AddUnit(this)) {
                    MovementProgress -= 2*connDir;
                    UpdateTargets();
                    return true;
                } else {
                    MovementProgress = connDir;
                    //no need to update targets (also can't), as the unit is waiting behind
                }
            }
        }
        // Defense target is cleared on every tick in which the unit did not change stack.
        defenseTarget = null;
        return false;
    }

    /// <summary>
    /// Calculates the movement, i.e. by how much the moveProgress should increase.
    /// This will be added up over time, and once enough movement is done, the Unit
    /// is moved to the next connection position or into the next city.
    /// </summary>
    /// <param name="deltaTime"></param>
    /// <returns></returns>
    private FP CalculateMovement(FP deltaTime) {
        int connDir = Stack.Connection.GetDirection(Target.City);
        // With connDir ±1, crossing from -1 to 1 takes 1/Speed time units.
        return deltaTime * connDir * UnitClass.Speed * 2;
    }

    public void UpdateTargets() {
        Stack.GetNextTargets(target, out movementTarget, out attackTarget, defenseTarget);
    }

    /// <returns>how much of the damage is left after the unit is killed if the unit dealt more damage than its remaining hitpoints.</returns>
    public FP Attack(FP deltaTime) {
        FP attackDamageLeft = Damage*deltaTime;
        if (attackTarget.HasUnits()) {
            foreach (Unit target in attackTarget.Units) {
                attackDamageLeft = AttackUnit(attackDamageLeft, target);
                if (attackDamageLeft <= 0) {
                    break;
                }
            }
        } else if (attackTarget.IsInCity) {
            City city = attackTarget.City;
            FP cityDamageLeft = city.ApplyDamage(attackDamageLeft, UnitClass.CityDamageModifier);
            if (city.CanBeConquered()) {
                city.ChangeOwner(OwnerID);
            }
            return cityDamageLeft;
        } else {
            Debug.LogWarning("Trying to attack an empty segment, should have moved there instead!");
                    
        }
        defenseTarget = null;
        return attackDamageLeft;
    }

    public FP AttackUnit(FP damage, Unit target) {
        FP modifier = DamageModifier(target.UnitClass.ClassID);
        return target.ApplyDamage(damage, modifier);
    }

    public UnitStack Target {
        get { return target; }
    }

    /// <summary>
    /// Null is ignored, so the previous target stays.
    /// </summary>
    public void AssignTarget(UnitStack newTarget) {
        if (newTarget != null) {
            target = newTarget;
        }
    }

    public void AssignDefenseTarget(UnitStack newTarget) {
        if (newTarget != null) {
            defenseTarget = newTarget;
        }
    }

    private FP Health {
        get { return health; }
        set { health = value; }
    }

    public UnitClass UnitClass {
        get { return unitClass; }
    }

    public UnitType UnitType
    {
        get { return unitClass.UnitType; }
    }

    public FP Damage {
        get { return unitClass.Damage * LevelModifier;  }
    }

    public FP DamageModifier(int targetUnitClassID) {
        return unitClass.GetDamageModifier(targetUnitClassID);
    }

    public FP Size {
        get { return unitClass.Size; }
    }

    public FP Speed {
        get { return unitClass.Speed; }
    }

    public FP HitPoints {
        get { return unitClass.Hitpoints*LevelModifier; }
    }

    private FP LevelModifier {
        get {
            FP modifier = FP.One;
            // Gives 1.1^(level - 1): level 3 gives 1.21, and level 1 or below gives 1.
            for (int i = 1; i < level; i++) {
                modifier *= 1.1f;
            }
            return modifier;
        }
    }

    public FP CurrentHitPoints {
        get { return HitPoints * Health; }
    }

    public bool Alive {
        get { return health > 0; }
    }

    /// <summary>
    /// The modifier scales incoming damage. Overflow is divided back by the modifier, so the
    /// returned leftover is in unmodified units for the next target. For example, 10 damage at
    /// modifier 2 against 5 hit points returns (20 - 5) / 2 = 7.5.
    /// </summary>
    public FP ApplyDamage(FP damage, FP modifier) {
        FP newDamage = modifier * damage;
        if (newDamage > CurrentHitPoints) {
            FP damageLeft = (newDamage - CurrentHitPoints) / modifier;
            health = 0;
            return damageLeft;
        } else {
            health -= newDamage / HitPoints;
            return 0;
        }
    }

    public UnitStack AttackTarget {
        get { return attackTarget; }
    }

    public UnitStack MovementTarget {
        get { return movementTarget; }
    }

    public FP MovementProgress {
        get { return movementProgress; }
        set { movementProgress = value; }
    }

    public UnitView UnitView {
        get { return unitView; }
        set { unitView = value; }
    }

    public UnitStack Stack {
        get { return stack; }
        set { stack = value; }
    }

    public int OwnerID {
        get { return ownerID; }
    }

    public bool IsInCity {
        get { return Stack.IsInCity; }
    }

    public bool IsOnConnection {
        get { return Stack.IsOnConnection; }
    }

    public bool IsAttacking {
        get { return attackTarget != null; }
    }

    public bool IsMoving {
        get {
            // Compares positions, not stack references.
            return MovementTarget != null && movementTarget.Position != stack.Position;
        }
    }

    public int Level {
        get { return level; }
    }
}
