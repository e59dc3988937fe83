/*
 * Holds the serialized stats of one unit class, plus getters that derive values from them. Damage
 * multiplies base damage by attack speed and by Mod's global damage modifier. GetDamageModifier
 * turns the serialized modifier list into a dictionary on its first call, and any class not listed
 * gets 1. CityDamageModifier also falls back to 1 when unset. UnitType and Size are looked up in
 * Mod by the type ID on each access.
 */
using TrueSync;
using UnityEngine;
using System.Collections.Generic;
using Random = UnityEngine.Random;

/// <summary>
/// Unit class. Confusing name, as it's the class of a unit in the unit classification system.
/// </summary>
[System.Serializable]
public class UnitClass {
	
    [SerializeField]
    private string name;

    [SerializeField]
    private int typeID;
	
    [SerializeField]
    private int classID;

    [SerializeField]
    private FP hitpoints;

    [SerializeField]
    private FP speed;

    [SerializeField]
    private FP attackSpeed;

    [SerializeField]
    private FP damage;

	
    /// <summary>
    /// List of unit classes (referenced by class id) followed by a damage modifier.
    /// </summary>
    [SerializeField]
    private List<DamageModifier> damageModifiers;
    /// <summary>
    /// Not serialized, so it is built on the first GetDamageModifier call and not rebuilt
    /// afterwards; later edits to damageModifiers are not seen.
    /// </summary>
    private Dictionary<int, FP> damageModsDict;

    [SerializeField]
    private UnitView unitPrefab;

    /// <summary>
    /// Used together with the red prefab, and only when both are set; see UnitView.CreateForUnit.
    /// </summary>
    [SerializeField]
    private UnitView unitPrefabBlue;

    [SerializeField]
    private UnitView unitPrefabRed;

    [SerializeField]
    private AudioClip productionSound;

    [SerializeField]
    private string goodAgainst;

    [SerializeField]
    private FP cityDamageModifier;

    [SerializeField]
    private Sprite statIcon;
    
    public Sprite StatIcon {
        get { return statIcon; }
    }

    public AudioClip ProductionSound
    {
        get { return productionSound; }
        set { productionSound = value; }
    }

    public int ClassID {
        get { return classID; }
        set { classID = value; }
    }

    public FP AttackSpeed {
        get { return attackSpeed; }
    }

    public FP Damage {
        // E.g. damage 10, attack speed 2 and a global modifier of 0.5 give 10.
        get { return damage * AttackSpeed * Mod.Instance.GlobalDamageModifier; }
    }

    public FP GetDamageModifier(int targetClass) {
        if (damageModsDict == null) { //since serialization of dictionary is not possible in Unity, create one
            damageModsDict = new Dictionary<int, FP>(damageModifiers.Count);
            foreach (var curMod in damageModifiers) {
                // Dictionary.Add throws on a repeated class ID, so each class may appear only once
                // in the list.
                damageModsDict.Add(curMod.classID, curMod.modifier);
            }
        }

        FP mod;
        if (damageModsDict.TryGetValue(targetClass, out mod)) {
            return mod;
        } else {
            // A class with no entry takes unmodified damage.
            return FP.One;
        }
    }

    public FP CityDamageModifier {
        get {
            // Zero or negative counts as unset.
            if (cityDamageModifier > 0) {
                return cityDamageModifier;
            } else {
                return FP.One;
            }
        }
    }
	
    public string Name {
        get { return name; }
    }

    public FP Speed {
        get { return speed; }
        set { speed = value; }
    }

    public FP Hitpoints {
        get { return hitpoints; }
        set { hitpoints = value; }
    }
    
    public string GoodAgainst {
        get { return goodAgainst; }
    }

    [System.Serializable]
    class DamageModifier {
        public int classID;
        public FP modifier;
    }

    public FP Size {
        get { return UnitType.Size; }
    }

    public UnitType UnitType {
        get { return Mod.Instance.GetUnitType(typeID); }
    }

    public int UnitTypeID {
        get { return typeID; }
    }

    public UnitView UnitPrefab {
        get { return unitPrefab; }
    }

    public UnitView UnitPrefabBlue {
        get { return unitPrefabBlue; }
    }

    public UnitView UnitPrefabRed {
        get { return unitPrefabRed; }
    }
}
