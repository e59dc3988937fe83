using UnityEngine;
using System.Collections.Generic;

public class CampaignModel : MonoBehaviour {

	[SerializeField]
	[Tooltip("The list of maps in order of playing.")]
	private List<MapConfig> maps;

	/// <summary>
	/// Returns the serialized list itself, so callers who change it change this component's maps.
	/// </summary>
	public List<MapConfig> Maps
	{
		get{
			return maps;
		}
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
