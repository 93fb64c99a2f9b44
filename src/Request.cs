/*
 * One request to the game server: the form fields sent with it. UseToken adds the signed-in
 * account's id, which the server keeps per-account data under.
 */
using UnityEngine;

public class Request
{
    public WWWForm form = new WWWForm();

    public void AddField(string name, string value)
    {
        form.AddField(name, value ?? string.Empty);
    }

    public void AddField(string name, int value)
    {
        form.AddField(name, value);
    }

    public void UseToken()
    {
        AddField("token", FacebookController.IsAuthenticated ? FacebookController.Instance.currentFacebookId : string.Empty);
    }
}
