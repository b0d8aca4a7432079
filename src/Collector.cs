/*
 * Keeps a box collider on the avatar's position and rotation each frame and swaps its center and
 * size between a normal and a special preset; Awake registers it as GameManager.collector so other
 * code can switch presets.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class Collector : MonoBehaviour {
	
	// --------------- variable----------------------
	public Vector3 m_centerOnNormal;
	public Vector3 m_sizeOnNormal;
	public Vector3 m_centerOnSpecial;
	public Vector3 m_sizeOnSpecial;
	BoxCollider m_collider;
	// --------------- variable end---------------------
	#region =================================== Unity Functions ===================================
	void Awake(){
		GameManager.collector = this;
		m_collider = GetComponent<BoxCollider>();
	}

	/// <summary>
	/// This runs in LateUpdate, so the copy uses the avatar's pose after this frame's movement.
	/// </summary>
	void LateUpdate(){
		transform.position = GameManager.avatar.transform.position;
		transform.rotation = GameManager.avatar.transform.rotation;
	}
	#endregion


	public void StartEventSpecial(){
		m_collider.center = m_centerOnSpecial;
		m_collider.size = m_sizeOnSpecial;
	}

	public void StopEventSpecial(){
		m_collider.center = m_centerOnNormal;
		m_collider.size = m_sizeOnNormal;
	}
}
