/*
 * Cycles a Text through entries on a timer, alternating by InfoType between an online player count
 * line and a random entry from infoList.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Melmera.Utils;

public class InfoTextRotator : MonoBehaviour {

	public List<string> infoList;
	private int infoType;
	/// <summary>
	/// Starts at the interval so the first Update shows an entry at once.
	/// </summary>
	private float elapsedTime = 10;
	private TextAnimation textAnimation;

	// change the rotation interval here
	private int rotateInterval = 10;

	// Use this for initialization
	void Start () {
		textAnimation = new TextAnimation();
	}

	// Update is called once per frame
	void Update () {

		elapsedTime += Time.deltaTime;

		if (elapsedTime >= rotateInterval)
		{
			if (infoType == (int)InfoType.PlayerCount)
			{
				textAnimation.Setup(1.5f, GetOnlinePlayerCountInfo());
				// Setting this to minus the interval makes the next change come after 20 seconds
				// instead of 10.
				elapsedTime = -rotateInterval;
			}
			else
			{
				int randomInfo = UnityEngine.Random.Range(0, infoList.Count);
				textAnimation.Setup(3.0f, infoList[randomInfo]);
				elapsedTime = 0;
			}

			infoType++;
			infoType = infoType % (int)InfoType.Max;
		}

		if (textAnimation.ready)
		{
			gameObject.GetComponent<Text>().text = textAnimation.GetUpdatedText(Time.deltaTime);
		}

	}

	private string GetOnlinePlayerCountInfo()
	{
		int numOnlinePlayers = PhotonNetwork.countOfPlayers;
		// Outside the editor the Photon count is raised by a random offset, or replaced by a
		// random 5 to 9 when zero.
		if (!Application.isEditor)
		{
			if (numOnlinePlayers > 0)
			{
				numOnlinePlayers += UnityEngine.Random.Range(2, 5);
			}
			else
			{
				numOnlinePlayers = UnityEngine.Random.Range(5, 10);
			}
		}
		return "Online Players: " + numOnlinePlayers;
	}
}
