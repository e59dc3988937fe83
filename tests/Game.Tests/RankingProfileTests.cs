/*
 * Checks the ranking list, the profile panel and the level and rating rules behind them. The
 * ranking and profile tests fill stored player records before login and read the panel texts by
 * object name. The level and rating tests call the mod and the rating calculation directly, with
 * no scene involved.
 */
using System.Linq;
using GameSparks.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RankingProfileTests : World
{
    [Fact]
    public void RankingShowsTheTopFiftyTheOwnEntryAndHighlightsTheOwnRow()
    {
        for (int i = 1; i <= 50; i++)
        {
            // p1–p25 get 1401–1425 and p26–p50 get 1326–1350. Sorted by rating, p25 is 1st, p1
            // 25th, the 1400 player 26th, p50 27th and p27 50th.
            ExistingPlayer("p" + i).Elo = i <= 25 ? 1400 + i : 1300 + i; // 25 above bob, 25 below
        }
        PlayerRecord bob = ExistingPlayer("bob");
        bob.Win = 4;
        bob.Draw = 2;
        bob.Lost = 3;
        Login("bob");
        Do("press RankingToggle", "wait 1");

        Assert.Equal(50, Find("RankingEntries").transform.childCount);
        Assert.Equal(new[] { "1.", "p25", "1425" }, new[] { TextOf("Rank#1"), TextOf("Name#1"), TextOf("Elo#1") });
        // Games is the sum of wins, draws and losses: 4 + 2 + 3 = 9.
        Assert.Equal(new[] { "26.", "bob", "1400", "9", "4", "2", "3" },
                     new[] { TextOf("Rank#26"), TextOf("Name#26"), TextOf("Elo#26"), TextOf("Games#26"), TextOf("Wins#26"), TextOf("Draws#26"), TextOf("Losses#26") });
        Assert.Equal("p27", TextOf("Name#50")); // p26, the lowest, is 51st and left out
        // Only the player's own row is tinted; the rows on each side stay white.
        Assert.NotEqual(Color.white, Find("RankingEntry(Clone)#26").GetComponent<Image>().color);
        Assert.Equal(Color.white, Find("RankingEntry(Clone)#25").GetComponent<Image>().color);
        Assert.Equal(Color.white, Find("RankingEntry(Clone)#27").GetComponent<Image>().color);

        // The own-entry bar repeats the row; some of its fields carry padding, hence the Trim
        // calls.
        Assert.Equal(new[] { "26.", "bob", "1400", "9", "4", "2", "3" },
                     new[] { TextOf("OwnRanking/Rank"), TextOf("OwnRanking/Name"), TextOf("OwnRanking/Elo").Trim(), TextOf("OwnRanking/Games"),
                             TextOf("OwnRanking/Wins").Trim(), TextOf("OwnRanking/Draws").Trim(), TextOf("OwnRanking/Losses").Trim() });
    }

    [Fact]
    public void ProfileShowsStatsLevelVictoryPointsAndMostPlayedCard()
    {
        PlayerRecord bob = ExistingPlayer("bob");
        bob.VictoryPoints = 10;
        bob.KillCounts[1] = 5;
        bob.KillCounts[2] = 2;
        bob.DeathCounts[3] = 4;
        bob.CitiesCaptured = 7;
        bob.CitiesLost = 3;
        bob.CardUsages[1] = 4;
        bob.CardUsages[2] = 9;
        bob.CardUsages[30] = 6;
        Login("bob");
        Do("press ProfileButton", "wait 1");

        Assert.Equal("bob", TextOf("ProfileName"));
        Assert.Equal(new[] { "Infantry", "5", "0" }, new[] { TextOf("UnitName#1"), TextOf("Kills#1"), TextOf("Deaths#1") });
        Assert.Equal(new[] { "Tank", "2", "0" }, new[] { TextOf("UnitName#2"), TextOf("Kills#2"), TextOf("Deaths#2") });
        Assert.Equal(new[] { "Artillery", "0", "4" }, new[] { TextOf("UnitName#3"), TextOf("Kills#3"), TextOf("Deaths#3") });
        Assert.Equal(new[] { "Cities Captured", "7", "Cities Lost", "3" },
                     new[] { TextOf("StatLabel#1"), TextOf("StatValue#1"), TextOf("StatLabel#2"), TextOf("StatValue#2") });
        // With requirements 3, 8, 15 and 30, a score of 10 is above 8 and below 15. That gives
        // level 3, next level 4, progress (10 − 8) / (15 − 8) = 2/7, and the text "10 / 15".
        Assert.Equal("3", TextOf("LevelNow"));
        Assert.Equal("4", TextOf("LevelNext"));
        Assert.Equal(2f / 7f, Find("LevelProgress").GetComponent<Image>().fillAmount, 3);
        Assert.Equal("10 / 15", TextOf("VictoryPoints"));
        // Card 2 has the most uses, 9, and its name starts with Tanks.
        Assert.StartsWith("Tanks", TextOf("MostPlayedCard/CardName"));
    }

    [Fact]
    public void LevelsAreReachedAboveTheirRequirementAndStopAtTheLast()
    {
        Mod mod = Mod.Instance; // level requirements 3, 8, 15, 30
        Assert.Equal((1, 2, 0f, 3), (mod.GetCurrentLevel(0), mod.GetNextLevel(0), mod.GetLevelProgress(0), mod.GetNextLevelRequirement(0)));
        // A level is reached only above its requirement: 3 points is still level 1 with full
        // progress, and 4 points is level 2 with (4 − 3) / (8 − 3) = 0.2. At 31 points, past the
        // last requirement, the level is 5, and the next level and requirement stay at the last
        // values.
        Assert.Equal((1, 2, 1f, 3), (mod.GetCurrentLevel(3), mod.GetNextLevel(3), mod.GetLevelProgress(3), mod.GetNextLevelRequirement(3)));
        Assert.Equal((2, 3, 0.2f, 8), (mod.GetCurrentLevel(4), mod.GetNextLevel(4), mod.GetLevelProgress(4), mod.GetNextLevelRequirement(4)));
        Assert.Equal((4, 5, 1f, 30), (mod.GetCurrentLevel(30), mod.GetNextLevel(30), mod.GetLevelProgress(30), mod.GetNextLevelRequirement(30)));
        Assert.Equal((5, 5, 1f, 30), (mod.GetCurrentLevel(31), mod.GetNextLevel(31), mod.GetLevelProgress(31), mod.GetNextLevelRequirement(31)));
    }

    [Fact]
    public void EloGainsMoreAgainstAStrongerOpponentAndLosesLess()
    {
        // A 1400 player facing 1600 gains 15 for a win and loses only 5 for a loss. The 1600
        // player gains 5 and loses 15, and a draw moves each 5 towards the other.
        Assert.Equal(new[] { 1415, 1405, 1395 }, new[] { ELORating.MatchResult.WIN, ELORating.MatchResult.DRAW, ELORating.MatchResult.LOST }
            .Select(r => ELORating.GetPlayersNewScore(1400, 1600, r)));
        Assert.Equal(new[] { 1605, 1595, 1585 }, new[] { ELORating.MatchResult.WIN, ELORating.MatchResult.DRAW, ELORating.MatchResult.LOST }
            .Select(r => ELORating.GetPlayersNewScore(1600, 1400, r)));
    }
}
