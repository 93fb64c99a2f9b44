/*
 * Sends requests to the game server through WWW and hands each reply, parsed into the caller's
 * Response type, to the caller's callback on a later frame. Any answer from the server goes to the
 * success callback (callers check its code); a transport error goes to the failure callback.
 */
using System.Collections;
using UnityEngine;

public class NetworkController : MonoBehaviour
{
    public static readonly string BASE_URL = "http://api.settings.example/api/3/";

    private static NetworkController _instance;

    public static NetworkController Instance
    {
        get
        {
            if (_instance == null)
            {
                new GameObject(typeof(NetworkController).ToString()).AddComponent<NetworkController>();
            }
            return _instance;
        }
    }

    void Awake()
    {
        if (_instance == null)
        {
            DontDestroyOnLoad(this.gameObject);
            _instance = this;
        }
        else if (_instance != this) Destroy(this.gameObject);
    }

    public Request CreateRequest()
    {
        return new Request();
    }

    public void GenericSend<T>(Request request, string url, Callback<T> onSuccess, Callback onFail = null) where T : Response, new()
    {
        StartCoroutine(Send(request, url, onSuccess, onFail));
    }

    IEnumerator Send<T>(Request request, string url, Callback<T> onSuccess, Callback onFail) where T : Response, new()
    {
        WWW www = new WWW(url, request.form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            if (GameSettings.debugMode) Debug.Log("Request failed: " + url + " " + www.error);
            if (onFail != null) onFail();
            yield break;
        }

        T response = new T();
        Hashtable json = MiniJsonExtensions.hashtableFromJson(www.text);
        if (json != null)
        {
            response.FromJson(json);
        }
        response.request = request;
        if (onSuccess != null) onSuccess(response);
    }
}
