/*
 * Starts the MAT tracking SDK when the component starts: it initialises with the advertiser ID and
 * conversion key, sets the package name, then records a session.
 */
using UnityEngine;

public class MobileAppTracking : MonoBehaviour
{
	// Required for MAT SDK.
	private const string MAT_ADVERTISER_ID = "YOUR_MAT_ADVERTISER_ID";
	private const string MAT_PACKAGE_NAME = "com.examplestudio.game";
	private const string MAT_CONVERSION_KEY = "YOUR_MAT_CONVERSION_KEY";

	void Start()
	{			
		MATSDK.MATBinding.Init(MAT_ADVERTISER_ID, MAT_CONVERSION_KEY);		
		MATSDK.MATBinding.SetPackageName(MAT_PACKAGE_NAME);		
		
		MATSDK.MATBinding.MeasureSession();	
	}
}
