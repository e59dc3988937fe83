using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Top bar for a match: shows both player names, coloured per player, and the remaining time as
/// m:ss.
/// </summary>
public class IngameTopBarPanel : MonoBehaviour
{

    public static IngameTopBarPanel instance = null;

    /// <summary>
    /// Name of own player.
    /// </summary>
    public Text player1Name;

    /// <summary>
    /// Name of enemy player.
    /// </summary>
    public Text player2Name;

    /// <summary>
    /// Text for timer label
    /// </summary>
    public Text timer;

    /// <summary>
    /// Only the first instance registers; a later one leaves the static reference pointing at the
    /// first.
    /// </summary>
    void Awake()
    {
        //Check if the singleinstance is empty
        if (instance == null)
        {
            instance = this;
        }
    }

    void Start()
    {
        player1Name.text = string.Empty;
        player2Name.text = string.Empty;

        // Placeholder text only; OnGUI replaces it with the formatted countdown.
        timer.text = MapConfig.DEFAULT_MATCH_DURATION + string.Empty;
    }

    void OnGUI()
    {
        // Rounds up, so 59.2 s left shows "1:00" and 125.3 s shows "2:06". The display reads 0:00
        // only once timeLeft is zero or below.
        int sec = Mathf.CeilToInt((float)GameStateManager.instance.timeLeft);

        timer.text = (sec / 60) + ":" + (sec % 60).ToString("D2");

        var gameState = GameStateManager.instance.gameState;

        // Assumes the game state holds players with IDs 1 and 2.
        player1Name.color = gameState.GetPlayerByID(1).Color;
        player2Name.color = gameState.GetPlayerByID(2).Color;
    }

}
