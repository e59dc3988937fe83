using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The tutor's speech bubble with its continue button.
/// </summary>
public class TutorialPanel : MonoBehaviour
{
    [SerializeField]
    private Button continueButton;

    /// <summary>
    /// Shows or hides the button's whole object; the panel itself stays visible.
    /// </summary>
    public void ShowContinueButton(bool show)
    {
        continueButton.gameObject.SetActive(show);
    }

    /// <summary>
    /// Passes the click to TutorialController's single instance; the panel keeps no tutorial state.
    /// </summary>
    public void OnContinueButtonClicked()
    {
        TutorialController.Instance.OnContinueButtonClicked();
    }
}
