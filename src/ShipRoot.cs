using UnityEngine;
using System;

/// <summary>
/// Holds the planet scene's ship models and sound sources. On enable it activates the model whose
/// workName matches the current ship from ShipsController, or the first model when none matches,
/// and keeps it as CurrentShip. Its public methods let other objects schedule the popup or clear
/// the board blocker.
/// </summary>
public class ShipRoot : MonoBehaviour
{
	private static ShipRoot _instance;

	[Serializable]
	public class Ship
	{
		public string workName;
		public GameObject shipRef;
	}

	public System.Collections.Generic.List<Ship> ships = new System.Collections.Generic.List<Ship>();
	
	private Ship currentShip;
	public Ship CurrentShip{get{return currentShip;}}

	public GameObject rain;

	/// <summary>
	/// Sounds that PlanetEnvironment plays for fly-away, landing and flight.
	/// </summary>
	public AudioSource flyAwayEffect;
	public AudioSource landingEffect;
	public AudioSource flyEffect;

	public static ShipRoot Instance
	{
		get
		{
			return _instance;
		}
	}

	void Awake()
	{
		// The first instance becomes the singleton; later ones stay alive but are not registered.
		if (_instance == null)
		{
			_instance = this;
		}
	}

	void OnEnable()
	{
		Ship ship = ships.Find(s => s.workName == ShipsController.Instance.CurrentShip.shipData.workName);

		if(ship == null && ships.Count > 0)
		{
			ships[0].shipRef.SetActive(true);
			currentShip = ships[0];
		} else if (ship != null) {
			ship.shipRef.SetActive(true);
			currentShip = ship;
		}
	}

	public void OnLanded()
	{
	}

	public void OnFlyAway()
	{
		StartCoroutine(GameController.Instance.PopupDelayCompleted(0.1f));
	}

	public void OnStartIdle()
	{
	}

	public void UnlockBoard()
	{
		PlanetEnvironment.Instance.RemoveBlocker();
	}
}
