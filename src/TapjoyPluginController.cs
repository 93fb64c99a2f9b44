/*
 * Keeps one Tapjoy controller alive across scenes. It connects at Start and listens to SDK events
 * while enabled. When GameController raises TapJoyTrigger for the level set in
 * GameSettings.showTapjoyAfterLevel, it reports the custom action. If not yet connected, it
 * connects first and sets sendEvent so the connect-success handler sends the action. Closing a
 * Tapjoy view refreshes the currency balance, and earned currency shows the default alert.
 */
using UnityEngine;
using TapjoyUnity;


public class TapjoyPluginController : MonoBehaviour
{
	static TapjoyPluginController _instance;
	/// <summary>
	/// Copied when the component is created; later changes to GameSettings.debugMode are not seen
	/// here.
	/// </summary>
	private bool debugMode = GameSettings.debugMode;

	#region Public methods

	/// <summary>
	/// Creates a new GameObject with this component on first use. Its Awake registers it as the
	/// instance.
	/// </summary>
	public static TapjoyPluginController Instance {
		get {
			if (!_instance){
					GameObject g = new GameObject();
					_instance = g.AddComponent<TapjoyPluginController>();
			}
			return _instance;
		}
	}
	
	
	/// <summary>
	/// The first instance is named after its type and kept across scene loads; any later one
	/// destroys its own GameObject.
	/// </summary>
	void Awake(){
		if (!_instance) {
			_instance = this;
			name = this.GetType().ToString();
			DontDestroyOnLoad(gameObject);
		} else {
			Destroy (gameObject);
		}
	}

	/// <summary>
	/// When not connected, this call only starts connecting, so it must be called again to open the
	/// offers.
	/// </summary>
	public void ShowOffers() {
		if (Tapjoy.IsConnected)
			Tapjoy.ShowOffers();
		else
			Tapjoy.Connect();
	}
		
	#endregion


	void OnEnable()
	{
		TJPlacement.OnContentReady += HandlePlacementContentReady;  

		Tapjoy.OnGetCurrencyBalanceResponse += TapjoyOnOnGetCurrencyBalanceResponse;
		Tapjoy.OnGetCurrencyBalanceResponseFailure += TapjoyOnOnGetCurrencyBalanceResponseFailure;
		
		Tapjoy.OnOffersResponse += TapjoyOnOnOffersResponse;
		Tapjoy.OnOffersResponseFailure += TapjoyOnOnOffersResponseFailure;

		Tapjoy.OnEarnedCurrency += TapjoyOnOnEarnedCurrency;
		
		Tapjoy.OnAwardCurrencyResponse += TapjoyOnOnAwardCurrencyResponse;
		Tapjoy.OnAwardCurrencyResponseFailure += TapjoyOnOnAwardCurrencyResponseFailure;

		Tapjoy.OnVideoComplete += TapjoyOnOnVideoComplete;
		Tapjoy.OnViewDidClose += TapjoyOnOnViewDidClose;
		Tapjoy.OnConnectSuccess += TapjoyOnOnConnectSuccess;

		GameController.TapJoyTrigger += TriggerTapjoy;
	}

	private bool sendEvent;
	
	/// <summary>
	/// The flag is cleared after every successful connect, whether or not an action was waiting.
	/// </summary>
	void TapjoyOnOnConnectSuccess ()  {
		if(sendEvent)
			TrigerCustomEvent();
		sendEvent = false;
	}
	
	void OnDisable()
	{
		TJPlacement.OnContentReady -= HandlePlacementContentReady;  
		
		Tapjoy.OnGetCurrencyBalanceResponse -= TapjoyOnOnGetCurrencyBalanceResponse;
		Tapjoy.OnGetCurrencyBalanceResponseFailure -= TapjoyOnOnGetCurrencyBalanceResponseFailure;
		
		Tapjoy.OnOffersResponse -= TapjoyOnOnOffersResponse;
		Tapjoy.OnViewDidClose -= TapjoyOnOnViewDidClose;
		
		Tapjoy.OnOffersResponseFailure -= TapjoyOnOnOffersResponseFailure;
		
		Tapjoy.OnEarnedCurrency -= TapjoyOnOnEarnedCurrency;
		
		Tapjoy.OnAwardCurrencyResponse -= TapjoyOnOnAwardCurrencyResponse;
		Tapjoy.OnAwardCurrencyResponseFailure -= TapjoyOnOnAwardCurrencyResponseFailure;

		Tapjoy.OnVideoComplete -= TapjoyOnOnVideoComplete;
		Tapjoy.OnConnectSuccess -= TapjoyOnOnConnectSuccess;
		
		GameController.TapJoyTrigger -= TriggerTapjoy;
	}

	void Start () {
		
		Tapjoy.Connect();
	}
	
	void TapjoyOnOnViewDidClose (int viewType) {

		if (debugMode)
			Debug.Log("You have TapjoyOnOnViewDidClose view is:" + viewType);	

		// A closed offer view may have changed the balance, so it is requested again.
		Tapjoy.GetCurrencyBalance();
	}
	
	void TapjoyOnOnAwardCurrencyResponseFailure (string errorMessage) {
		if (debugMode)
			Debug.Log("You have TapjoyOnOnAwardCurrencyResponseFailure.");	
	}
	
	void TapjoyOnOnAwardCurrencyResponse (string currencyName, int balance) {
		if (debugMode)
			Debug.Log("You have TapjoyOnOnAwardCurrencyResponse :" + currencyName + " you have :" + balance + "points.");	

	}
	
	void TapjoyOnOnEarnedCurrency (string currencyName, int amount) {
		if (debugMode)
			Debug.Log("You have TapjoyOnOnEarnedCurrency :" + currencyName + " you have :" + amount + "points.");	

		EarnedCurrency(amount);
	}
	
	void TapjoyOnOnOffersResponse () {
		if (debugMode)
			Debug.Log("You have TapjoyOnOnOffersResponse");	

	}
	
	void TapjoyOnOnVideoComplete () {
		
	}
	void TapjoyOnOnOffersResponseFailure (string errorMessage) {
		if (debugMode)
			Debug.Log("You have TapjoyOnOnOffersResponseFailure error:" + errorMessage);	

	}
	
	void TapjoyOnOnGetCurrencyBalanceResponseFailure (string errorMessage) {
		if (debugMode)
			Debug.Log("You have TapjoyOnOnGetCurrencyBalanceResponseFailure");	

	}
	
	void TapjoyOnOnGetCurrencyBalanceResponse (string currencyName, int balance) {
		if (debugMode)
			Debug.Log("You have TapjoyOnOnGetCurrencyBalanceResponse");	

	}
	
	/// <summary>
	/// The amount is not used; only the default alert is shown.
	/// </summary>
	void EarnedCurrency (int balance)
	{
		Tapjoy.ShowDefaultEarnedCurrencyAlert ();

	}
	
	
	public void HandlePlacementContentReady(TJPlacement tjPlacement) {
		if (tjPlacement.IsContentReady()) {

		}
	}

	private void TriggerTapjoy (int level)
	{
		// Exact equality, so the action is sent only for that one level.
		if (level == GameSettings.showTapjoyAfterLevel) {
			if (Tapjoy.IsConnected){
				TrigerCustomEvent();
			}else{
				Tapjoy.Connect();
				sendEvent = true;
			}
		}
	}

	private void TrigerCustomEvent()
	{
		Tapjoy.ActionComplete (GameSettings.tapjoyEventId);
	}
}
