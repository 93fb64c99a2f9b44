/*
 * Inspector data: each planet names a gradient, a skybox and its sections and has fog settings,
 * and the planets are listed on a component with optimization switches. Fog defaults to gray from
 * 20 to 100 units.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PlanetConfig
{
    public string planetName;
    public string gradient;
    public string skybox;
    public int gradientOffset;
    public List<string> sections = new List<string>();
    public bool fogEnabled = true;
    public Color fogColor = Color.gray;
    public float fogStart = 20.0f;
    public float fogEnd = 100.0f;
}

public class PlanetsConfig : MonoBehaviour 
{
    public bool optimize;
    public bool optimizeTextures;
    public bool optimizeMeshes;
    public bool optimizePrefabs;
    public List<PlanetConfig> planets = new List<PlanetConfig>();
}
