/*
 * Base for UI views that refresh their content through PrefillView: once on Start, again on each
 * later enable, and whenever an OnDataChanged message arrives while the view is enabled.
 */
using UnityEngine;

public class BaseView : MonoBehaviour
{
    public GameObject prev { get; set; }
    protected bool mStarted = false;

    protected virtual void OnEnable()
    {
        if (mStarted)
            PrefillView();

        Messenger.AddListener("OnDataChanged", OnDataChanged);
    }

    protected virtual void OnDisable()
    {
        Messenger.RemoveListener("OnDataChanged", OnDataChanged);
    }

    protected virtual void Start()
    {
        mStarted = true;
        PrefillView();
    }

    void OnDataChanged()
    {
        PrefillView();
    }

    protected virtual void PrefillView()
    {
    }
}
