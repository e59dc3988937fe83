/*
 * Attack card that can be played on enemy cities. If a particle prefab is set, applying the card
 * first spawns an effect at the city, reusing a pooled system when GameStateManager has one, and
 * then hands the card to City.ApplySpecialAttack. The attack type selects both the pool key and
 * the details text.
 */
using UnityEngine;



using System;

[Serializable]
public class SpecialAttack : Card{

	/// <summary>
	/// The numeric value of each type goes into the particle pool key, so reordering the values
	/// changes the keys.
	/// </summary>
	public enum SpecialAttackTypes{
		CANCEL_PRODUCTION,
		NUKE,
		BIO_BOMB,
		MISSILE
	}

	[SerializeField]
	private SpecialAttackTypes attackType;


	[SerializeField]
	private GameObject particleSystem;

	/// <summary>
	/// Determines whether this card's attack is instant or moving (missile)
	/// </summary>
	[SerializeField]
	private bool isMissile;

	public override bool ApplyToCity (City city)
	{
		if(particleSystem != null){
			// For example, NUKE (1) gives ps_special_attack_1.
			string poolKey = "ps_special_attack_" + (int)attackType;
			bool fromPool = GameStateManager.instance.CreatePooledParticleSystem(poolKey, city.transform.position, Quaternion.identity);
			// No pooled system was available, so the prefab is instantiated and counted as a new
			// pooled object. The prefab must carry a ParticleSystemAutoDestroy component, which
			// receives the same pool key.
			if(!fromPool){
				GameObject psObject = (GameObject) UnityEngine.Object.Instantiate(particleSystem,city.transform.position, Quaternion.identity);
				psObject.GetComponent<ParticleSystemAutoDestroy>().poolKey = poolKey;
				GameStateManager.instance.newPooledObjectCount ++;
			}
		}
		//city could be a front line segment
		return city.ApplySpecialAttack (this);
	}

	public SpecialAttackTypes AttackType{
		get{
			return attackType;
		}
		set{ 
			attackType = value;
		}
	}

	public override bool IsApplicableToEnemyCity ()
	{
		return true;
	}

	public override string GetAdditionalInformation ()
	{
		switch(attackType){
		case SpecialAttackTypes.NUKE:
			return "Kills all units in city and roads";
		case SpecialAttackTypes.MISSILE:
			return "60 damage to units";
		case SpecialAttackTypes.BIO_BOMB:
			return "Only kills infantry";
		case SpecialAttackTypes.CANCEL_PRODUCTION:
			return "Cancels current production";
		default:
			return string.Empty;
		}
	}

	public bool IsMissile{
		get{
			return isMissile;
		}
	}
}
