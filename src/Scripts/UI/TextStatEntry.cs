using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of the profile: a label and its value.
/// </summary>
public class TextStatEntry : MonoBehaviour
{
    public Text labelText;

    public Text valueText;

    public void Initialize(string label, string value)
    {
        labelText.text = label;
        valueText.text = value;
    }
}
