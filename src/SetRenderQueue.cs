/*
 * Gives the object's renderer, or its particle system's renderer, a private copy of its shared
 * material with the chosen render queue, and destroys that copy along with the object.
 */
using UnityEngine;

/// <summary>
/// Put this script next to a particle system to modify the render queue.
/// </summary>

public class SetRenderQueue : MonoBehaviour
{
	public int renderQueue = 3000;
	
	[System.NonSerialized] Material mMat;
	
	void Start ()
	{
		Renderer ren = renderer;
		
		if (ren == null)
		{
			ParticleSystem pt = GetComponent<ParticleSystem>();
			if (pt != null) ren = pt.renderer;			
		}
		
		if (ren != null)
		{
			// Copying leaves the shared material, and every other object using it, unchanged.
			mMat = new Material(ren.sharedMaterial);
			mMat.renderQueue = renderQueue;
			ren.material = mMat;
		}
	}
	
	void OnDestroy ()
	{
		if (mMat != null) Destroy(mMat);
	}
}
