/*
 * City upgrade card carrying inspector-set stat values. When played, it passes itself to
 * City.AddUpgrade, and the return value says whether the upgrade was accepted.
 */
using UnityEngine;

using System;
using TrueSync;

[Serializable]
public class CityUpgrade : Card{

	[SerializeField]
	private FP maxHitPoints;

	[SerializeField]
	private FP productionRate;

	[SerializeField]
	private FP regenerationRate;

	[SerializeField]
	private FP maxActiveConnections;

	[SerializeField]
	private int maxCityStackSize;

	[SerializeField]
	private int unitTypeID;

	public FP MaxHitPoints
	{
		get{
			return maxHitPoints;
		}
	}

	public FP ProductionRate
	{
		get{
			return productionRate;
		}
	}

	public FP RegenerationRate
	{
		get{
			return regenerationRate;
		}
	}

	public FP MaxActiveConnections
	{
		get{
			return maxActiveConnections;
		}
	}

	public int MaxCityStackSize
	{
		get{
			return maxCityStackSize;
		}
	}
		
	public override bool ApplyToCity (City city)
	{
		return city.AddUpgrade (this);
	}

	public int UnitTypeID
	{
		get{
			return unitTypeID;
		}
	}

	/// <summary>
	/// Every city upgrade shows this same fixed text in the details field of its card view.
	/// </summary>
	public override string GetAdditionalInformation ()
	{
		return "Can be stacked";
	}
}
