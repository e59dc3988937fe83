using UnityEngine;
using UnityEngine.UI;
using Melmera.Utils;

/// <summary>
/// Types a text out letter by letter into this object's Text.
/// </summary>
public class TypewritingEffect : MonoBehaviour
{
    [SerializeField]
    [Tooltip("Seconds to type one letter")]
    private float secondsPerLetter = 0.03f;

    private TextAnimation textAnimation = new TextAnimation();

    public void Play(string text)
    {
        // Typing time grows with length: 40 letters at 0.03 s take 1.2 s.
        textAnimation.Setup(text.Length * secondsPerLetter, text);
    }

    public bool Finished()
    {
        return textAnimation.isFinished;
    }

    void Update()
    {
        if (textAnimation.ready)
        {
            // Needs a Text on this object, looked up again on every frame while ready.
            GetComponent<Text>().text = textAnimation.GetUpdatedText(Time.deltaTime);
        }
    }
}
