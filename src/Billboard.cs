/*
 * Each frame turns the object to face back along the camera's view, sharing the camera's up
 * direction; falls back to Camera.main.
 */
using UnityEngine;

public class Billboard : MonoBehaviour {
	
	public Camera m_Camera;

	void Awake () {
		if (m_Camera == null) m_Camera = Camera.main;
	}
	
	void Update ()
	{
		transform.LookAt(transform.position + m_Camera.transform.rotation*Vector3.back, m_Camera.transform.rotation*Vector3.up);
	}
	
}
