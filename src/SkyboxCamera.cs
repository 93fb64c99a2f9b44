/*
 * The planet skybox's own camera: each frame it takes the turn of the planet's main camera, so the
 * far backdrop turns with the view while staying at its own place.
 */
using UnityEngine;

public class SkyboxCamera : MonoBehaviour
{
    private Camera mainCamera;

    public Camera MainCamera
    {
        set { mainCamera = value; }
    }

    void LateUpdate()
    {
        if (mainCamera != null)
        {
            transform.rotation = mainCamera.transform.rotation;
        }
    }
}
