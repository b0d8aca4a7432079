/*
 * Drives the credits scene. The runner moves forward at a constant speed along a chain of lane
 * segments, and the distance it has covered schedules everything else. Every m_distancePerCredits
 * units, one NPC goes through three stages: a wave, a slow-motion freeze showing a name and role,
 * and then the NPC toss. Once every NPC is passed, a fixed sequence of UI tweens plays at set
 * distances. The slow-motion effect pauses the lane manager and ramps Time.timeScale from 0 back
 * to 1 through iTween callbacks, which then unpause the lanes.
 */
using UnityEngine;
using System.Collections;

public class CreditsRunner : MonoBehaviour {

	// --------------- variable----------------------
	public LaneCurveManager m_laneCurveManagerScript;
	public LaneComponent m_currLane;
	public UICredits m_uiCredits;
	public AudioSource m_audioSourceBGMCredits;

	public Animation m_animationMale;
	public AnimationClip m_animRunMale;
	public float m_animRunSpeed = 1.5f;
	public Animation m_animationFemale;
	public AnimationClip m_animRunFemale;
	public AnimationClip m_animRunWaveLeftFemale;
	public float m_distancePerCredits = 50f;
	public Transform m_holderLeft;
	public float m_runSpeed;
	public ParticleSystem[] m_optimisParticles;
	public GameObject[] m_npc;
	public AudioClip[] m_audioClipsGoMale;
	public AudioClip[] m_audioClipsGoFemale;

	CreditsNPC[] m_npcScript;
	bool[] m_isNPCPassed;

	int m_idxNPC = 0;
	int m_idxEnd = 0;
	float endingDistance = 390f;
	float m_currDistance = 0f;

	bool m_isWavingPlayed = false;
	bool m_isSlowMotionPlayed = false;
	// --------------- variable end---------------------
	#region =================================== Unity Functions ===================================
	void Awake () {
		// init
		m_npcScript = new CreditsNPC[m_npc.Length];
		for (int i=0; i<m_npcScript.Length; i++){
			m_npcScript[i] = m_npc[i].GetComponent<CreditsNPC>();
		}
		m_isNPCPassed = new bool[m_npc.Length];
		// Resets the time scale so movement starts at normal speed, whatever value it had before.
		Time.timeScale = 1f;
		// A zero or negative inspector value falls back to the shared avatar run speed.
		if (m_runSpeed <= 0f) {
			m_runSpeed = GameConfig.avatarRunSpeed;
		}
		
		m_animationMale[m_animRunMale.name].speed = m_animRunSpeed;
		m_animationMale[m_animRunMale.name].wrapMode = WrapMode.Loop;
		m_animationMale.Play(m_animRunMale.name);
		m_animationFemale[m_animRunFemale.name].speed = m_animRunSpeed;
		m_animationFemale[m_animRunFemale.name].wrapMode = WrapMode.Loop;
		m_animationFemale.Play(m_animRunFemale.name);
	}

	void Start(){
		if (!GameManager.IsBGMMute) {
			m_audioSourceBGMCredits.Play();
		}
	}
	
	void Update () {
		// UPDATE POSISI DENGAN inertia formula

		// awal distance akan selalu nol
		Vector3 targetPos = m_currLane.targetDestination;

		// current path
		Vector3 path = new Vector3(targetPos.x-transform.position.x,0f, targetPos.z-transform.position.z);// project kearah Z
		// Only distance along the lane's forward axis counts, so a sideways offset from the target
		// does not delay the lane switch.
		path = Vector3.Project(path, m_currLane.transform.forward);

		// magnitude
		float distToTarget = path.magnitude;
		
		float distToMove = m_runSpeed*Time.deltaTime;
		m_currDistance += distToMove;
		// When this frame's step reaches the lane end, the lane is marked disposed and the one in
		// front becomes current. The movement itself always follows the runner's own forward.
		if (distToMove >= distToTarget){
			m_currLane.MarkAsDisposed();
			m_currLane = m_currLane.neighborFront;
		}
		
		// move
		transform.position += transform.forward*distToMove;

		if (m_idxNPC < m_isNPCPassed.Length && !m_isNPCPassed[m_idxNPC]){
			// With the default spacing, NPC 0 starts waving at 40, freezes at 45 and is tossed at
			// 50. The stages are checked furthest first, so a large step fires only the furthest
			// stage reached.
			float triggerPos = (m_distancePerCredits*(m_idxNPC+1))-5f;
			
			// cek apakah sudah didepan NPC
			if (m_currDistance >= (triggerPos + 5f)) {
				// aktifkan npc
				for (int j=0; j<m_optimisParticles.Length; j++){
					m_optimisParticles[j].Emit(20);
				}
				// Parenting to m_holderLeft makes the NPC's local show and hide positions relative
				// to that holder.
				m_npcScript[m_idxNPC].m_state = CreditsNPC.UpdateState.TOSS;
				m_npcScript[m_idxNPC].transform.parent = m_holderLeft.transform;
				
				if (m_npcScript[m_idxNPC].m_gender == CreditsNPC.Gender.MALE){
					int idx = Random.Range(0, m_audioClipsGoMale.Length);
					m_npcScript[m_idxNPC].m_audioSourceGo.clip = m_audioClipsGoMale[idx];
				} else {
					int idx = Random.Range(0, m_audioClipsGoFemale.Length);
					m_npcScript[m_idxNPC].m_audioSourceGo.clip = m_audioClipsGoFemale[idx];
				}
				// set passed
				m_isNPCPassed[m_idxNPC] = true;
				// update index
				m_idxNPC++;
				m_isSlowMotionPlayed = false;
				m_isWavingPlayed = false;
			} else if (m_currDistance >= triggerPos && !m_isSlowMotionPlayed) {
				m_isSlowMotionPlayed = true;
				// freeze camera
				transform.position -= transform.forward*(m_currDistance-triggerPos);
				
				m_uiCredits.m_uiLName.text = GetName();
				m_uiCredits.m_uiLRole.text = GetRole();
				
				// play slow motion fx
				m_uiCredits.StartTweenBaloonNGUI();
				StartCoroutine(StartFXSlowMotion());
			} else if (m_currDistance >= (triggerPos-5f) && !m_isWavingPlayed){
				m_isWavingPlayed = true;
				// play waving clip
				// set skipped time
				m_animationFemale[m_animRunWaveLeftFemale.name].time = m_animationMale[m_animRunMale.name].time;
				m_animationFemale[m_animRunWaveLeftFemale.name].speed = m_animRunSpeed;
				m_animationFemale[m_animRunWaveLeftFemale.name].wrapMode = WrapMode.Loop;
				m_animationFemale.CrossFade(m_animRunWaveLeftFemale.name);
				// StopWaving uses WaitForSeconds, which counts scaled time, so the freeze that
				// follows stretches how long the wave lasts.
				StartCoroutine(StopWaving());
			}
		} else if (m_idxEnd == 0) {
			// endingDistance is reset every frame until the first stage fires. The stages then
			// fire at 390, 430, 450, 490, 510, 550 and 570 units.
			endingDistance = 390f;

			if (m_currDistance >= endingDistance) {
				// drop your balloon
				m_uiCredits.m_uiTCreditsSpecialThanks.PlayForward();
				m_idxEnd++;
				endingDistance += 40f;
			}
		} else if (m_idxEnd == 1) {
			if (m_currDistance >= endingDistance) {
				// drop your balloon
				m_uiCredits.m_uiTCreditsSpecialThanks.PlayReverse();
				m_idxEnd++;
				endingDistance += 20f;
			}
		} else if (m_idxEnd == 2) {
			if (m_currDistance >= endingDistance) {
				// drop your balloon
				m_uiCredits.m_uiTCreditsEnd0.PlayForward();
				m_idxEnd++;
				endingDistance += 40f;
			}
		} else if (m_idxEnd == 3) {
			if (m_currDistance >= endingDistance) {
				// drop your balloon
				m_uiCredits.m_uiTCreditsEnd0.PlayReverse();
				m_idxEnd++;
				endingDistance += 20f;
			}
		} else if (m_idxEnd == 4) {
			if (m_currDistance >= endingDistance) {
				m_uiCredits.m_uiTCreditsEnd1.PlayForward();
				m_uiCredits.m_uiTCreditsEnd2.PlayForward();
				m_idxEnd++;
				endingDistance += 40f;
			}
		} else if (m_idxEnd == 5) {
			if (m_currDistance >= endingDistance) {
				// drop your balloon
				m_uiCredits.m_uiTCreditsEnd1.PlayReverse();
				m_uiCredits.m_uiTCreditsEnd2.PlayReverse();
				m_idxEnd++;
				endingDistance += 20f;
			}
		} else if (m_idxEnd == 6) {
			if (m_currDistance >= endingDistance) {
				// drop your balloon
				m_uiCredits.m_uiTCreditsEnd3.PlayForward();
				m_idxEnd++;
			}
		}
	}
	#endregion
	// --------------- class methods---------------------
	string GetName(){
		switch(m_idxNPC){
		case 0: return "rowan halvorsen";
		case 1: return "milo fenwick";
		case 2: return "iris calloway";
		case 3: return "quin";
		case 4: return "jasper vance";
		case 5: return "corwin";
		case 6: return "felix ambrose";
		case 7: return "hollis";
		case 8: return "perrin";
		case 9: return "odell";
		case 10: return "bexley";
		case 11: return "nolan shepherd";
		}
		return "rowan halvorsen";
	}

	string GetRole(){
		switch(m_idxNPC){
		case 0: return "as programmer";
		case 1: return "as rockstar\nprogrammer";
		case 2: return "as artist";
		case 3: return "as artist";
		case 4: return "as designer";
		case 5: return "as producer";
		case 6: return "as executive producer";
		case 7: return "as\nsound designer";
		case 8: return "as composer";
		case 9: return "as police\ntester";
		case 10: return "as farmer\ntester";
		case 11: return "as kiddo";
		}
		return "as programmer";
	}
	// --------------- class methods end---------------------
	#region =================================== Coroutine Methods ===================================
	IEnumerator StopWaving(){
		yield return new WaitForSeconds(1f);
		// Resyncs the female run loop to the male clip's time before crossfading back.
		m_animationFemale[m_animRunFemale.name].time = m_animationMale[m_animRunMale.name].time;
		m_animationFemale[m_animRunFemale.name].speed = m_animRunSpeed;
		m_animationFemale[m_animRunFemale.name].wrapMode = WrapMode.Loop;
		m_animationFemale.CrossFade(m_animRunFemale.name);
	}
	IEnumerator StartFXSlowMotion(){
		// Waiting for the end of the frame lets this frame's position and text updates finish
		// before time stops.
		yield return new WaitForEndOfFrame();
		m_laneCurveManagerScript.isPaused = true;
		Time.timeScale = 0f;
		
		// With ignoretimescale, the tween advances in real time even at timeScale 0 and takes 3
		// seconds. easeInExpo keeps the scale near zero for most of that time and then rises
		// sharply.
		iTween.ValueTo(gameObject, new Hashtable(){
			{"from", 0f},
			{"to", 1f},
			{"time", 3f},
			{"onupdatetarget", gameObject}, // mandatory if used in gameObject class
			{"onupdate",  "tweenOnUpdateCallBack"},
			{"oncompletetarget", gameObject}, // mandatory if used in gameObject class
			{"oncomplete",  "tweenOnCompleteCallBack"},
			{"easetype", iTween.EaseType.easeInExpo},
			{"ignoretimescale", true}
		});
	}
	#endregion
	// --------------- tween callback methods---------------------
	public void tweenOnUpdateCallBack(float value){
		// Each tween step writes the eased value straight into the global time scale.
		Time.timeScale = value;
	}

	public void tweenOnCompleteCallBack(){
		// Runs once the time scale is back at 1, resuming the lane updates paused in
		// StartFXSlowMotion.
		m_laneCurveManagerScript.isPaused = false;
	}
	// --------------- tween callback methods end---------------------
}
