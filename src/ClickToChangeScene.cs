using UnityEngine;

public class ClickToChangeScene : MonoBehaviour
{
	public string sceneName;

	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Holding the button loads the scene every frame until the load happens.
		if (Input.GetMouseButton(0))
			Application.LoadLevel(sceneName);
	}
}
