/*
 * Serializable leaderboard wrapper holding one entry: score, wins, losses, draws, rank and Elo.
 */
using System;
using GameSparks.Core;



[Serializable]
public class LeaderboardData
{
	public LeaderboardEntryData leaderboardEntry;
}

[Serializable]
public class LeaderboardEntryData{
	public int score;
	public int win;
	public int lost;
	public int draw;
	public int rank;
	public int elo;
	public LeaderboardEntryData(){

	}

	//Created in code.
	public LeaderboardEntryData(int score, int win, int lost, int draw, int rank, int elo)
	{
		this.score = score;
		this.win = win;
		this.lost = lost;
		this.draw = draw;
		this.rank = rank;
		this.elo = elo;
	}
}
