using UnityEngine;
using System.Collections;

public class LevelLoader : MonoBehaviour {
	
	public static void LoadLevelWithLoading( string levelName ){
		// Start reads this key after the Loading scene opens.
		PlayerPrefs.SetString( "lv_auto_load", levelName );
		Application.LoadLevel( "Loading" );
	}
	
	// Use this for initialization
	void Start () {
		GA_Queue.ForceSubmit(); // submit current data
		string levelToLoad = PlayerPrefs.GetString( "lv_auto_load", "Main Menu" );
		StartCoroutine( DelayedLoadLevel( levelToLoad ) );
	}
	
	IEnumerator DelayedLoadLevel( string levelToLoad ){
		// Waits one frame before loading the stored scene.
		yield return 1;
		Application.LoadLevel( levelToLoad );
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
