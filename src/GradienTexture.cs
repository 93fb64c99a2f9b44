/*
 * Serialized data holder for a gradient, a hue offset in -180..180, a texture and a hidden baked
 * hue.
 */
using UnityEngine;

public class GradienTexture : MonoBehaviour
{
	public Gradient gradient;
	[Range(-180f, 180f)]
	public float hue;
	public Texture2D texture;
	
	[SerializeField, HideInInspector] private float _bakedHue;
	public float BakedHue {
		get {
			return _bakedHue;
		}
		set {
			_bakedHue = value;
		}
	}
}
