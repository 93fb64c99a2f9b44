/*
 * Per-planet scene settings filled in the inspector: section objects, gradient textures with a
 * starting offset, a skybox, and fog on/off, colour and start and end distances.
 */
using UnityEngine;

public class PlanetData : MonoBehaviour
{
    public GameObject[] sections;
    public Texture2D[] gradients;
    public int gradientOffset = 0;
    public GameObject skybox;

    public bool fogEnabled = true;
    public Color fogColor = Color.gray;
    public float fogStart = 20f;
    public float fogEnd = 100f;
}
