/*
 * Runs a lane-based runner character. Each frame it reads button or swipe input, strafes between
 * neighbouring lanes, jumps or slides, moves along straight or curved lane pieces, and decides
 * death from falls and collisions. A small state machine in m_animState (RUN, JUMP, SLIDE, DIE)
 * chooses the animation crossfades and the collider shape, and limits which transitions Update
 * allows. Awake sets up the avatar from GameManager's retry, gender and type settings, then
 * disables the component, so Update does not run until it is enabled again. Forward movement also
 * feeds GameManager's run distance and score, the tutorial prompts and the flood footstep effects.
 * Death pauses the lane manager, sends analytics and after five seconds loads the result scene.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(CapsuleCollider))]
public class Avatar : MonoBehaviour
{
	public enum AvatarGender
	{
		MALE,
		FEMALE
	}

	public enum AvatarType
	{
		MAIN,
		CAMEO
	}

	public enum AnimState
	{
		RUN,
		SLIDE,
		JUMP,
		DIE
	}

	/// <summary>
	/// Cleared only by ActDie. Once it is false, Update and OnCollisionEnter stop acting, so death
	/// is handled once.
	/// </summary>
	[HideInInspector] public bool m_isAlive = true;
	/// <summary>
	/// Gates for strafing and for jump/slide input. The special event turns the left/right gate off
	/// while it runs.
	/// </summary>
	[HideInInspector] public bool m_isKeyLREnabled = true;
	[HideInInspector] public bool m_isKeyUDEnabled = true;
	[HideInInspector] public bool m_isGrounded;
	[HideInInspector] public float m_runSpeed;
	/// <summary>
	/// Read only while IsWavingTime is true. A waving clip is chosen only when the avatar is on the
	/// outermost lane on that side, meaning no neighbour in that direction.
	/// </summary>
	[HideInInspector] public bool m_isWavingRight;
	[HideInInspector] public bool m_isWavingLeft;
	/// <summary>
	/// IsWavingTime is true while this is below 15, and RunToTarget adds the run distance to it
	/// during that time. Starting from 0, waving lasts about 15 units of distance. The default of
	/// 16 means no waving.
	/// </summary>
	[HideInInspector] public float m_distanceFromTrigWave = 16; // tweakable depend on camera wave camera speed

	public UITutorials m_uiTutorialScript;

	public GameObject m_vfxSmoke;
	public GameObject m_vfxSplashWater;

	public LaneCurveManager m_laneCurveManager;
	public SkinnedMeshRenderer m_renderer;
	public iTweenEvent m_itweenBumpedToCamera;
	public iTweenEvent m_itweenDropFromCamera;

	public AudioClip m_audioClipRunFootLeftNormal;
	public AudioClip m_audioClipRunFootRightNormal;
	public AudioClip m_audioClipRunFootLeftFlood;
	public AudioClip m_audioClipRunFootRightFlood;

	public AudioSource m_audioSourceJump;
	public AudioSource m_audioSourceSlide;
	public AudioSource m_audioSourceStrafeLeft;
	public AudioSource m_audioSourceStrafeRight;
	public AudioSource m_audioSourceDieBump;
	public AudioSource m_audioSourceDieBumpVehicle;
	public AudioSource m_audioSourceDieBumpBounce;
	public AudioSource m_audioSourceRunFootRight;
	public AudioSource m_audioSourceRunFootLeft;
	public AudioSource m_audioSourceFallToPit;
	public AudioSource m_audioSourceScream;
	public AudioSource m_audioSourceAkuRaPoPo;

	public Animation m_animation;
	public AnimationClip m_animRun;
	public AnimationClip m_animStrafeLeft;
	public AnimationClip m_animStrafeRight;
	public AnimationClip m_animSlide;
	public AnimationClip m_animJumpUp;
	public AnimationClip m_animJumpDown;
	public AnimationClip m_animDied;
	public AnimationClip m_animDiedBumped;
	public AnimationClip m_animIdleStand;
	public AnimationClip m_animIdleStretching;
	public AnimationClip m_animRunWavingLeft;
	public AnimationClip m_animRunWavingRight;

	public float m_animWaveTime = 3f;

	/// <summary>
	/// Duration of a jump or slide state, in seconds. The Delay fields below are the minimum time
	/// between two starts. With defaults 1 and 1.2, a slide started at t=10 may end at 11, and the
	/// next slide may start at 11.2.
	/// </summary>
	public float m_slideSpeedTime = 1f;
	public float m_jumpSpeedTime = 1f;

	public float m_slideDelay = 1.2f;
	public float m_jumpDelay = 1.2f;

	public float m_animRunSpeed = 1f;
	public float m_animStrafeSpeed = 1f;
	public float m_animJumpUpSpeed = 1f;
	public float m_animJumpDownSpeed = 1f;
	public float m_animSlideSpeed = 1f;
	public float m_animDieSpeed = 1f;
	public float m_animDieBumpedSpeed = 1f;
	public float m_animIdleStandSpeed = 1f;
	public float m_animIdleStretchingSpeed = 1f;

	public float m_slideCollHeight = 0.7f;
	public float m_slideCollCenter = 0.35f;

	/// <summary>
	/// Used as a velocity, not a height. ActJumpUp sets it as upward speed, and ActSlide uses its
	/// negative to pull an airborne avatar down.
	/// </summary>
	public float m_jumpMaxHeight = 9.4438f;
	/// <summary>
	/// Lateral speed in units per second. Each strafe moves the target by 1 along the lane's right
	/// vector, so with the default of 2 one lane change takes 0.5 s.
	/// </summary>
	public float m_strafeSpeed = 2f;

	public float m_audioFootSpeed = 0.16f;

	/// <summary>
	/// The bottom checker casts 0.15 down to set m_isGrounded. The top checker casts 2 up, and a
	/// hit there keeps a slide from ending under a low obstacle.
	/// </summary>
	public Transform m_checkerBottom;
	public LayerMask m_maskBottom;

	public Transform m_checkerTop;
	public LayerMask m_maskTop;

	public LaneComponent m_currLane;

	public AvatarGender m_gender;
	public AvatarType m_type;

	public UISprite m_uiSWindowCrack;

	public ThemeManager m_themeManager;

	public ParticleSystem m_particleOptimis;
	public int m_particleOptimisNum = 10;

	public float[] m_distanceTutorial = new float[] { 17f, 47f, 77f, 107f, 137f, 167f };

	private CapsuleCollider m_capsuleColl;
	private InputSwipeDetector m_inputSwipeScript;
	private CameraLook m_camLookScript;
	private MeshCollections m_meshCollection;

	/// <summary>
	/// m_targetStrafeRightDir is +1, -1 or 0 (idle). The two distances are running lateral offsets
	/// that change by ±1 per strafe and are never reset, so only their difference matters.
	/// </summary>
	private float m_targetStrafeRightDir;
	private float m_targetStrafeDist;
	private float m_currStrafeDist;

	private float m_lastJumpTime;
	private float m_lastSlideTime;

	/// <summary>
	/// Collider height and centre captured in Awake. Every action except a slide restores them.
	/// </summary>
	private float m_defCollHeight;
	private float m_defCollCenter;

	private LanlaViaW m_lanlaViaWScript;

	private AnimState m_animState;
	private bool m_isLanding;
	private bool m_isStrafing;

	/// <summary>
	/// m_isLanlaViaWActive makes each lane change remove pits. m_isLanlaViaWReposition keeps Update
	/// pushing the avatar to one edge lane.
	/// </summary>
	private bool m_isLanlaViaWActive;
	private bool m_isLanlaViaWReposition;

	/// <summary>
	/// Keeps ActRun from starting a second footstep coroutine while one is looping.
	/// </summary>
	private bool m_isPlayingSoundfoot;

	/// <summary>
	/// Set to 15π ≈ 47.12 in Awake. In a curve, each frame turns 90 * moveDistance / m_circleAround
	/// degrees, so a full 90° turn takes about 47.12 units of run distance.
	/// </summary>
	private float m_circleAround;
	private float m_rotDist;
	private bool m_isSFXFootFlood;
	private bool m_isFlood;

	private bool m_isTutorial;
	private bool m_isCheckingFlood = true;

	private int m_idxTutorial;

	void Awake()
	{
		m_meshCollection = GetComponent<MeshCollections>();
		// Picks the skin mesh by costume index. SwitchCostume repeats this lookup when the costume
		// changes.
		m_renderer.sharedMesh = m_meshCollection.skins[GameManager.IdxCostume];

		m_isTutorial = GameManager.IsTutorial;

		// default value
		m_runSpeed = GameConfig.avatarRunSpeed;
		m_circleAround = 3f * Mathf.PI / 2f * 10f;
		m_capsuleColl = (CapsuleCollider)collider;
		m_inputSwipeScript = GetComponent<InputSwipeDetector>();
		m_camLookScript = Camera.main.GetComponent<CameraLook>();

		// Captured before any slide can shrink the collider, so these values are the standing
		// shape.
		m_defCollHeight = m_capsuleColl.height;
		m_defCollCenter = m_capsuleColl.center.y;

		// On a retry, only the avatar whose gender matches LastGender becomes GameManager.avatar,
		// subscribes to volume changes and plays the stretching idle. The CameoAvatar component is
		// disabled on every avatar in this branch, whatever its type.
		if (GameManager.isRetry) {
			if (GameManager.LastGender == m_gender) {
				m_uiSWindowCrack.alpha = 0f;
				m_renderer.enabled = true;
				GameManager.avatar = this;
				SetVolSFXAvatar(GameManager.volPercentage);
				GameManager.setVolSFX += SetVolSFXAvatar;
				ActIdleStretching();
			}
			GetComponent<CameoAvatar>().enabled = false;
		} else {
			m_renderer.enabled = true;
			// Outside a retry, each MAIN avatar subscribes to volume and drops CameoAvatar, and
			// only the one matching LastGender is registered. CAMEO avatars keep CameoAvatar and
			// drop AvatarSelect instead.
			switch (m_type) {
			case AvatarType.MAIN:
				m_uiSWindowCrack.alpha = 0f;
				if (m_gender == GameManager.LastGender) {
					GameManager.avatar = this;
					ActIdleStretching();
				} else {
					ActIdleStand();
				}
				GetComponent<CameoAvatar>().enabled = false;
				SetVolSFXAvatar(GameManager.volPercentage);
				GameManager.setVolSFX += SetVolSFXAvatar;
				break;
			case AvatarType.CAMEO:
				GetComponent<AvatarSelect>().enabled = false;
				break;
			}
		}
		// Update stays off until the component is enabled again. RunToTarget's idle check then
		// switches to the run animation on the first frame.
		enabled = false;
	}

	// Use this for initialization
	void Start ()
	{
		// Adding 1 to the full distance makes the step at least as large as the projected distance
		// that CheckFXFlood compares against. In a flood theme, the splash therefore starts
		// immediately.
		if (m_themeManager.activeTheme.isFlood) {
			float moveDist = Vector3.Distance (EnvironmentGenerator.Instance.firstGroundCover.transform.position, this.transform.position) + 1f;
			CheckFXFlood (moveDist);
		} else {
			CheckFXFlood (0f);
		}
	}

	// Update is called once per frame
	void Update ()
	{			
		if (!m_isAlive) {
			return;
		}

		// During the special event, a male avatar is moved to the rightmost lane and a female to
		// the leftmost. Each coroutine waits for the current strafe to end, then moves one lane or
		// clears the flag at the edge.
		if (m_isLanlaViaWReposition) {
			switch (m_gender) {
			case AvatarGender.MALE:
				if (m_currLane.neighborRight != null) {
					StartCoroutine (GoToRightMost ());
				} else {
					m_isLanlaViaWReposition = false;
				}
				break;
			case AvatarGender.FEMALE:
				if (m_currLane.neighborLeft != null) {
					StartCoroutine (GoToLeftMost ());
				} else {
					m_isLanlaViaWReposition = false;
				}
				break;
			}
		}

		// Dropping more than 1 unit below the current lane counts as a pit fall: the body is
		// frozen and the fall sound plays. A null lane ends the run without the falling behaviour.
		if (m_currLane != null) {
			if (transform.position.y - m_currLane.transform.position.y < -1) {
				m_audioSourceFallToPit.Play ();
				ActDie (ObstacleModel.NONE, true);
				return;
			}
		} else {
			ActDie (ObstacleModel.NONE, false);
			return;
		}

		m_isGrounded = Physics.Raycast(m_checkerBottom.position, -Vector3.up, 0.15f, m_maskBottom.value);

		// No input is taken on pit lanes. Input is checked in the order left, right, up, down, so
		// at most one action starts per frame. A strafe needs a neighbour lane, a jump needs
		// ground and the jump delay, and a slide needs the slide delay.
		if (!m_currLane.isPit) {
			if (IsInputLeft () && m_currLane.neighborLeft != null) {
				if (m_isKeyLREnabled) {
					StrafeLeft ();
				}
			} else if (IsInputRight () && m_currLane.neighborRight != null) {
				if (m_isKeyLREnabled) {
					StrafeRight ();
				}
			} else if (IsInputUp () && !IsJumping () && IsReadyToJump ()) {
				if (m_isKeyUDEnabled) {
					ActJumpUp ();
				}
			} else if (IsInputDown () && !IsSliding () && IsReadyToSlide ()) {
				if (m_isKeyUDEnabled) {
					ActSlide ();
				}
			}
		}

		// The lateral strafe step is applied before the forward step, and both run every frame
		// regardless of the animation state.
		if (m_isStrafing) {
			StrafeToTarget ();
		}
		RunToTarget ();

		switch (m_animState) {
		case AnimState.RUN:
			break;

		// ActJumpDown fires once on the way down, guarded by m_isLanding. The state returns to RUN
		// when the avatar is grounded after the peak or when m_jumpSpeedTime has passed, whichever
		// comes first.
		case AnimState.JUMP:
			if (IsReachPeak () && !m_isLanding) {
				ActJumpDown ();
			}
			if (m_isGrounded && IsReachPeak ()) {
				ActRun ();
			}
			if (IsJumpFinish ()) {
				ActRun ();
			}
			break;

		case AnimState.SLIDE:
			// The slide ends only after its duration and when nothing on m_maskTop lies within 2
			// units above the top checker. Otherwise the short collider stays.
			if (IsSlideFinish () && !Physics.Raycast(m_checkerTop.position, Vector3.up, 2, m_maskTop.value)) {
				ActRun ();
			}
			break;
		}
	}

	void OnCollisionEnter (Collision collision)
	{
		// During the special event obstacles never kill, and a dead runner is not killed again.
		if (GameManager.IsLanlaViaWActive || !m_isAlive) {
			return;
		}

		// Full-body hazards always kill with the full camera shake, whatever the contact point.
		if (collision.gameObject.tag == GameManager.TAG_HAZARD_FULLBODY) {
			Obstacle obstacle = collision.gameObject.GetComponentInChildren<Obstacle> ();
			ObstacleModel obstacleModel = obstacle.obstacleModel;

			GameManager.SendAnalytics ("Die:Obstacle:Name:" + obstacle.gameObject.name);
			GameManager.SendAnalytics ("Die:Obstacle:Moving:" + obstacle.isMoving);
			GameManager.SendAnalytics ("Die:Obstacle:Slideable:" + obstacle.isSlideable);
			GameManager.SendAnalytics ("Die:Obstacle:Jumpable:" + obstacle.isJumpable);

			m_camLookScript.m_cameraShake = GameManager.CAM_SHAKE;
			ActDie (obstacleModel, false);
		} else if (collision.gameObject.tag == GameManager.TAG_HAZARD_FRONT) {
			Obstacle obstacle = collision.gameObject.GetComponentInChildren<Obstacle> ();
			ObstacleModel obstacleModel;
			if (obstacle != null) {
				obstacleModel = collision.gameObject.GetComponentInChildren<Obstacle> ().obstacleModel;

				GameManager.SendAnalytics ("Die:Obstacle:Name:" + obstacle.gameObject.name);
				GameManager.SendAnalytics ("Die:Obstacle:Moving:" + obstacle.isMoving);
				GameManager.SendAnalytics ("Die:Obstacle:Slideable:" + obstacle.isSlideable);
				GameManager.SendAnalytics ("Die:Obstacle:Jumpable:" + obstacle.isJumpable);
			} else {
				obstacleModel = ObstacleModel.STATIC;
			}

			Vector3 v3 = collision.contacts [0].thisCollider.transform.position;
			Vector3 contactPointPosition = collision.contacts [0].point;

			// Only contacts at least 20% of the capsule height above the collider's transform
			// count. For example, with height 2 the contact must be 0.4 or more above it,
			// otherwise the hit is ignored. The contact is then flattened to that height, so the
			// angle is measured horizontally.
			if (collision.contacts [0].point.y - v3.y >= 0.2f * m_capsuleColl.height) {
				contactPointPosition.y = v3.y;

				Vector3 forward = collision.contacts [0].thisCollider.transform.forward;
				Vector3 contactVect = contactPointPosition - v3;
				// The cross product's y component is positive for contacts on the right of
				// forward, so the angle runs from -180 to 180 with right hits positive. Within
				// ±30° is a head-on hit and kills.
				float sign = Mathf.Sign(Vector3.Cross(forward, contactVect).y);
				float angle = Vector3.Angle(forward, contactVect) * sign;

				if (angle >= -30 && angle <= 30) {
					m_camLookScript.m_cameraShake = GameManager.CAM_SHAKE;
					ActDie (obstacleModel, false);
				} else if (angle > 30 && angle <= 179) {
					m_camLookScript.m_cameraShake = 0.05f;
					if (m_isStrafing && m_currLane.neighborLeft != null) {
						StrafeLeft ();
						PlaySoundBump (obstacleModel);
					} else {
						ActDie (obstacleModel, false);
					}
				} else if (angle < -30 && angle >= -179) {
					m_camLookScript.m_cameraShake = 0.05f;
					if (m_isStrafing && m_currLane.neighborRight != null) {
						StrafeRight ();
						PlaySoundBump (obstacleModel);
					} else {
						ActDie (obstacleModel, false);
					}
				} else if (m_targetStrafeRightDir > 0) {
					m_camLookScript.m_cameraShake = 0.05f;
					if (m_isStrafing && m_currLane.neighborLeft != null) {
						StrafeLeft ();
						PlaySoundBump (obstacleModel);
					} else {
						ActDie (obstacleModel, false);
					}
				} else {
					m_camLookScript.m_cameraShake = 0.05f;
					if (m_isStrafing && m_currLane.neighborRight != null) {
						StrafeRight ();
						PlaySoundBump (obstacleModel);
					} else {
						ActDie (obstacleModel, false);
					}
				}
			}
		}
	}
		
	void OnDestroy ()
	{
		// MAIN avatars always subscribe and on a retry the one of the last gender does whatever
		// its type, so every avatar unsubscribes here; removing a handler never added does nothing.
		GameManager.setVolSFX -= SetVolSFXAvatar;
	}

	public bool IsRunning ()
	{
		return m_animState == AnimState.RUN;
	}

	public bool IsJumping ()
	{
		return m_animState == AnimState.JUMP;
	}

	public bool IsSliding ()
	{
		return m_animState == AnimState.SLIDE;
	}

	public void SwitchCostume ()
	{
		m_renderer.sharedMesh = m_meshCollection.skins [GameManager.IdxCostume];
	}

	/// <summary>
	/// Call order matters: flood effects are cleared first, then left/right input is locked and
	/// repositioning starts in Update, and pits next to the middle lane are removed at once.
	/// StopEventSpecialJ turns the left/right gate back on, whatever its earlier value.
	/// </summary>
	public void StartEventSpecialJ(LanlaViaW lanlaViaW)
	{
		RemoveFXFlood ();

		m_lanlaViaWScript = lanlaViaW;
		m_isLanlaViaWActive = true;
		m_isLanlaViaWReposition = true;
		m_isKeyLREnabled = false;

		RemoveSurroundingPit ();
	}

	public void StopEventSpecialJ()
	{
		m_lanlaViaWScript = null;
		m_isLanlaViaWActive = false;
		m_isLanlaViaWReposition = false;
		m_isKeyLREnabled = true;
	}

	/// <summary>
	/// GetButtonDown is true only in the frame the button goes down. The named buttons must exist
	/// in the Input Manager, or Unity throws.
	/// </summary>
	private bool IsInputUp ()
	{
		return Input.GetButtonDown ("Jump") || m_inputSwipeScript.IsSwipeUp ();
	}

	private bool IsInputDown ()
	{
		return Input.GetButtonDown ("Slide") || m_inputSwipeScript.IsSwipeDown ();
	}

	private bool IsInputLeft ()
	{
		return Input.GetButtonDown ("Left") || m_inputSwipeScript.IsSwipeLeft ();
	}

	private bool IsInputRight ()
	{
		return Input.GetButtonDown ("Right") || m_inputSwipeScript.IsSwipeRight ();
	}

	private bool IsJumpFinish ()
	{
		return m_lastJumpTime + m_jumpSpeedTime <= Time.time;
	}

	private bool IsSlideFinish ()
	{
		return m_lastSlideTime + m_slideSpeedTime <= Time.time;
	}

	/// <summary>
	/// ActSlide resets m_lastJumpTime to 0, so right after a slide only the grounded check can
	/// block a jump. ActJumpUp does the same for slides, so a slide can cut a jump short.
	/// </summary>
	private bool IsReadyToJump ()
	{
		return m_lastJumpTime + m_jumpDelay <= Time.time && m_isGrounded;
	}

	private bool IsReadyToSlide ()
	{
		return m_lastSlideTime + m_slideDelay <= Time.time;
	}

	/// <summary>
	/// True once the body falls faster than 0.1 units per second, which lets the landing clip start
	/// slightly after the real apex.
	/// </summary>
	private bool IsReachPeak ()
	{
		return IsJumping() && rigidbody.velocity.y <= -0.1f;
	}

	private bool IsWavingTime ()
	{
		return m_distanceFromTrigWave < 15f;
	}
	
	public void ActIdleStand ()
	{
		m_animation [m_animIdleStand.name].speed = m_animIdleStandSpeed;
		m_animation [m_animIdleStand.name].wrapMode = WrapMode.Loop;
		m_animation.CrossFade (m_animIdleStand.name);
	}

	public void ActIdleStretching ()
	{
		m_animation [m_animIdleStretching.name].speed = m_animIdleStretchingSpeed;
		m_animation [m_animIdleStretching.name].wrapMode = WrapMode.Loop;
		m_animation.CrossFade (m_animIdleStretching.name);
	}
	
	private void ActRun ()
	{
		if (m_isSFXFootFlood) {
			m_vfxSplashWater.particleSystem.loop = true;
			m_vfxSplashWater.particleSystem.Play ();
		}
		m_capsuleColl.height = m_defCollHeight;
		m_capsuleColl.center = Vector3.up * m_defCollCenter;

		m_animState = AnimState.RUN;
		// The waving clip is used only while waving is active and the avatar is on the edge lane
		// on that side. The waving clip starts at the run clip's current time, so the step rhythm
		// does not jump.
		if (IsWavingTime ()) {
			if (m_isWavingRight && m_currLane.neighborRight == null) {
				m_animation [m_animRunWavingRight.name].time = m_animation [m_animRun.name].time;
				m_animation [m_animRunWavingRight.name].speed = m_animRunSpeed;
				m_animation [m_animRunWavingRight.name].wrapMode = WrapMode.Loop;
				m_animation.CrossFade (m_animRunWavingRight.name);
			} else if (m_isWavingLeft && m_currLane.neighborLeft == null) {
				m_animation [m_animRunWavingLeft.name].time = m_animation [m_animRun.name].time;
				m_animation [m_animRunWavingLeft.name].speed = m_animRunSpeed;
				m_animation [m_animRunWavingLeft.name].wrapMode = WrapMode.Loop;
				m_animation.CrossFade (m_animRunWavingLeft.name);
			} else {
				m_animation [m_animRun.name].speed = m_animRunSpeed;
				m_animation [m_animRun.name].wrapMode = WrapMode.Loop;
				m_animation.CrossFade (m_animRun.name);
			}
		} else {
			m_animation [m_animRun.name].speed = m_animRunSpeed;
			m_animation [m_animRun.name].wrapMode = WrapMode.Loop;
			m_animation.CrossFade (m_animRun.name);
		}

		// Only one footstep loop runs. It ends by itself when the state leaves RUN and clears the
		// flag.
		if (!m_isPlayingSoundfoot) {
			StartCoroutine (PlaySoundFoot ());
		}
	}
	
	/// <summary>
	/// Like ActRun, but forces the waving clip without checking the lane or the waving time.
	/// </summary>
	private void ActRunWaveLeft ()
	{
		if (m_isSFXFootFlood) {
			m_vfxSplashWater.particleSystem.loop = true;
			m_vfxSplashWater.particleSystem.Play ();
		}
		m_capsuleColl.height = m_defCollHeight;
		m_capsuleColl.center = Vector3.up * m_defCollCenter;

		m_animState = AnimState.RUN;
		m_animation[m_animRunWavingLeft.name].speed = m_animRunSpeed;
		m_animation[m_animRunWavingLeft.name].wrapMode = WrapMode.Loop;
		m_animation.CrossFade (m_animRunWavingLeft.name);

		if (!m_isPlayingSoundfoot) {
			StartCoroutine (PlaySoundFoot ());
		}
	}

	private void ActRunWaveRight ()
	{
		if (m_isSFXFootFlood) {
			m_vfxSplashWater.particleSystem.loop = true;
			m_vfxSplashWater.particleSystem.Play ();
		}
		m_capsuleColl.height = m_defCollHeight;
		m_capsuleColl.center = Vector3.up * m_defCollCenter;

		m_animState = AnimState.RUN;
		m_animation[m_animRunWavingRight.name].speed = m_animRunSpeed;
		m_animation[m_animRunWavingRight.name].wrapMode = WrapMode.Loop;
		m_animation.CrossFade (m_animRunWavingRight.name);

		if (!m_isPlayingSoundfoot) {
			StartCoroutine (PlaySoundFoot ());
		}
	}
	
	private void ActJumpUp ()
	{
		// Turning loop off lets the splash particles already emitted finish instead of cutting
		// them.
		if (m_isSFXFootFlood) {
			m_vfxSplashWater.particleSystem.loop = false;
		}
		m_capsuleColl.height = m_defCollHeight;
		m_capsuleColl.center = Vector3.up * m_defCollCenter;

		m_lastJumpTime = Time.time;
		m_lastSlideTime = 0;

		m_animState = AnimState.JUMP;
		m_isLanding = false;
		m_animation[m_animJumpUp.name].speed = m_animJumpUpSpeed;
		m_animation[m_animJumpUp.name].wrapMode = WrapMode.ClampForever;
		m_animation.CrossFade (m_animJumpUp.name);

		m_audioSourceJump.Play ();

		// Replaces the whole velocity, clearing any horizontal component. Forward motion is not
		// affected because RunToTarget moves the transform directly.
		rigidbody.velocity = new Vector3 (0f, m_jumpMaxHeight, 0f);
	}
	
	private void ActJumpDown ()
	{
		m_isLanding = true;
		m_animation[m_animJumpDown.name].speed = m_animJumpDownSpeed;
		m_animation[m_animJumpDown.name].wrapMode = WrapMode.ClampForever;
		m_animation.CrossFade (m_animJumpDown.name);
	}
	
	private void ActSlide ()
	{
		// Sliding in mid-air forces a fast drop, using the same speed as the jump, so the slide
		// starts near the ground.
		if (!m_isGrounded) {
			rigidbody.velocity = new Vector3 (0f, -m_jumpMaxHeight, 0f);
		}

		m_capsuleColl.height = m_slideCollHeight;
		m_capsuleColl.center = Vector3.up * m_slideCollCenter;

		m_lastJumpTime = 0;
		m_lastSlideTime = Time.time;

		m_animState = AnimState.SLIDE;
		m_isLanding = false;
		m_animation[m_animSlide.name].speed = m_animSlideSpeed;
		m_animation[m_animSlide.name].wrapMode = WrapMode.ClampForever;
		m_animation.CrossFade (m_animSlide.name);

		m_audioSourceSlide.Play ();
	}

	private void ActDie (ObstacleModel obstacleModel = ObstacleModel.NONE, bool isFalling = false)
	{
		// particle stop
		if (m_isSFXFootFlood) {
			m_vfxSplashWater.particleSystem.loop = false;
		}
		// Pausing the lane manager happens first, so lanes stop advancing in the same frame the
		// avatar dies.
		m_laneCurveManager.isPaused = true;

		m_capsuleColl.height = m_defCollHeight;
		m_capsuleColl.center = Vector3.up * m_defCollCenter;

		m_animState = AnimState.DIE;
		// A pit fall freezes the body where it is and disables collisions. Any other death clears
		// the position freeze so physics can push the body.
		if (isFalling) {
			m_capsuleColl.enabled = false;
			rigidbody.detectCollisions = false;
			rigidbody.useGravity = false;
			rigidbody.constraints |= RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ;
		} else {
			rigidbody.constraints &= ~(RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ);
		}

		m_isAlive = false;
		switch (obstacleModel) {
		case ObstacleModel.STATIC:
			m_audioSourceAkuRaPoPo.PlayDelayed(2.15f);
			m_animation[m_animDied.name].speed = m_animDieSpeed;
			m_animation[m_animDied.name].wrapMode = WrapMode.ClampForever;
			m_animation.CrossFade(m_animDied.name);
			break;
		// Vehicle deaths detach the avatar from physics, parent it to the camera facing backwards,
		// and play the bumped-to-camera tween. OnBumpedToCameraComplete then shows the window
		// crack and plays the drop tween.
		case ObstacleModel.KOPAJA:
		case ObstacleModel.CAR:
			m_capsuleColl.enabled = false;
			rigidbody.detectCollisions = false;
			rigidbody.useGravity = false;
			rigidbody.constraints |= RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ;

			m_animation[m_animDiedBumped.name].speed = m_animDieSpeed;
			m_animation[m_animDiedBumped.name].wrapMode = WrapMode.Loop; // fixed magic (to enable bouce loop again after switch animation) -- actually not a magic, prelix for loop bounce
			m_animation.CrossFade(m_animDiedBumped.name);

			transform.parent = m_camLookScript.transform;
			transform.forward = -m_camLookScript.transform.forward;
			m_itweenBumpedToCamera.Play ();
			break;
		case ObstacleModel.NONE:
		default:
			m_audioSourceAkuRaPoPo.PlayDelayed(2.15f);
			m_animation[m_animDied.name].speed = m_animDieSpeed;
			m_animation[m_animDied.name].wrapMode = WrapMode.ClampForever;
			m_animation.CrossFade(m_animDied.name);
			break;
		}

		PlaySoundBump (obstacleModel);
		StartCoroutine (ShowGameOver ());

		GameManager.SendAnalytics ("Die:Gender:" + (m_gender == AvatarGender.MALE ? "Male" : "Female"));
		GameManager.SendAnalytics ("Die:Pit:" + (isFalling ? "True" : "False"));
		// Update can reach here with a null lane, hence the guard. A lane is labelled Left when it
		// has no left neighbour, Right when it has no right neighbour, and Middle otherwise.
		if (m_currLane != null) {
			GameManager.SendAnalytics ("Die:Lane:" + (m_currLane.neighborLeft == null ? "Left" : m_currLane.neighborRight == null ? "Right" : "Middle"));
		} else {
			GameManager.SendAnalytics ("Die:Lane:Null");
		}

		// *special value
		GameManager.SendAnalytics ("Die:Multiplier", GameManager.BarMultiplier);
		GameManager.SendAnalytics ("Die:Jokowi Count", GameManager.jokowiCount);
		GameManager.SendAnalytics ("Die:Theme Index:" + ThemeManager.instance.activeIndex);
		GameManager.SendAnalytics ("Result:Distance", GameManager.runDistance);
		GameManager.SendAnalytics ("Result:Real Score", GameManager.score);
	}
	
	private void StrafeLeft()
	{
		// The lane changes at once, while the position catches up over later frames in
		// StrafeToTarget. Repeated presses or a bounce adjust the target by ±1, so a reversal
		// mid-strafe heads back to the earlier lane.
		m_isStrafing = true;
		m_capsuleColl.height = m_defCollHeight;
		m_capsuleColl.center = Vector3.up * m_defCollCenter;
		m_currLane = m_currLane.neighborLeft;
		m_targetStrafeRightDir = -1;
		m_targetStrafeDist -= 1;
		m_animation[m_animStrafeLeft.name].speed = m_animStrafeSpeed;
		m_animation[m_animStrafeLeft.name].wrapMode = WrapMode.Once;
		// The strafe clip plays now. The run or waving clip is queued to start after it completes,
		// using the same edge-lane waving rule as ActRun.
		m_animation.PlayQueued (m_animStrafeLeft.name, QueueMode.PlayNow);
		if (IsWavingTime ()) {
			if (m_isWavingRight && m_currLane.neighborRight == null) {
				m_animation.PlayQueued (m_animRunWavingRight.name, QueueMode.CompleteOthers).speed = m_animRunSpeed;
			} else if (m_isWavingLeft && m_currLane.neighborLeft == null) {
				m_animation.PlayQueued (m_animRunWavingLeft.name, QueueMode.CompleteOthers).speed = m_animRunSpeed;
			} else {
				m_animation.PlayQueued (m_animRun.name, QueueMode.CompleteOthers).speed = m_animRunSpeed;
			}
		} else {
			m_animation.PlayQueued (m_animRun.name, QueueMode.CompleteOthers).speed = m_animRunSpeed;
		}

		m_audioSourceStrafeLeft.Play ();
	}

	/// <summary>
	/// Mirror of StrafeLeft, moving the target by +1 toward the right neighbour.
	/// </summary>
	private void StrafeRight ()
	{
		m_isStrafing = true;
		m_capsuleColl.height = m_defCollHeight;
		m_capsuleColl.center = Vector3.up * m_defCollCenter;
		m_currLane = m_currLane.neighborRight;
		m_targetStrafeRightDir = 1;
		m_targetStrafeDist += 1;
		m_animation[m_animStrafeRight.name].speed = m_animStrafeSpeed;
		m_animation[m_animStrafeRight.name].wrapMode = WrapMode.Once;
		m_animation.PlayQueued (m_animStrafeRight.name, QueueMode.PlayNow);
		if (IsWavingTime ()) {
			if (m_isWavingRight && m_currLane.neighborRight == null) {
				m_animation.PlayQueued (m_animRunWavingRight.name, QueueMode.CompleteOthers).speed = m_animRunSpeed;
			} else if (m_isWavingLeft && m_currLane.neighborLeft == null) {
				m_animation.PlayQueued (m_animRunWavingLeft.name, QueueMode.CompleteOthers).speed = m_animRunSpeed;
			} else {
				m_animation.PlayQueued (m_animRun.name, QueueMode.CompleteOthers).speed = m_animRunSpeed;
			}
		} else {
			m_animation.PlayQueued (m_animRun.name, QueueMode.CompleteOthers).speed = m_animRunSpeed;
		}

		m_audioSourceStrafeRight.Play ();
	}

	/// <summary>
	/// Used both for deaths and for non-fatal side bounces. NONE and unknown models share the
	/// static bump sound.
	/// </summary>
	private void PlaySoundBump(ObstacleModel obstacleModel = ObstacleModel.NONE) {
		switch (obstacleModel) {
		case ObstacleModel.STATIC:
			m_audioSourceDieBump.Play ();
			break;
		case ObstacleModel.KOPAJA:
			m_audioSourceDieBumpBounce.Play ();
			break;
		case ObstacleModel.CAR:
			m_audioSourceDieBumpVehicle.Play ();
			break;
		case ObstacleModel.NONE:
		default:
			m_audioSourceDieBump.Play ();
			break;
		}
	}

	private void RunToTarget ()
	{
		// The first frame after the component is enabled still has the idle clip playing, so this
		// switches to running.
		if (m_animation.IsPlaying (m_animIdleStretching.name)) {
			ActRun ();
		}

		// On a straight lane, the distance left is the horizontal gap to targetDestination,
		// projected on the lane's forward axis so lateral offset is ignored.
		if (!m_currLane.isCurveLane) {
			Vector3 v3 = m_currLane.targetDestination;
			Vector3 pointDiff = new Vector3 (v3.x - transform.position.x, 0, v3.z - transform.position.z);
			pointDiff = Vector3.Project (pointDiff, m_currLane.transform.forward);
			float distDiff = pointDiff.magnitude;

			float moveDistance = m_runSpeed * Time.deltaTime;

			CheckFXFlood (moveDistance);

			if (GameManager.isStartCountTime) {
				GameManager.runDistance += moveDistance;

				// Tutorial prompts fire at cumulative run distances 17, 47, 77, 107, 137 and 167,
				// walking m_distanceTutorial from the front.
				if (m_isTutorial) {
					// Crossing a threshold trims this frame's step by the overshoot, so score and
					// movement stop at the prompt distance, although runDistance keeps the full
					// step. For example, 16.8 to 17.3 with a step of 0.5 gives a step of 0.2.
					// Entries 0–1 show the up prompt, 2–3 down, 4 right and 5 left, and after the
					// last the tutorial is turned off globally.
					if (GameManager.runDistance >= m_distanceTutorial [m_idxTutorial]) {
						moveDistance -= (GameManager.runDistance - m_distanceTutorial [m_idxTutorial]);
						if (m_idxTutorial == 0 || m_idxTutorial == 1) {
							m_uiTutorialScript.ShowTutorialUp ();
						} else if (m_idxTutorial == 2 || m_idxTutorial == 3) {
							m_uiTutorialScript.ShowTutorialDown ();
						} else if (m_idxTutorial == 4) {
							m_uiTutorialScript.ShowTutorialRight ();
						} else {
							m_uiTutorialScript.ShowTutorialLeft ();
						}

						if (m_idxTutorial < m_distanceTutorial.Length - 1) {
							m_idxTutorial++;
						} else {
							m_isTutorial = false;
							GameManager.IsTutorial = false;
						}
					}
				}
				GameManager.score += moveDistance;

				if (IsWavingTime ()) {
					// A value of exactly 0 starts waving by calling ActRun. Once the counter
					// reaches 15, the plain run clip is restored the next time it is not playing.
					if (m_distanceFromTrigWave == 0 && IsRunning ()) {
						ActRun ();
					}
					m_distanceFromTrigWave += moveDistance;	
				} else {
					if (!m_animation.IsPlaying (m_animRun.name) && IsRunning ()) {
						ActRun ();
					}
				}
			}

			transform.position += transform.forward * moveDistance;

			// When the step reaches the end of the lane, the lane is marked disposed and the next
			// one in front becomes current. The overshoot is not trimmed.
			if (moveDistance >= distDiff) {
				m_currLane.MarkAsDisposed();
				m_currLane = m_currLane.neighborFront;

				if (m_isLanlaViaWActive) {
					RemoveSurroundingPit();
				}
			}
		} else {
			// Curve pieces add nothing to runDistance or score and skip the flood check. Example:
			// moveDistance 0.4 turns 90 * 0.4 / 47.12 ≈ 0.76°, negative for a left curve.
			Vector3 pivot = m_currLane.curvePivot;
			float moveDistance = m_runSpeed * Time.deltaTime;
			float rotAngle360 = 90 * moveDistance / m_circleAround;
			bool isFinish = false;
			if (m_currLane.isCurveRight) {
				m_rotDist += rotAngle360;
				// m_rotDist accumulates the turn; once it passes ±90 this frame's step is cut by
				// the overshoot, so the turn totals exactly 90, and the curve lane is finished.
				if (m_rotDist > 90) {
					rotAngle360 -= m_rotDist - 90;
					isFinish = true;
				}
			} else {
				rotAngle360 *= -1;
				m_rotDist += rotAngle360;
				if (m_rotDist < -90) {
					rotAngle360 -= m_rotDist + 90;
					isFinish = true;
				}
			}

			// After rotating around the pivot, the avatar is pushed along its right axis so its
			// distance from the pivot returns to LANE_CURVE_LENGTH.
			transform.RotateAround (pivot, Vector3.up, rotAngle360);
			Vector3 dist = transform.position - pivot;
			if (m_currLane.isCurveRight) {
				transform.position += (-transform.right * (GameConfig.LANE_CURVE_LENGTH - dist.magnitude));
			} else {
				transform.position += (transform.right * (GameConfig.LANE_CURVE_LENGTH - dist.magnitude));
			}
			// At the end, the heading snaps to the next lane's rotation, removing any rounding
			// left from the curve.
			if (isFinish) {
				m_rotDist = 0;
				m_currLane.MarkAsDisposed();
				m_currLane = m_currLane.neighborFront;
				transform.rotation = m_currLane.transform.rotation;
			}
		}
	}

	private void StrafeToTarget() {
		Vector3 pos = transform.position;
		float strafeDist = m_strafeSpeed * Time.deltaTime * m_targetStrafeRightDir;
		m_currStrafeDist += strafeDist;

		// Overshoot is trimmed and the offset snapped to the target. Example: speed 2, dt 0.03,
		// target 1, offset 0.96: the step of 0.06 reaches 1.02, is cut to 0.04, and strafing
		// stops. Height is kept, so jumps are unaffected.
		if ((m_targetStrafeRightDir > 0 && m_currStrafeDist >= m_targetStrafeDist) || (m_targetStrafeRightDir < 0 && m_currStrafeDist <= m_targetStrafeDist)) {
			m_isStrafing = false;
			m_targetStrafeRightDir = 0;
			strafeDist -= m_currStrafeDist - m_targetStrafeDist;
			m_currStrafeDist = m_targetStrafeDist;
		}
		pos += m_currLane.transform.right * strafeDist;
		pos.y = transform.position.y;

		transform.position = pos;
	}

	private void RemoveSurroundingPit ()
	{
		// Expects the middle lane to have both neighbours. The pits on each side are removed with
		// the smoke effect.
		LaneComponent middlePit = m_currLane.GetMiddleLane ();
		if (middlePit != null) {
			// show smoke vfx
			middlePit.neighborLeft.RemovePit (m_vfxSmoke);
			middlePit.neighborRight.RemovePit (m_vfxSmoke);
		}
	}

	public void OnBumpedToCameraComplete ()
	{
		m_uiSWindowCrack.alpha = 1f;
		m_itweenDropFromCamera.Play ();
	}

	private void SetVolSFXAvatar (float volPercentage)
	{
		// Strafe and footstep sounds play at half the global percentage and the rest at full. For
		// example, 0.8 gives footsteps 0.4 and the jump 0.8.
		m_audioSourceJump.volume = volPercentage * 1f;
		m_audioSourceSlide.volume = volPercentage * 1f;
		m_audioSourceStrafeLeft.volume = volPercentage * 0.5f;
		m_audioSourceStrafeRight.volume = volPercentage * 0.5f;
		m_audioSourceDieBump.volume = volPercentage * 1f;
		m_audioSourceDieBumpVehicle.volume = volPercentage * 1f;
		m_audioSourceDieBumpBounce.volume = volPercentage * 1f;
		m_audioSourceRunFootRight.volume = volPercentage * 0.5f;
		m_audioSourceRunFootLeft.volume = volPercentage * 0.5f;
		m_audioSourceFallToPit.volume = volPercentage * 1f;
		m_audioSourceScream.volume = volPercentage * 1f;
		m_audioSourceAkuRaPoPo.volume = volPercentage * 1f;
	}

	private void CheckFXFlood(float moveDistance = 0)
	{
		// Flood effects are frozen during the special event, which clears them with RemoveFXFlood.
		if (GameManager.IsLanlaViaWActive) {
			return;
		}

		// The splash starts when this frame's step reaches the first ground cover and stops when
		// it reaches the last one once the theme is no longer flood. Distances are unsigned
		// projections on the lane's forward axis, so a cover behind the avatar also counts by its
		// distance.
		if (m_themeManager.activeTheme.isFlood) {
			if (!m_isSFXFootFlood) {
				Vector3 v3 = EnvironmentGenerator.Instance.firstGroundCover.transform.position;
				Vector3 pointDiff = new Vector3 (v3.x - transform.position.x, 0, v3.z - transform.position.z);
				pointDiff = Vector3.Project (pointDiff, m_currLane.transform.forward);
				float distDiff = pointDiff.magnitude;

				if (moveDistance >= distDiff) {
					m_vfxSplashWater.particleSystem.loop = true;
					m_vfxSplashWater.particleSystem.Play ();
					m_isSFXFootFlood = true;
					m_audioSourceRunFootLeft.clip = m_audioClipRunFootLeftFlood;
					m_audioSourceRunFootRight.clip = m_audioClipRunFootRightFlood;
				}
			}
		} else if (m_isSFXFootFlood) {
			Vector3 v3 = EnvironmentGenerator.Instance.lastGroundCover.transform.position;
			Vector3 pointDiff = new Vector3 (v3.x - transform.position.x, 0, v3.z - transform.position.z);
			pointDiff = Vector3.Project (pointDiff, m_currLane.transform.forward);
			float distDiff = pointDiff.magnitude;

			if (moveDistance >= distDiff) {
				m_vfxSplashWater.particleSystem.loop = false;
				m_isSFXFootFlood = false;
				m_audioSourceRunFootLeft.clip = m_audioClipRunFootLeftNormal;
				m_audioSourceRunFootRight.clip = m_audioClipRunFootRightNormal;
			}
		}
	}

	/// <summary>
	/// Unlike CheckFXFlood, switches back to normal footsteps at once, whatever the avatar's
	/// position.
	/// </summary>
	private void RemoveFXFlood()
	{		
		m_isSFXFootFlood = false;
		m_vfxSplashWater.particleSystem.loop = false;
		m_audioSourceRunFootLeft.clip = m_audioClipRunFootLeftNormal;
		m_audioSourceRunFootRight.clip = m_audioClipRunFootRightNormal;
	}

	IEnumerator GoToLeftMost()
	{
		// do-while waits at least one frame, so the strafe checked is the one Update may just have
		// started.
		do {
			yield return null;
		} while (m_isStrafing);

		if (m_currLane.neighborLeft != null) {
			StrafeLeft();
		} else {
			m_isLanlaViaWReposition = false;
		}
	}

	IEnumerator GoToRightMost()
	{
		do {
			yield return null;
		} while (m_isStrafing);

		if (m_currLane.neighborRight != null) {
			StrafeRight();
		} else {
			m_isLanlaViaWReposition = false;
		}
	}

	/// <summary>
	/// Alternates right and left foot sounds every m_audioFootSpeed seconds (default 0.16, about 6
	/// steps a second). It stops after the wait in which the state leaves RUN.
	/// </summary>
	IEnumerator PlaySoundFoot() {
		m_isPlayingSoundfoot = true;
		bool isRightFoot = true;
		while (IsRunning ()) {
			if (isRightFoot) {
				m_audioSourceRunFootRight.Play();
			} else {
				m_audioSourceRunFootLeft.Play();
			}
			isRightFoot = !isRightFoot;

			yield return new WaitForSeconds (m_audioFootSpeed);
		}
		m_isPlayingSoundfoot = false;
	}

	IEnumerator ShowGameOver()
	{
		// The music is stopped with a 5-second argument while the death plays out. The high score
		// is checked before the Result scene loads.
		GameManager.audioManager.StopBGM (5f);
		yield return new WaitForSeconds (5f);
		GameManager.CheckHiScore ();
		LevelLoader.LoadLevelWithLoading ("Result");
	}
}
