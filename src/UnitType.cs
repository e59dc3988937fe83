using TrueSync;
using UnityEngine;

/// <summary>
/// Unit type, e.g. infantry or vehicles. Unit classes belong to a type; city upgrades raise the production of a type.
/// </summary>
[System.Serializable]
public class UnitType {

    [SerializeField]
    private int typeID;

    [SerializeField]
    [Tooltip("Room a unit of this type takes in a stack")]
    private FP size;

    public int TypeID {
        get { return typeID; }
    }

    public FP Size {
        get { return size; }
    }
}
