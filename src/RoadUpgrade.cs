/*
 * Card that can be played on a road connection or on a city. It passes itself to the target's
 * AddUpgrade and returns whether the upgrade was added, and it carries a speed and a stack size
 * limit.
 */
using UnityEngine;
using System;
using TrueSync;

[Serializable]
public class RoadUpgrade : Card{

	[SerializeField]
	private int maxStackSize;

	[SerializeField]
	private FP speed;

	public FP Speed
	{
		get{
			return speed;
		}
	}

	public int MaxStackSize{
		get{
			return maxStackSize;
		}
	}

	public override bool ApplyToConnection (Connection con)
	{
		return con.AddUpgrade (this);
	}

	public override bool ApplyToCity (City city)
	{
		return city.AddUpgrade (this);
	}

	public override string GetAdditionalInformation ()
	{
		return "Can be stacked";
	}
}
