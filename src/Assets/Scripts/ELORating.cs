/*
 * Computes an Elo rating update for one player after a match against one opponent.
 */
using UnityEngine;

public class ELORating {

    public enum MatchResult
    {
        WIN, LOST,DRAW
    }

    public static int GetPlayersNewScore(int playerScore, int opponentScore, MatchResult result, int diff, int kFactor)
    {
        float Ra = playerScore;
        float Rb = opponentScore;

        // Change to enough variables so its readable.
        float transformedDiff = Rb - Ra;
        // Expected score of the player: equal ratings give 0.5, and a 400-point lead with diff 400
        // gives about 0.91.
        float Ea = 1 / (1 + Mathf.Pow(10, (transformedDiff / diff)));

        // diff - between 400-800. Higher = more weight to new data, kfactor obvious what it does

        int diffWins = Mathf.RoundToInt(kFactor * (1 - Ea));
        int diffDraws = Mathf.RoundToInt(kFactor * (0.5f - Ea));
        int diffLoses = Mathf.RoundToInt(kFactor * (0 - Ea));

        switch (result)
        {
            case MatchResult.WIN:
                return playerScore + diffWins;

            case MatchResult.DRAW:
                return playerScore + diffDraws;

            case MatchResult.LOST:
                return playerScore + diffLoses;
        }
        return playerScore;
    }

    public static int GetPlayersNewScore(int playerScore, int opponentScore, MatchResult result)
    {
        // Defaults are diff 400 and k factor 20.
        return ELORating.GetPlayersNewScore(playerScore, opponentScore, result, 400, 20);
    }
}
