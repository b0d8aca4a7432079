/*
 * Moves a camera rig toward a point offset from a target, without overshooting. The m_distance
 * offset is applied along the target's right, up and forward axes, and the speed is twice the
 * avatar's run speed. When a secondary target is set, the rig blends toward it over about one
 * second, and it then becomes the primary target. Event methods set the avatar, speed and targets
 * and pass the same events on to CameraLook.
 */
using UnityEngine;

public class Follower : MonoBehaviour {

	// --------------- variable----------------------
	public Vector3 	m_distance = new Vector3(0f, 3f,-3f);
	public CameraLook m_camLookScript;

	public Transform m_targetPrimary;
	public Transform m_targetSecondary;
	
	Avatar m_avatarScript;
	float m_speed;
	float m_currLerpValue = 0f;
	// --------------- variable end---------------------
	#region =================================== Unity Functions ===================================
	void Awake(){
		GameManager.followerScript = this;
	}

	/// <summary>
	/// Places the rig at its offset at once; here m_distance is added along world axes.
	/// </summary>
	void Start(){
		Vector3 distAvatar;

		if (m_targetSecondary == null){
			distAvatar = m_targetPrimary.position;
		} else {
			// take the average height between planes
			m_currLerpValue += 1f*Time.deltaTime;
			if (m_currLerpValue > 0.99f){
				m_currLerpValue = 0f;
				distAvatar = m_targetSecondary.position;
				m_targetPrimary = m_targetSecondary;
				m_targetSecondary = null;
			}else {
				distAvatar = Vector3.Lerp(m_targetPrimary.position, m_targetSecondary.position, m_currLerpValue);
			}
		}

		transform.position = distAvatar + m_distance;
	}
	
	void LateUpdate () {
		// m_avatarScript comes from the select-avatar events, so one of them must run before the
		// first LateUpdate.
		if (!m_avatarScript.m_isAlive){
			return;
		}
		if (m_targetPrimary == null){
			enabled = false;
			// Without a primary target, following stops and the rig is removed one second later.
			Destroy(gameObject, 1f);
			return;
		}

		// get currPos
		Vector3 moveTo = transform.position;
		// get distance
		transform.forward = m_targetPrimary.forward;		
		
		Vector3 distAvatar;
		if (m_targetSecondary == null){
			distAvatar = m_targetPrimary.position;
		} else {
			// take the average height between planes
			m_currLerpValue += 1f*Time.deltaTime;
			// The blend value rises by deltaTime, so at 60 frames per second the switch comes
			// after about 60 frames.
			if (m_currLerpValue >= 0.99f){
				m_currLerpValue = 0f;
				distAvatar = m_targetSecondary.position;
				m_targetPrimary = m_targetSecondary;
				m_targetSecondary = null;
			}else {
				distAvatar = Vector3.Lerp(m_targetPrimary.position, m_targetSecondary.position, m_currLerpValue);
			}
		}
		distAvatar += transform.right*m_distance.x;
		distAvatar += transform.up*m_distance.y;
		distAvatar += transform.forward*m_distance.z;
		
		Vector3 moveDir = (distAvatar - moveTo);
		float dist = moveDir.magnitude;
		
		float distToMove = m_speed*Time.deltaTime;
		
		moveDir.Normalize();
		
		if (distToMove > dist){
			// This cuts distToMove to exactly dist, so the rig lands on the goal: a step of 0.5
			// with 0.2 left moves 0.2.
			distToMove -= (distToMove-dist);
		}
		
		moveTo += moveDir*distToMove;
		// The rig never goes below a height of 3.
		moveTo.y = Mathf.Max(moveTo.y, 3f);
		transform.position = moveTo;
	}
	#endregion

	// --------------- inertia events methods---------------------
	public void StartEventSelectAvatar(Avatar avatarScript){
		m_avatarScript = avatarScript;
		// inertiaduration jg bervariasi
		m_speed = avatarScript.m_runSpeed * 2f;
		m_camLookScript.StartEventSelectAvatar();
	}
	public void StopEventSelectAvatar(Avatar avatarScript, Transform targetSecondary){ 
		m_avatarScript = avatarScript;
		// inertiaduration jg bervariasi
		m_targetSecondary = targetSecondary;
		m_speed = avatarScript.m_runSpeed * 2f;
		m_camLookScript.StopEventSelectAvatar();
	}

	//=====================SECOND PLAN
	public void StartEventSpecialJ(Transform targetSecondary){
		m_targetSecondary = targetSecondary;
		m_camLookScript.StartEventSpecialJ();
	}
	public void StopEventSpecialJ(){
		// Making the avatar the secondary target blends the camera back to it from the special
		// target.
		m_targetSecondary = m_avatarScript.transform;
		m_camLookScript.StopEventSpecialJ();
	}
}
