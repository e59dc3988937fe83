/*
 * Fills one leaderboard row, either from preformatted strings or from a LeaderboardEntryData
 * record.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankingEntry : MonoBehaviour
{

    public Text rankText;

    public Text nameText;

    public Text scoreText;

    public Text gamesText;

    public Text winText;

    public Text drawText;

    public Text lostText;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Init(string rank, string name, string score, string games, string wins, string draws, string losts)
    {
        // Both overloads append a period to the rank, so 3 shows as "3.".
        rankText.text = rank + ".";
        nameText.text = name;
        scoreText.text = score;
        gamesText.text = games;
        winText.text = wins;
        drawText.text = draws;
        lostText.text = losts;
    }

    public void Init(string name, LeaderboardEntryData data)
    {
        rankText.text = data.rank + ".";
        nameText.text = name;
        scoreText.text = data.elo + " ";
        // Evaluation is left to right, so numeric counts are summed before the empty string is
        // appended; 5 wins, 3 draws and 2 losses give "10".
        gamesText.text = data.draw + data.win + data.lost + string.Empty;
        winText.text = data.win + " ";
        drawText.text = data.draw + " ";
        lostText.text = data.lost + " ";
    }
}
