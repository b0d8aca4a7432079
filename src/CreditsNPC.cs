/*
 * Runs one credits character through a pop-up cycle. It idles, waving, until another script sets
 * m_state to TOSS. It then rises from m_hidePos to m_showPos, holds for m_timeShow seconds, sinks
 * back and destroys itself. Positions are local, so the motion is relative to whatever holder the
 * NPC is parented to. Particles and the clap and go sounds play only when effects are not muted.
 */
using System.Collections;
using UnityEngine;

public class CreditsNPC : MonoBehaviour {

	// --------------- enum----------------------

	public enum UpdateState{
		NORMAL,
		TOSS,
		SHOWING,
		ON_SHOW,
		HIDING,
		DISPOSING
	}

	public enum Gender{
		MALE,
		FEMALE
	}
	// --------------- enum end---------------------
	// --------------- variable----------------------
	[HideInInspector] 
	public UpdateState m_state;

	// posisi relatif
	public Vector3 m_hidePos = new Vector3(0f, -1.5f, 0f);
	public Vector3 m_showPos = new Vector3(0f, 1.5f, 0f);
	public Vector3 m_showRot = new Vector3(0f, 180f, 0f);
	public Animation m_animation;
	public AnimationClip m_animWaveLeft;
	public float m_animWaveLeftSpeed = 2f;
	public AnimationClip m_animShow;
	public float m_animShowSpeed = 1f;
	public float m_speedShow = 10f;
	public float m_speedHide = 10f;
	public float m_timeShow = 0.5f;
	public AudioSource m_audioSourceClap;
	public AudioSource m_audioSourceGo;
	public GameObject m_optimisParticlePrefab;
	public Gender m_gender;

	ParticleSystem m_optimisParticle;
	float m_tick;
	bool m_isDestroyed = false;
	// --------------- variable end---------------------
	#region =================================== Unity Functions ===================================
	void Awake(){
		m_animation[m_animWaveLeft.name].speed = m_animWaveLeftSpeed;
		m_animation[m_animWaveLeft.name].wrapMode = WrapMode.Loop;
		m_animation.Play(m_animWaveLeft.name);

		// spawn particle
		GameObject ObjP = (GameObject)Instantiate(m_optimisParticlePrefab);
		// The spawned particle object is parented to the NPC, one unit above its pivot, so it is
		// destroyed along with it.
		ObjP.transform.parent = transform;
		ObjP.transform.localPosition = Vector3.up*1f;
		ObjP.transform.localRotation = Quaternion.identity;
		m_optimisParticle = ObjP.GetComponent<ParticleSystem>();
	}

	void Update () {
		switch (m_state) {
		case UpdateState.NORMAL: 
			// do nothing;
			break;
		// TOSS lasts one frame: it snaps to the hidden pose, starts the one-shot show clip and
		// moves straight on to SHOWING.
		case UpdateState.TOSS: 
			m_tick = Time.time;
			m_state = UpdateState.SHOWING;
			transform.localPosition = m_hidePos;
			transform.localEulerAngles = m_showRot;
			m_animation[m_animShow.name].speed = m_animShowSpeed;
			m_animation[m_animShow.name].wrapMode = WrapMode.Once;
			m_animation.Play(m_animShow.name);
			if (!GameManager.IsSFXMute){
				m_optimisParticle.Play();
				m_audioSourceClap.Play();
			}
			break;
		case UpdateState.SHOWING:
			Vector3 posRel = transform.localPosition;
			posRel.y += m_speedShow*Time.deltaTime;


			// Overshoot is clamped to m_showPos.y. With the defaults, rising from -1.5 to 1.5 at
			// 10 units per second takes about 0.3 seconds.
			if (posRel.y >= m_showPos.y){
				if (!GameManager.IsSFXMute){
					m_audioSourceGo.Play();
				}
				posRel.y = m_showPos.y;
				m_state = UpdateState.ON_SHOW;
				m_tick = Time.time;
			}
			transform.localPosition = posRel;
			break;
		case UpdateState.ON_SHOW:
			// m_tick was stamped when the top was reached, so the NPC stays up for m_timeShow
			// seconds of scaled time.
			if (m_tick + m_timeShow < Time.time){
				m_state = UpdateState.HIDING;
			}
			break;
		case UpdateState.HIDING:
			// set ke posisi bawah
			posRel = transform.localPosition;
			posRel.y -= m_speedHide*Time.deltaTime;

			if (posRel.y <= m_hidePos.y){
				posRel.y = m_hidePos.y;
				m_state = UpdateState.DISPOSING;
				m_tick = Time.time;
			}
			transform.localPosition = posRel;
			break;
		case UpdateState.DISPOSING: 
			// Leaving DISPOSING before starting the coroutine keeps later frames from starting a
			// second destroy.
			m_state = UpdateState.NORMAL;
			StartCoroutine(DestroyMe());
			break;
		}
	}
	#endregion
	// --------------- coroutine methods---------------------
	IEnumerator DestroyMe(float delay = 0f){
		// With no delay it waits until the end of the current frame, and destruction is skipped if
		// m_isDestroyed is set.
		if (delay <= 0f){
			//yield on next frame
			yield return new WaitForEndOfFrame();
		} else {
			//yield some second
			yield return new WaitForSeconds(delay);
		}
		if (!m_isDestroyed){
			Destroy(gameObject);
		}
	}
}
