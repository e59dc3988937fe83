/*
 * A unit stack at index segmentID along a connection. It finds enemy stacks at the neighbouring
 * indices and picks where its units move, or whom they attack, on the way to a target city.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Segment : UnitStack
{
    private int segmentID;

    public Segment(Connection con, int segmentID, Vector3 position) : base(con, position)
    {
        this.segmentID = segmentID;
    }

    public override List<UnitStack> GetEnemyUnitsAround()
    {
        List<UnitStack> result = new List<UnitStack>();

        UnitStack otherStack = Connection.GetUnitStack(segmentID - 1);
        if (IsEnemiesWith(otherStack))
        {
            result.Add(otherStack);
        }

        otherStack = Connection.GetUnitStack(segmentID + 1);
        if (IsEnemiesWith(otherStack))
        {
            result.Add(otherStack);
        }

        return result;
    }

    public override void GetNextTargets(UnitStack target, out UnitStack movementTarget, out UnitStack attackTarget, UnitStack defenseTarget = null)
    {
        attackTarget = null;
        // By default the stack stays put and attacks nothing, which is what every warning case
        // below returns.
        movementTarget = this;

        if (!IsOnConnection)
        {
            Debug.LogWarning("Segment stack is not on a connection!");
            return;
        }

        if (target == null)
        {
            Debug.LogWarning("A unit has an invalid target (null)!");
            return;
        }

        if (!target.IsInCity)
        {
            Debug.LogWarning("A unit has an invalid target (not a city)!");
            return;
        }

        City targetCity = target.City;

        int direction = Connection.GetDirection(targetCity);
        if (direction == 0)
        {
            Debug.LogWarning("A unit has a target that cannot be reached from its current position!");
            return;
        }


        // Direction is the step toward the target city; for example, segment 3 heading -1 looks
        // ahead at 2 and behind at 4.
        int nextStackID = segmentID + direction;
        int oppositeStackID = segmentID - direction;

        UnitStack nextStack = Connection.GetUnitStack(nextStackID);
        UnitStack oppositeStack = Connection.GetUnitStack(oppositeStackID);

        // An enemy ahead is attacked first and stops movement. An enemy behind is fought only when
        // the stack ahead is full; otherwise the units move on.
        if (IsEnemiesWith(nextStack))
        {
            attackTarget = nextStack;
            movementTarget = null;
        }
        else if (IsEnemiesWith(oppositeStack) && nextStack.IsFull()) // we only attack the opponent behind us if our stack would be full
        {
            attackTarget = oppositeStack;
            movementTarget = null;
        }
        else
        {
            movementTarget = nextStack;
            attackTarget = null;
        }
    }
}
