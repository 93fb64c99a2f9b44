/*
 * At start, sets this object's UILabel to "Build: " plus Version.BuildNumber.
 */
using UnityEngine;

public class VersionShow : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        GetComponent<UILabel>().text = "Build: " + Version.BuildNumber;

    }

    void Update()
    {

    }
}
