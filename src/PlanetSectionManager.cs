/*
 * Keeps the terrain looping. Sections are this object's children in travel order. Once the second
 * section's end falls behind the camera, the first section is attached to the last one's end,
 * which also moves it to the end of the child order. Next and previous sections are found by
 * sibling index.
 */
using UnityEngine;

public class PlanetSectionManager : MonoBehaviour {

	public Camera camera;

	void Update () 
	{
		Transform thisTransform = transform;

		if (thisTransform.childCount > 1)
		{
			PlanetSection nextSection = thisTransform.GetChild(1).GetComponent<PlanetSection>();
			Vector3 dirToSection = (nextSection.sectionEnd.position - camera.transform.position).normalized;
			
			// A dot product of zero or less puts the point at or behind the camera's view plane.
			if (Vector3.Dot(dirToSection, camera.transform.forward) <= 0)
			{
				PlanetSection firstSection = thisTransform.GetChild(0).GetComponent<PlanetSection>();
				PlanetSection lastSection = thisTransform.GetChild(thisTransform.childCount - 1).GetComponent<PlanetSection>();
				ConnectSections(lastSection, firstSection);
			}
		}
	}

	public int GetSectionsCount()
	{
		return transform.childCount;
	}

	public PlanetSection GetNextSection(PlanetSection planetSection)
	{
		if (planetSection == null) return transform.GetChild(0).GetComponent<PlanetSection>();

		int currentSectionIndex = planetSection.transform.GetSiblingIndex();
		return planetSection.transform.parent.GetChild(currentSectionIndex + 1).GetComponent<PlanetSection>();
	}

	public PlanetSection GetPreviousSection(PlanetSection planetSection)
	{
		if (planetSection == null) return transform.GetChild(0).GetComponent<PlanetSection>();
		
		int currentSectionIndex = planetSection.transform.GetSiblingIndex();
		// The first child has no previous section and gives null.
		if(currentSectionIndex - 1 < 0) return null;
		return planetSection.transform.parent.GetChild(currentSectionIndex - 1).GetComponent<PlanetSection>();
	}

	public static void ConnectSections(PlanetSection section1, PlanetSection section2)
	{
		// The offset from section2's start to its origin is taken in section2's local frame, then
		// rotated into section1's end frame, so section2's start lands on section1's end.
		Vector3 section2NewPosition = section1.sectionEnd.transform.position
			+ section1.sectionEnd.transform.rotation * (Quaternion.Inverse(section2.transform.rotation) * (section2.transform.position - section2.sectionStart.position));

		section2.transform.position = section2NewPosition;
		section2.transform.rotation = section1.sectionEnd.transform.rotation;

		Transform parent = section2.transform.parent;

		// Detaching and reattaching to the same parent puts section2 last among its siblings,
		// keeping the child order in travel order.
		section2.transform.parent = null;
		section2.transform.parent = parent;
	}
}
