/*
 * Marks one terrain section with its start and end transforms and up to two run clip names.
 * Missing references are found in the parent manager and in children named Section_Start and
 * Section_End.
 */
using UnityEngine;

public class PlanetSection : MonoBehaviour {

	public PlanetSectionManager planetSectionManager;
	public Transform sectionStart;
	public Transform sectionEnd;
	public string animationName1;
	public string animationName2;

	/// <summary>
	/// Clip PlanetEnvironment last chose for this section.
	/// </summary>
	public string CurAnimation {get;set;}

	
	// Use this for initialization
	void Start ()
	{
		if (planetSectionManager == null)
		{
			planetSectionManager = NGUITools.FindInParents<PlanetSectionManager>(gameObject);
		}

		if (sectionStart == null)
		{
			sectionStart = transform.FindChild("Section_Start");
		}		
		
		if (sectionEnd == null)
		{
			sectionEnd = transform.FindChild("Section_End");
		}	
	}
}
