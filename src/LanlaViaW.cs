/*
 * Drives a runner that moves along its own forward axis to a spot beside the player avatar and
 * keeps pace with it. While running alongside, it copies the avatar's jump and slide input, plays
 * random look and wave variations, and knocks out hazards and ground cover it touches. When its
 * show time is up, it speeds off ahead and destroys itself. Update runs a state machine through
 * SHOWING, RUNNING, HIDING and DISPOSING, with a second state, m_animState, gating input and clip
 * choice during RUNNING. Start copies speeds and jump and slide timings from GameManager.avatar,
 * so that avatar must exist when this object starts.
 */
using System.Collections;
using UnityEngine;

public class LanlaViaW : MonoBehaviour
{
    /// <summary>
    /// Collider size during the approach. Awake applies it, and SHOWING swaps to m_boxCollSizeOnRun
    /// on arrival, so the deeper footprint (8 versus 3 with the defaults) only lasts until the
    /// object reaches the avatar.
    /// </summary>
    public Vector3 m_boxCollSizeOnStart = new Vector3(3.0f, 1.5f, 8.0f);
    public Vector3 m_boxCollSizeOnRun = new Vector3(3.0f, 1.5f, 3.0f);
    /// <summary>
    /// Speed in units per second for SHOWING and HIDING. Start sets it from the avatar speed times
    /// m_runSpeedDifferenceIn, and the switch to HIDING resets it with m_runSpeedDifferenceOut.
    /// RUNNING ignores it and reads the avatar's live speed.
    /// </summary>
    [HideInInspector]
    public float m_runSpeed;

    public GameObject m_vfxSmoke;
    public GameObject m_vfxFallingLeaves;

    // ANIMATIONS
    public Animation m_animation;
    public AnimationClip m_animRun;
    public AnimationClip m_animRunLookLeft;
    public AnimationClip m_animRunLookRight;
    public AnimationClip m_animRunWaving;
    public AnimationClip m_animStrafeLeft;
    public AnimationClip m_animStrafeRight;
    public AnimationClip m_animSlide;
    public AnimationClip m_animJumpUp;
    public AnimationClip m_animJumpDown;
    public float m_animRunSpeed = 1.0f;
    public float m_animRunLookLeftSpeed = 1.0f;
    public float m_animRunLookRightSpeed = 1.0f;
    public float m_animRunWavingSpeed = 1.0f;
    public float m_animStrafeSpeed = 1.0f;
    public float m_animSlideSpeed = 1.0f;
    public float m_animJumpUpSpeed = 1.0f;
    public float m_animJumpDownSpeed = 1.0f;

    /// <summary>
    /// Seconds spent in RUNNING before HIDING. m_tickShow counts up to this value, and
    /// GameManager.PercentageTimeShowJ reports the fraction reached.
    /// </summary>
    public float m_timeShow = 10.0f;
    /// <summary>
    /// Multipliers on the avatar's run speed. With the defaults and an avatar speed of 10, the
    /// approach runs at 40 and the exit at 15.
    /// </summary>
    public float m_runSpeedDifferenceIn = 4.0f;
    public float m_runSpeedDifferenceOut = 1.5f;
    /// <summary>
    /// Forward offset of the target spot from the avatar. The sideways offset is fixed at 1 unit:
    /// to the avatar's left when it is MALE, and to its right otherwise.
    /// </summary>
    public float m_distanceToAvatar = 1.0f;
    /// <summary>
    /// Seconds a look or wave variation is held before RUNNING returns to the plain run. Those
    /// clips use ClampForever, so they do not end by themselves.
    /// </summary>
    public float m_animLookLeftSpeedTime = 3.0f;
    public float m_animLookRightSpeedTime = 3.0f;
    public float m_animWavingSpeedTime = 3.0f;
    
    public AudioSource m_audioSourceFanfare;

    private InputSwipeDetector m_inputSwipeDetector;
    private BoxCollider m_boxColl;
    private CameraLook m_camLookScript;
    private MeshCollections m_meshCollections;

    private enum AnimState { RUN, SLIDE, JUMP };
    private bool m_isGrounded;
    private float m_slideSpeedTime;
    private float m_jumpSpeedTime;
    private float m_slideDelay;
    private float m_jumpDelay;
    /// <summary>
    /// Time.time stamps of the last jump and slide. Each action zeroes the other's stamp, so the
    /// finish and ready checks treat the other action as long past.
    /// </summary>
    private float m_lastJumpTime;
    private float m_lastSlideTime;
    private float m_jumpMaxHeight;
    private float m_lastLookLeftTime;
    private float m_lastLookRightTime;
    private float m_lastWaveTime;
    private AnimState m_animState;

    /// <summary>
    /// m_state is not assigned before Update unless Start finds no lane, so it begins at SHOWING,
    /// the enum's zero value.
    /// </summary>
    private enum UpdateState { SHOWING, RUNNING, HIDING, DISPOSING };
    UpdateState m_state;
    /// <summary>
    /// Cleared on entering DISPOSING so the destroy coroutine is started once.
    /// </summary>
    private bool m_isActive;
    private bool m_isLanding;
    private float m_tickShow;

    private void Awake()
    {
        m_meshCollections = GetComponent<MeshCollections>();
        m_camLookScript = Camera.main.GetComponent<CameraLook>();
        m_inputSwipeDetector = GetComponent<InputSwipeDetector>();
        m_boxColl = GetComponent<BoxCollider>();
        m_boxColl.size = m_boxCollSizeOnStart;

        // Applies the current volume first, since the event only reports later changes.
        SetVolSFXAvatar(GameManager.volPercentage);
        GameManager.setVolSFX += SetVolSFXAvatar;

        SkinnedMeshRenderer renderer = GetComponentInChildren<SkinnedMeshRenderer>();
        // Skin choice by score: above 50000 uses skins[1], and 50000 or less uses skins[0], so
        // MeshCollections needs at least two meshes.
        if (GameManager.score > 50000)
        {
            renderer.sharedMesh = m_meshCollections.skins[1];
        }
        else
        {
            renderer.sharedMesh = m_meshCollections.skins[0];
        }        
    }

    /// <summary>
    /// Jump and slide timings are copied once here. Only the run speed is read from the avatar
    /// again later, in RUNNING and at the switch to HIDING.
    /// </summary>
    private void Start()
    {
        m_audioSourceFanfare.Play();

        m_isActive = true;
        m_tickShow = 0.0f;

        Avatar avatar = GameManager.avatar;
        m_runSpeed = avatar.m_runSpeed * m_runSpeedDifferenceIn;

        m_slideSpeedTime = avatar.m_slideSpeedTime;
        m_jumpSpeedTime = avatar.m_jumpSpeedTime;
        m_slideDelay = avatar.m_slideDelay;
        m_jumpDelay = avatar.m_jumpDelay;
        m_jumpMaxHeight = avatar.m_jumpMaxHeight;

        // With no current lane, the object goes straight to DISPOSING and is destroyed from the
        // next Update. Otherwise it starts the run loop while m_state stays at SHOWING.
        if (GameManager.avatar.m_currLane == null)
        {
            m_state = UpdateState.DISPOSING;
        }
        else
        {
            ActRun();
        }
    }

    private void Update()
    {
        // After DISPOSING, m_isActive is false, so nothing more runs while the destroy coroutine
        // waits for the frame to end.
        if (m_isActive)
        {
            switch (m_state)
            {
                case UpdateState.SHOWING:
                    #region SHOWING

                    Vector3 destination;
                    if(GameManager.avatar.m_gender == Avatar.AvatarGender.MALE)
                    {
                        destination = GameManager.avatar.transform.position + (-GameManager.avatar.transform.right * 1.0f) + (GameManager.avatar.transform.forward * m_distanceToAvatar);
                    }
                    else
                    {
                        destination = GameManager.avatar.transform.position + (GameManager.avatar.transform.right * 1.0f) + (GameManager.avatar.transform.forward * m_distanceToAvatar);
                    }

                    Vector3 diff = destination - transform.position;
                    // Only the part of the gap along this object's forward axis counts, so
                    // sideways and vertical differences to the target never move it.
                    diff = Vector3.Project(diff, transform.forward);

                    float mag = diff.magnitude;
                    float curSpeed = m_runSpeed * Time.deltaTime;

                    // Snaps onto the target when this frame's step reaches or passes it. At a
                    // speed of 40 and 0.02 s per frame, the step is 0.8, so any remaining gap of
                    // 0.8 or less closes exactly. Otherwise it steps forward, whichever side of
                    // the target it is on.
                    if (curSpeed >= mag)
                    {
                        transform.position += diff;
                        // Arrival ends SHOWING and shrinks the collider to its running size.
                        m_state = UpdateState.RUNNING;
                        m_boxColl.size = m_boxCollSizeOnRun;
                    }
                    else
                    {
                        transform.position += transform.forward * curSpeed;
                    }

                    #endregion
                    break;
                case UpdateState.RUNNING:
                    #region RUNNING

                    if (GameManager.avatar.m_gender == Avatar.AvatarGender.MALE)
                    {
                        destination = GameManager.avatar.transform.position + (-GameManager.avatar.transform.right * 1.0f) + (GameManager.avatar.transform.forward * m_distanceToAvatar);
                    }
                    else
                    {
                        destination = GameManager.avatar.transform.position + (GameManager.avatar.transform.right * 1.0f) + (GameManager.avatar.transform.forward * m_distanceToAvatar);
                    }

                    diff = destination - transform.position;
                    diff = Vector3.Project(diff, transform.forward);

                    mag = diff.magnitude;
                    // RUNNING keeps pace using the avatar's current speed rather than m_runSpeed,
                    // so a gap up to one avatar step per frame closes exactly.
                    curSpeed = GameManager.avatar.m_runSpeed * Time.deltaTime;

                    if (curSpeed >= mag)
                    {
                        transform.position += diff;
                    }
                    else
                    {
                        transform.position += transform.forward * curSpeed;
                    }

                    // While m_animState is RUN and no look or wave clip plays, this picks again
                    // every frame. One pick in four only restarts the run fade, so a variation
                    // usually begins within a few frames.
                    if (IsRunning() && !m_animation.IsPlaying(m_animRunLookLeft.name) &&
                        !m_animation.IsPlaying(m_animRunLookRight.name) &&
                        !m_animation.IsPlaying(m_animRunWaving.name) && !IsJumping() && !IsSliding())
                    {
                        CrossFadeAnimRun();
                    }

                    // Update variables
                    m_isGrounded = GameManager.avatar.m_isGrounded;

                    // Input handling
                    if (IsInputUp() && !IsJumping() && IsReadyToJump())
                    {
                        // Jump takes priority: if up and down arrive in the same frame, the jump
                        // happens and the slide is skipped. Jumping needs the mirrored grounded
                        // flag and m_jumpDelay elapsed since the last jump.
                        ActJumpUp();
                    }
                    else if (IsInputDown() && !IsSliding() && IsReadyToSlide())
                    {
                        // A slide may interrupt a jump, because ActSlide pushes an airborne body
                        // back down.
                        ActSlide();
                    }

                    switch (m_animState)
                    {
                        case AnimState.RUN:
                        default:
                            // Look and wave clips leave m_animState at RUN, so they are detected
                            // by IsPlaying. Once their hold time passes, ActRun restores the loop
                            // and the random pick resumes.
                            if (((m_animation.IsPlaying(m_animRunLookLeft.name)) && IsLookLeftFinish()) ||
                                ((m_animation.IsPlaying(m_animRunLookRight.name)) && IsLookRightFinish()) ||
                                ((m_animation.IsPlaying(m_animRunWaving.name)) && IsWaveFinish()))
                            {
                                ActRun();
                            }
                            break;
                        case AnimState.JUMP:
                            // Falling starts the jump-down clip. The jump returns to RUN either
                            // when grounded while falling or when m_jumpSpeedTime has passed since
                            // takeoff, whichever comes first.
                            if (IsReachPeak() && !m_isLanding)
                            {
                                ActJumpDown();
                            }
                            if (m_isGrounded && IsReachPeak())
                            {
                                ActRun();
                            }
                            if (IsJumpFinish())
                            {
                                ActRun();
                            }
                            break;
                        case AnimState.SLIDE:
                            if (IsSlideFinish())
                            {
                                ActRun();
                            }
                            break;
                    }

                    m_tickShow += Time.deltaTime;
                    // Leftover time is carried over when the show ends; for example, 10.03 s
                    // against a 10 s limit leaves 0.03. The object then switches to HIDING at the
                    // exit speed and updates the shared game flags below.
                    if (m_tickShow >= m_timeShow)
                    {
                        // With looping off, the particle system finishes its current cycle instead
                        // of emitting again.
                        m_vfxFallingLeaves.particleSystem.loop = false;

                        m_tickShow -= m_timeShow;
                        m_state = UpdateState.HIDING;
                        ActRun();

                        m_runSpeed = GameManager.avatar.m_runSpeed * m_runSpeedDifferenceOut;

                        // prepare the options as if the avatar is still at the next level
                        LaneGenerator.Instance.GenerateLanes(true, true, true);
                        LaneGenerator.Instance.GenerateLanes(true, true, true);

                        // prepare the options as if the avatar is already at the next level
                        ThemeManager.instance.CycleTheme();
                        LaneGenerator.Instance.GenerateLanes(true, true, true);
                        LaneGenerator.Instance.GenerateLanes(true, true, true);
                        LaneGenerator.Instance.minGenerateRange = 90.0f;

                        GameManager.followerScript.StopEventSpecialJ();
                        GameManager.camTargetLookScript.StopEventSpecialJ();

                        // Progress is pinned at 1, and the hiding flag is raised. OnTriggerEnter
                        // reads that flag, and NPCAnimGeneral reads it when a tagged character
                        // starts SHOWING.
                        GameManager.PercentageTimeShowJ = 1.0f;
                        GameManager.avatar.m_isKeyLREnabled = true;
                        GameManager.isLanlaViaWHiding = true;

                        GameManager.audioManager.StopAmbientLanlaViaW();
                    }
                    else
                    {
                        // Progress fraction for the rest of the game; for example, 2.5 s into a 10
                        // s show gives 0.25.
                        GameManager.PercentageTimeShowJ = m_tickShow / m_timeShow;
                    }

                    #endregion
                    break;
                case UpdateState.HIDING:
                    #region HIDING

                    // Exit target is 80 units ahead of the avatar. At 1.5 times the avatar speed
                    // of 10, this object gains 5 units per second, so from 1 unit ahead it needs
                    // about 16 s if the avatar keeps that speed.
                    destination = GameManager.avatar.transform.position + (GameManager.avatar.transform.forward * 80.0f);
                    diff = destination - transform.position;
                    diff = Vector3.Project(diff, transform.forward);

                    mag = diff.magnitude;
                    curSpeed = m_runSpeed * Time.deltaTime;

                    if (curSpeed >= mag)
                    {
                        transform.position += diff;
                        // Reaching the exit target hands off to DISPOSING on the next Update.
                        m_state = UpdateState.DISPOSING;
                    }
                    else
                    {
                        transform.position += transform.forward * curSpeed;
                    }

                    #endregion
                    break;
                case UpdateState.DISPOSING:
                default:
                    #region DISPOSING

                    // Clearing the flag first stops later frames from starting the coroutine again
                    // before Destroy takes effect.
                    m_isActive = false;
                    StartCoroutine(DestroyMe());

                    #endregion
                    break;
            }
        }//if(m_isActive)
    }

    /// <summary>
    /// Front and full-body hazards are removed with a smoke puff and a small camera shake. The
    /// smoke sits at the hazard's position, but at the smoke prefab's own height. Ground cover is
    /// always removed, with smoke only while not hiding and while the avatar's theme index is 2.
    /// </summary>
    void OnTriggerEnter(Collider coll)
    {
        if (coll.tag == GameManager.TAG_HAZARD_FRONT || coll.tag == GameManager.TAG_HAZARD_FULLBODY)
        {
            Vector3 pos = coll.transform.position;
            pos.y = m_vfxSmoke.transform.position.y;
            Instantiate(m_vfxSmoke, pos, coll.transform.rotation);

            // Every object with a hazard tag needs an ObstacleTemplate; otherwise GetComponent
            // returns null and this call throws.
            coll.gameObject.GetComponent<ObstacleTemplate>().DestroyObstacle();

            m_camLookScript.m_cameraShake = 0.05f;
        }
        else if(coll.tag == GameManager.TAG_GROUND_COVER)
        {
            if(!GameManager.isLanlaViaWHiding && GameManager.avatar.m_themeManager.activeIndex == 2)
            {
                Vector3 pos = coll.transform.position;
                pos.y = m_vfxSmoke.transform.position.y;
                Instantiate(m_vfxSmoke, pos, coll.transform.rotation);
            }

            // Objects tagged as ground cover likewise need a GroundCover component.
            coll.gameObject.GetComponent<GroundCover>().RemoveCover();
        }
    }

    void OnDestroy()
    {
        GameManager.setVolSFX -= SetVolSFXAvatar;
    }

    /// <summary>
    /// These three checks report m_animState, not which clip is actually playing.
    /// </summary>
    public bool IsRunning()
    {
        return m_animState == AnimState.RUN;
    }

    public bool IsJumping()
    {
        return m_animState == AnimState.JUMP;
    }

    public bool IsSliding()
    {
        return m_animState == AnimState.SLIDE;
    }

    /// <summary>
    /// True on the frame the Jump button goes down, or when the swipe detector on this object
    /// reports an up swipe.
    /// </summary>
    private bool IsInputUp()
    {
        return Input.GetButtonDown("Jump") || m_inputSwipeDetector.IsSwipeUp();
    }

    private bool IsInputDown()
    {
        return Input.GetButtonDown("Slide") || m_inputSwipeDetector.IsSwipeDown();
    }

    /// <summary>
    /// Each finish check compares a stamp plus a duration with the current time. For example, a
    /// look started at 12.0 with a 3 s hold finishes at 15.0.
    /// </summary>
    private bool IsLookLeftFinish()
    {
        return m_lastLookLeftTime + m_animLookLeftSpeedTime <= Time.time;
    }
    private bool IsLookRightFinish()
    {
        return m_lastLookRightTime + m_animLookRightSpeedTime <= Time.time;
    }
    private bool IsWaveFinish()
    {
        return m_lastWaveTime + m_animWavingSpeedTime <= Time.time;
    }

    private bool IsJumpFinish()
    {
        return m_lastJumpTime + m_jumpSpeedTime <= Time.time;
    }

    private bool IsSlideFinish()
    {
        return m_lastSlideTime + m_slideSpeedTime <= Time.time;
    }

    /// <summary>
    /// Because ActSlide zeroes m_lastJumpTime, a jump right after a slide passes the delay check
    /// and only needs the grounded flag.
    /// </summary>
    private bool IsReadyToJump()
    {
        return (m_lastJumpTime + m_jumpDelay <= Time.time) && m_isGrounded;
    }

    private bool IsReadyToSlide()
    {
        // Unlike jumping, sliding has no grounded requirement.
        return m_lastSlideTime + m_slideDelay <= Time.time;
    }

    /// <summary>
    /// Reads the Rigidbody on this object. The body only counts as past the peak once it falls at
    /// 0.1 units per second or faster, so the moment of zero vertical speed at the top does not
    /// qualify.
    /// </summary>
    private bool IsReachPeak()
    {
        return IsJumping() && rigidbody.velocity.y <= -0.1f;
    }

    #region Animation

    public void ActRun()
    {
        m_animState = AnimState.RUN;

        m_animation[m_animRun.name].speed = m_animRunSpeed;
        m_animation[m_animRun.name].wrapMode = WrapMode.Loop;
        // The 0.5 s crossfade is also used by the look and wave variations, while jump and slide
        // use CrossFade's default length.
        m_animation.CrossFade(m_animRun.name, 0.5f);
    }

    private void ActRunLookLeft()
    {
        // The stamp starts the hold timer that IsLookLeftFinish checks. m_animState is left at
        // RUN.
        m_lastLookLeftTime = Time.time;

        m_animation[m_animRunLookLeft.name].speed = m_animRunLookLeftSpeed;
        m_animation[m_animRunLookLeft.name].wrapMode = WrapMode.ClampForever;
        m_animation.CrossFade(m_animRunLookLeft.name, 0.5f);
    }

    private void ActRunLookRight()
    {
        m_lastLookRightTime = Time.time;

        m_animation[m_animRunLookRight.name].speed = m_animRunLookRightSpeed;
        m_animation[m_animRunLookRight.name].wrapMode = WrapMode.ClampForever;
        m_animation.CrossFade(m_animRunLookRight.name, 0.5f);
    }

    private void ActRunWaving()
    {
        m_lastWaveTime = Time.time;

        m_animation[m_animRunWaving.name].speed = m_animRunWavingSpeed;
        m_animation[m_animRunWaving.name].wrapMode = WrapMode.ClampForever;
        m_animation.CrossFade(m_animRunWaving.name, 0.5f);
    }

    private void ActJumpUp()
    {
        // Zeroing m_lastSlideTime makes IsSlideFinish true and lets a slide follow at once. The
        // velocity below sets zero horizontal speed and m_jumpMaxHeight as the upward speed.
        m_lastJumpTime = Time.time;
        m_lastSlideTime = 0.0f;

        m_animState = AnimState.JUMP;
        m_isLanding = false;

        m_animation[m_animJumpUp.name].speed = m_animJumpUpSpeed;
        m_animation[m_animJumpUp.name].wrapMode = WrapMode.ClampForever;
        m_animation.CrossFade(m_animJumpUp.name);

        // Set the velocity directly so it will reach the desired height every time
        rigidbody.velocity = new Vector3(0.0f, m_jumpMaxHeight, 0.0f);
    }

    /// <summary>
    /// Only swaps the clip. m_animState stays JUMP until a landing check in RUNNING calls ActRun.
    /// </summary>
    private void ActJumpDown()
    {
        m_animation[m_animJumpDown.name].speed = m_animJumpDownSpeed;
        m_animation[m_animJumpDown.name].wrapMode = WrapMode.ClampForever;
        m_animation.CrossFade(m_animJumpDown.name);
    }

    private void ActSlide()
    {
        // In the air, the body is driven down at the jump speed so the slide starts by dropping.
        // On the ground, velocity is left untouched.
        if (!m_isGrounded)
        {
            rigidbody.velocity = new Vector3(0.0f, -m_jumpMaxHeight, 0.0f);
        }

        // Zeroing the jump stamp means the following jump passes its delay check, as long as
        // Time.time exceeds m_jumpDelay.
        m_lastJumpTime = 0.0f;
        m_lastSlideTime = Time.time;

        m_animState = AnimState.SLIDE;
        m_isLanding = false;

        m_animation[m_animSlide.name].speed = m_animSlideSpeed;
        m_animation[m_animSlide.name].wrapMode = WrapMode.ClampForever;
        m_animation.CrossFade(m_animSlide.name);
    }

    #endregion

    private void SetVolSFXAvatar(float volPercentage)
    {
        // AudioSource.volume uses a 0 to 1 range, so the shared percentage is applied unchanged as
        // that fraction.
        m_audioSourceFanfare.volume = volPercentage * 1.0f;
    }

    private IEnumerator DestroyMe()
    {
        // Waiting until the end of the frame keeps IsLanlaViaWActive true for the rest of this
        // frame.
        yield return new WaitForEndOfFrame();
        GameManager.IsLanlaViaWActive = false;

        Destroy(gameObject);
    }

    // random look left / right / waving
    private void CrossFadeAnimRun()
    {
        // The integer Random.Range excludes its maximum, giving 0 to 3. Look left, look right,
        // wave and plain run each have a 1 in 4 chance.
        int randIdx = Random.Range(0, 4);
        if (randIdx == 0)
        {
            ActRunLookLeft();
        }
        else if (randIdx == 1)
        {
            ActRunLookRight();
        }
        else if(randIdx == 2)
        {
            ActRunWaving();
        }
        else
        {
            ActRun();
        }
    }
}
