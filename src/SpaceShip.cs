/*
 * Keeps a single ship reachable through Instance and switches its two landing particle objects:
 * one is enabled by direction, and both are disabled to stop.
 */
using UnityEngine;

public class SpaceShip : MonoBehaviour
{
    public GameObject playerTeleportParticleDown;
    public GameObject playerTeleportParticleUp;

    static SpaceShip _instance;
    public static SpaceShip Instance { get { return _instance; } }

    void Awake()
    {
        // The first instance to wake keeps the slot, and later duplicates destroy their whole
        // GameObject.
        if (_instance == null) {
            _instance = this;
        } else {
            Destroy(gameObject);
        }
    }

    public void PlayLandingParticle(bool down)
    {
        if (down) {
            playerTeleportParticleDown.SetActive(true);
        }
        else {
            playerTeleportParticleUp.SetActive(true);
        }
    }

    public void StopLanndingParticle()
    {
        playerTeleportParticleDown.SetActive(false);
        playerTeleportParticleUp.SetActive(false);
    }

}
