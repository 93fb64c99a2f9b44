/*
 * Map icon for one level: it shows the level id, displays a locked, open or passed look, and
 * reports clicks through the static LevelMarkerClickCallback.
 */
using UnityEngine;

public class LevelMarker : MonoBehaviour
{
    // id уровня, который произойдёт при клике
    public int levelId;

    // ссылка на лэйбл, для отображения id уровня на иконке
    public UILabel label;

    // ссылка на объёкты состояния
    public GameObject passed;
    public GameObject locked;
    public GameObject unlocked;

    // ссылка на инфо состояния
    public NodeState levelInfo;

    public static Callback<LevelMarker> LevelMarkerClickCallback;

    void Start()
    {
        label.text = levelId.ToString();
        // When LevelStateManager disallows states, every marker looks passed and accepts clicks.
        if (!LevelStateManager.Instance.CanUseStates())
        {
            ShowState(NodeState.PASSED);
        }
        else
        {
            ShowState(levelInfo);
        }
    }

    private void OnClick()
    {
        if (levelInfo != NodeState.LOCKED || !LevelStateManager.Instance.CanUseStates())
        {
            if (LevelMarkerClickCallback != null)
                LevelMarkerClickCallback(this);
        }
    }

    private void ShowState(NodeState state)
    {
        // Exactly one state object is active for LOCKED, OPEN or PASSED; any other value hides all
        // three.
        locked.SetActive(state == NodeState.LOCKED);
        unlocked.SetActive(state == NodeState.OPEN);
        passed.SetActive(state == NodeState.PASSED);
    }
}
