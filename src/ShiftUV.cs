/*
 * Scrolls the material's main texture offset by offsetVector per second, starting from
 * initialOffset. Each axis jumps back to zero when it reaches plus or minus one, and the offset is
 * written only while the renderer is visible.
 */
using UnityEngine;

public class ShiftUV : MonoBehaviour {

	public Vector2 offsetVector;
	public Vector2 initialOffset;
	private Vector2 currentOffset;

	private Renderer cachedRenderer;

	// Use this for initialization
	void Start () 
	{
		currentOffset = initialOffset;
		cachedRenderer = renderer;
	}

	// Update is called once per frame
	void Update () 
	{
		currentOffset += Time.deltaTime * offsetVector;
		
		if(currentOffset.x <= -1 || currentOffset.x >= 1) currentOffset.x = 0;
		if(currentOffset.y <= -1 || currentOffset.y >= 1) currentOffset.y = 0;
		
		if(cachedRenderer.isVisible)
			cachedRenderer.material.mainTextureOffset = currentOffset;
	}
}
