using System.Collections.Generic;
using System.Xml.Serialization;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.UI;

public class RankingPanel : MainMenu.MainViewPanel {
	/// <summary>
	///  Reference to RankingEntry for own enry
	/// </summary>
	public RankingEntry ownPlayerEntry;
	
	/// <summary>
	/// Container for a list of RankingEntries
	/// </summary>
	public GameObject entryContainer;

	/// <summary>
	/// Prefab for a RankingEntry that is instantiated to be placed in the container.
	/// </summary>
	public GameObject entryPrefab;

    private bool waitingForLoading;

	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update () {
	    // Polls every frame after OpenRankings. A null result means the scores have not arrived
	    // yet.
	    if (waitingForLoading)
	    {
	        GSEnumerable<GameSparks.Api.Responses.LeaderboardDataResponse._LeaderboardData> players = GameSparksManager.Instance.GetScores();
	        if (players != null)
            {
	            int entryCount = 0;
                //delete old entries
                var children = new List<GameObject>();
                // Old rows are cleared on every non-empty poll, so a repeat poll rebuilds the list
                // rather than appending to it.
                foreach (Transform child in entryContainer.transform) children.Add(child.gameObject);
                children.ForEach(child => Destroy(child));

                //add new entries
                foreach (var gsData in players)
                {
                    entryCount++;

                    string rank = ((int)gsData.Rank).ToString();
                    string name = gsData.UserName;
                    string score = gsData.JSONData["elo"].ToString();
                    string wins = gsData.JSONData["win"].ToString();
                    string draws = gsData.JSONData["draw"].ToString();
                    string losts = gsData.JSONData["lost"].ToString();

                    // int.Parse throws if any of these JSON values is not integer text.
                    int allGames = int.Parse(wins) + int.Parse(draws) + int.Parse(losts);

                    GameObject newEntry = Instantiate(entryPrefab);
                    newEntry.GetComponent<RankingEntry>().Init(rank, name, score, allGames + string.Empty, wins, draws, losts);

                    //highlight playe's own entry
                    if (gsData.UserId == DataManager.Instance.GetGameSparksID())
                    {
                        newEntry.GetComponent<Image>().color = new Color(175.0f / 255.0f, 1f, 175.0f / 255.0f);
                    }

                    newEntry.transform.SetParent(entryContainer.transform, false);
                }

                //adjust size of entry container ( 115 to show at least 5 entries)
                float size = 115 * entryCount + 15;
                entryContainer.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size);

                // An empty result keeps polling, and the list is rebuilt on the next frame.
                if (entryCount != 0)
                {
                    waitingForLoading = false;
                }
	        }
	    }
	}
	
	/// <summary>
	/// Opens the rankings view: reloads the leaderboard scores and requests the
	/// player's own ranking entry.
	/// </summary>
	public void OpenRankings()
    {
        GameSparksManager.Instance.ReloadScores();

		// The own entry stays hidden until its data arrives in OnPlayerOwnRankingsFetched.
		ownPlayerEntry.gameObject.SetActive(false);
		DataManager.Instance.LeaderBoardEntryData.RequestData(OnPlayerOwnRankingsFetched);

	    waitingForLoading = true;
	}

    //show own player ranking entry
	public void OnPlayerOwnRankingsFetched (LeaderboardData playerLeaderboardEntry)
	{
		ownPlayerEntry.gameObject.SetActive(true);
		ownPlayerEntry.Init(DataManager.Instance.GetPlayerName(), playerLeaderboardEntry.leaderboardEntry);
	}

	public void OnExitButtonClicked ()
	{
        MainMenu.instance.SelectPanelView(MainMenu.MainViews.ARENA);
    }

	// This panel-derived class always calls refresh when the view is shown
	public override void OnViewShown ()
	{
		// Refreshes the leaderboard every time the view is shown.
		this.OpenRankings();
	}
}
