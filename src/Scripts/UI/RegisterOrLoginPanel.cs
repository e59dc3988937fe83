/*
 * Hands the typed user name and password to GameSparksManager to log in or to register, showing
 * the loading screen first. The same errorText goes along with the request, and ShowError makes
 * that text visible with a message.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The login panel: a user name, a password, and the login and register buttons.
/// </summary>
public class RegisterOrLoginPanel : MonoBehaviour
{
    [SerializeField]
    private InputField userNameInput;

    [SerializeField]
    private InputField passwordInput;

    [SerializeField]
    private Text errorText;

    public void ShowError(string error)
    {
        errorText.gameObject.SetActive(true);
        errorText.text = error;
    }

    public void OnLoginButtonClicked()
    {
        LoadingScreen.Instance.ShowLoadingScreen();
        GameSparksManager.Instance.OnAuthenticatePlayer(userNameInput.text, passwordInput.text, errorText, false);
    }

    public void OnRegisterButtonClicked()
    {
        LoadingScreen.Instance.ShowLoadingScreen();
        GameSparksManager.Instance.OnRegisterPlayer(userNameInput.text, passwordInput.text, errorText);
    }
}
