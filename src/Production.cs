/*
 * Card that makes a city produce units of one unit class. Damage and hit points come from that
 * class, scaled by 1.1 raised to the card level. Playing the card calls City.ApplyProduction.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TrueSync;

[Serializable]
public class Production : Card {

	[SerializeField]
	private int unitClassID;

	[SerializeField]
	private FP productionCosts;

	/// <summary>
	/// Starts at -1 and has a public setter; GetViewName multiplies it by ProductionCosts.
	/// </summary>
	[SerializeField]
	private int productionCount = -1;

	public int UnitClassID
	{
		get{
			return unitClassID;
		}
	}

	public FP Damage
	{
		get{
			return UnitClass.Damage * (FP)Mod.Instance.GetLevelMultiplier(CardLevel);
		}
	}

	public FP Hitpoints
	{
		get{
			return UnitClass.Hitpoints * (FP)Mod.Instance.GetLevelMultiplier(CardLevel);
		}
	}

	public UnitClass UnitClass{
		get{
			// Looked up in Mod on every access.
			return Mod.Instance.GetUnitClass(UnitClassID);
		}
	}

	public FP ProductionCosts
	{
		get{
			return productionCosts;
		}
	}

	public int ProductionCount
	{
		get{
			return productionCount;
		}
		set{
			productionCount = value;
		}
	}

	public override bool ApplyToCity (City city)
	{
		return city.ApplyProduction (this);
	}

	public override string GetAdditionalInformation ()
	{
		// ProductionCosts is shown as seconds per unit, for example "every 2 sec.".
		return "every " + ProductionCosts + " sec.";
	}

	public override string GetViewName ()
	{
		// Shows the total time; for example, a count of 3 at 2 sec. each shows "6 sec.".
		return Name + "\n" + ((FP)ProductionCount * ProductionCosts) + " sec.";
	}
}
