using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of the profile: kills and deaths of one unit class.
/// </summary>
public class UnitStatEntry : MonoBehaviour
{
    public Image icon;

    public Text nameText;

    public Text killsText;

    public Text deathsText;

    public void Initialize(UnitClass unitClass, int kills, int deaths)
    {
        icon.sprite = unitClass.StatIcon;
        nameText.text = unitClass.Name;
        killsText.text = kills + string.Empty;
        deathsText.text = deaths + string.Empty;
    }
}
