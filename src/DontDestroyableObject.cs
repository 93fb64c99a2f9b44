/*
 * Keeps one object alive across scene loads and runs the coroutines that open the menu or a level.
 * The first instance becomes the singleton and persists; any later copy destroys itself. The menu
 * loaders replace the scene with "Main" and, once it finishes loading, tell MainViewManager which
 * view to show. Level loading adds a planet scene on top of the current one.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System.Collections;
#region
	
	public class DontDestroyableObject : MonoBehaviour
	{
		#region Singleton
		
		private static DontDestroyableObject _instance;
		
		public static DontDestroyableObject Instance
		{
			get
			{
				return _instance;
			}
		}
		
		void Awake() 
		{
			if(_instance == null)
            {
				_instance = this;
				// Loading coroutines run on this object, so surviving the scene change keeps them
				// alive while the old scene unloads.
				DontDestroyOnLoad(gameObject);
			}
			else
			{
				Destroy(gameObject);
			}
		}
		#endregion
		
		#region NEW_SCENE_LOADING
		
		public void LoadSettingsMenu()
		{
			StartCoroutine(WaitForLoadingSettingsMenu());
		}
		
		public void LoadMainMenu()
		{
			StartCoroutine(WaitForLoadingMainMenu());
		}
		
		public void  LoadPlanet(LevelData  levelData)
		{			
			// Every level loads this same planet scene name.
			string planet = "Planet_Pandora_1";
			
			StartCoroutine(WaitForLoadingLevel(levelData, planet));
		}
		
		#region WaitForLoadingScene
		
		IEnumerator WaitForLoadingSettingsMenu()
		{
			AsyncOperation asyncOperation = Application.LoadLevelAsync("Main");
				
			while(asyncOperation.isDone == false)
			{
				yield return null;				
			}
			
			// This call waits until isDone so that the view manager belonging to the newly loaded
			// scene exists.
			MainViewManager.Instance.OnSettingsViewEvent();
		}
		
		IEnumerator WaitForLoadingMainMenu()
		{
			AsyncOperation asyncOperation = Application.LoadLevelAsync("Main");
				
			while(asyncOperation.isDone == false)
			{
				yield return null;				
			}
			
			MainViewManager.Instance.OnMainScreenViewEvent();
		}

		IEnumerator WaitForLoadingLevel(LevelData  levelData, string planet)
		{
			AsyncOperation planetAsyncOperation = Application.LoadLevelAdditiveAsync(planet);
			
			while(planetAsyncOperation.isDone == false)
			{
				yield return null;				
			}
		}
		#endregion
		#endregion
	}
	
#endregion
