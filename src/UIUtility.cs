/*
 * Shows or hides its GameObject on request, and logs the object's name whenever this component
 * gets disabled.
 */
using UnityEngine;

public class UIUtility : MonoBehaviour
{
	public enum ActiveState
	{
		UNCHANGED,
		ACTIVATED,
		DEACTIVATE
	}
	public ActiveState initialActiveState = ActiveState.UNCHANGED;
	
	void Awake()
	{
	}

	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}

	void Reset()
	{
	}

	void OnDisable()
	{
		Debug.Log("Disabled " + name);
	}

	public void Enable()
	{
		gameObject.SetActive(true);
	}

	public void Disable()
	{
		// If the object was active, deactivating it also runs OnDisable, which logs its name.
		gameObject.SetActive(false);
	}
}
