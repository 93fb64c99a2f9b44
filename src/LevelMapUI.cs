/*
 * Level-map toolbar: the login button is visible while not authenticated, and the buttons open the
 * main screen, settings or a Facebook login.
 */
using UnityEngine;

public class LevelMapUI : MonoBehaviour
{
    public GameObject buttonLogin;

    private void OnEnable()
    {
        Messenger.AddListener<bool>("OnAuthentication", OnAuthentication);
        buttonLogin.SetActive(!FacebookController.IsAuthenticated);
    }

    private void OnDisable()
    {
        Messenger.RemoveListener<bool>("OnAuthentication", OnAuthentication);
    }

    private void OnAuthentication(bool isAuthenticated)
    {
        // Only a failed sign-in shows the button; a successful one leaves it as is until OnEnable
        // runs again.
        if (!isAuthenticated)
        {
            buttonLogin.SetActive(true);
        }
    }

    public void OnBackEvent()
    {
        MainViewManager.Instance.OnMainScreenViewEvent();
    }

    public void OnSettingsEvent()
    {
        MainViewManager.Instance.OnSettingsViewEvent();
    }

    public void OnLoginEvent()
    {
        FacebookController.Instance.Login();
    }
}
