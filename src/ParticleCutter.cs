/*
 * Each frame, while both particles are active, keeps them shown only if showParticle is set or
 * particle1 sits below the top-row tile of the object's column plus 0.15 units; once hidden, the
 * early return stops further checks.
 */
using UnityEngine;

public class ParticleCutter : MonoBehaviour
{
	public BaseObject obj;
    public GameObject particle1;
	public GameObject particle2;
	public bool showParticle = false;
		
	// Update is called once per frame
	void Update ()
	{
		if (particle1 == null || particle2 == null)
			return;
		
		if (!particle1.activeSelf || !particle2.activeSelf)
			return;
		
		if (showParticle || obj != null && particle1.transform.position.y < Board.Instance.GetTile(obj.GetTile().X, Board.Instance.height - 1).transform.position.y + 0.15f)
		{
			particle1.SetActive(true);
			particle2.SetActive(true);
		}
		else
		{
			particle1.SetActive(false);
			particle2.SetActive(false);
		}
	}
}
