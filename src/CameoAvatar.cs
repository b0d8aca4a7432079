/*
 * Moves a companion runner alongside GameManager.avatar and copies the player's jump and slide
 * input, using its own rigidbody and the Animation of its Avatar component. Start copies the jump
 * and slide timings once from GameManager.avatar; only the RUNNING state reads the player's run
 * speed again every frame. Update runs the state machine: SHOWING closes the gap along the cameo's
 * forward axis, RUNNING keeps pace and switches animations, HIDING runs to 80 units ahead of the
 * player, and DISPOSING destroys the object at the end of the frame. The Act methods set
 * m_animState and crossfade clips, and the Is helpers compare Time.time with the last jump and
 * slide times.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Companion runner shown for a while next to the player. It copies jump and slide timings from
/// GameManager.avatar, takes its run speed from the LanlaViaW script, and walks through SHOWING,
/// RUNNING, HIDING and DISPOSING.
/// </summary>
public class CameoAvatar : MonoBehaviour
{
    /// <summary>
    /// Which action clip is playing; the RUNNING state checks it every frame to decide when to go
    /// back to running.
    /// </summary>
    enum AnimState
    {
        RUN,
        SLIDE,
        JUMP
    }

    enum UpdateState
    {
        SHOWING,
        RUNNING,
        HIDING,
        DISPOSING
    }

    /// <summary>
    /// Must be assigned before Start, which reads its run speed.
    /// </summary>
    [HideInInspector]
    public LanlaViaW m_lanlaViaWScript;

    Avatar m_avatarScript;
    InputSwipeDetector m_inputSwipeDetector;
    bool m_isGrounded;

    float m_runSpeed;
    float m_slideSpeedTime;
    float m_jumpSpeedTime;
    float m_slideDelay;
    float m_jumpDelay;
    /// <summary>
    /// m_lastJumpTime and m_lastSlideTime hold the Time.time at which the last jump or slide began;
    /// starting one sets the other to 0, so the other's delay no longer blocks it.
    /// </summary>
    float m_lastJumpTime;
    float m_lastSlideTime;
    float m_jumpMaxHeight;

    AnimState m_animState;
    UpdateState m_state;
    /// <summary>
    /// Cleared on disposal so Update stops and DestroyMe is started only once.
    /// </summary>
    bool m_isActive;
    bool m_isLanding;
    /// <summary>
    /// Seconds spent in RUNNING, compared against m_lanlaViaWScript.m_timeShow.
    /// </summary>
    float m_tickShow;

    // ================================================== Monobehaviour
    // Awake is called on entering level
    void Awake()
    {
        m_inputSwipeDetector = GetComponent<InputSwipeDetector>();

        // This Avatar supplies only the clips and clip speeds; the gameplay values are taken from
        // GameManager.avatar.
        m_avatarScript = GetComponent<Avatar>();
    }

    // Use this for initialization
    void Start()
    {
        m_isActive = true;
        m_tickShow = 0f;

        Avatar avatarScript = GameManager.avatar;

        m_runSpeed = m_lanlaViaWScript.m_runSpeed;
        m_slideSpeedTime = avatarScript.m_slideSpeedTime;
        m_jumpSpeedTime = avatarScript.m_jumpSpeedTime;
        m_slideDelay = avatarScript.m_slideDelay;
        m_jumpDelay = avatarScript.m_jumpDelay;
        m_jumpMaxHeight = avatarScript.m_jumpMaxHeight;

        // If the player has no current lane, the cameo skips running and disposes of itself on its
        // first Update.
        if(GameManager.avatar.m_currLane == null)
            m_state = UpdateState.DISPOSING;
        else
            ActRun();
    }

    void Update()
    {
        Vector3 targetPos;

        if(m_isActive)
        {
            switch(m_state)
            {
                case UpdateState.SHOWING:
                    // Target is 2 units to the player's left when the player is male, and 2 units
                    // to the right otherwise.
                    if(GameManager.avatar.m_gender == Avatar.AvatarGender.MALE)
                    {
                        targetPos = GameManager.avatar.transform.position +
                            -GameManager.avatar.transform.right * 2f;
                    }
                    else
                    {
                        targetPos = GameManager.avatar.transform.position +
                            GameManager.avatar.transform.right * 2f;
                    }
                    
                    Vector3 tempDir = (targetPos - transform.position);
                    
                    // Only the gap along the cameo's own forward axis counts, so it never steers
                    // sideways. For example, at a run speed of 10 and a delta time of 0.02 it
                    // advances 0.2 per frame; once the gap is 0.2 or less it snaps level and
                    // enters RUNNING.
                    tempDir = Vector3.Project(tempDir, transform.forward);
                    
                    float dist = tempDir.magnitude;
                    float travel = m_runSpeed * Time.deltaTime;
                    if(travel >= dist)
                    {
                        transform.position += tempDir;
                        m_state = UpdateState.RUNNING;
                    }
                    else
                        transform.position += transform.forward * travel;
                    break;

                case UpdateState.RUNNING:
                    if(GameManager.avatar.m_gender == Avatar.AvatarGender.MALE)
                    {
                        targetPos = GameManager.avatar.transform.position +
                            -GameManager.avatar.transform.right * 2f;
                    }
                    else
                    {
                        targetPos = GameManager.avatar.transform.position +
                            GameManager.avatar.transform.right * 2f;
                    }
                    
                    tempDir = (targetPos - transform.position);
                    
                    tempDir = Vector3.Project(tempDir, transform.forward);
                    
                    dist = tempDir.magnitude;
                    // Uses the player's current run speed instead of the speed copied at Start, so
                    // it keeps pace as the player speeds up.
                    travel = GameManager.avatar.m_runSpeed * Time.deltaTime;
                    if(travel >= dist)
                        transform.position += tempDir;
                    else
                        transform.position += transform.forward * travel;
                    
                    // ambil ground dari pemain
                    m_isGrounded = GameManager.avatar.m_isGrounded;
                    
                    // input jump dan slide
                    if(IsInputUp() &&
                        !IsJumping() &&
                        IsReadyToJump())
                    {
                        ActJumpUp();
                    }
                    else if(IsInputDown() &&
                        !IsSliding() &&
                        IsReadyToSlide())
                    {
                        // A slide is checked only when the jump branch did not fire this frame.
                        ActSlide();
                    }

                    // check animasi
                    switch(m_animState)
                    {
                    case AnimState.RUN: break;
                    
                    case AnimState.JUMP:
                        // During a jump it switches to the jump-down clip once it starts falling,
                        // then back to running when grounded while falling or once m_jumpSpeedTime
                        // has passed since takeoff.
                        if(IsReachPeak() && !m_isLanding)
                            ActJumpDown();
                        
                        if(m_isGrounded && IsReachPeak())
                            ActRun();
                        
                        if(IsJumpFinish())
                            ActRun();
                        break;
                    
                    case AnimState.SLIDE:
                        if(IsSlideFinish())
                            ActRun();
                        break;
                    }

                    // ticker untuk menghilang
                    m_tickShow += Time.deltaTime;
                    // The overflow is kept by subtracting instead of resetting to zero; the run
                    // speed is reset to the LanlaViaW value for the HIDING run.
                    if(m_tickShow >= m_lanlaViaWScript.m_timeShow)
                    {
                        m_tickShow -= m_lanlaViaWScript.m_timeShow;
                        m_state = UpdateState.HIDING;
                        m_runSpeed = m_lanlaViaWScript.m_runSpeed;
                        ActRun();
                    }
                    break;

                case UpdateState.HIDING:
                    // Runs toward a point 80 units ahead of the player; reaching it moves to
                    // DISPOSING.
                    targetPos = GameManager.avatar.transform.position +
                        GameManager.avatar.transform.forward * 80f;
                    
                    tempDir = (targetPos - transform.position);
                    
                    tempDir = Vector3.Project(tempDir, transform.forward);
                    
                    dist = tempDir.magnitude;
                    travel = m_runSpeed * Time.deltaTime;
                    if(travel >= dist)
                    {
                        transform.position += tempDir;
                        m_state = UpdateState.DISPOSING;
                    }
                    else
                        transform.position += transform.forward * travel;
                    break;

                case UpdateState.DISPOSING:
                default:
                    // Clearing m_isActive means this case runs once, so only one DestroyMe
                    // coroutine starts.
                    m_isActive = false;
                    StartCoroutine(DestroyMe());
                    break;
            }
        }
    }

    bool IsRunning()
    {
        return m_animState == AnimState.RUN;
    }

    bool IsJumping()
    {
        return m_animState == AnimState.JUMP;
    }

    bool IsSliding()
    {
        return m_animState == AnimState.SLIDE;
    }

    bool IsJumpFinish()
    {
        // A jump at 10 s with a m_jumpSpeedTime of 0.8 counts as finished from 10.8 s.
        return m_lastJumpTime + m_jumpSpeedTime <= Time.time;
    }

    bool IsSlideFinish()
    {
        return m_lastSlideTime + m_slideSpeedTime <= Time.time;
    }

    bool IsReadyToJump()
    {
        // Besides the delay, a jump needs ground contact, copied from the player.
        return m_lastJumpTime + m_jumpDelay <= Time.time && m_isGrounded;
    }

    bool IsReadyToSlide()
    {
        return m_lastSlideTime + m_slideDelay <= Time.time;
    }

    bool IsReachPeak()
    {
        // The peak counts as reached once the vertical velocity is -0.1 or lower, meaning the
        // cameo is falling.
        return IsJumping() && rigidbody.velocity.y <= -0.1f;
    }

    bool IsInputUp()
    {
        return Input.GetButtonDown("Jump") || m_inputSwipeDetector.IsSwipeUp();
    }

    bool IsInputDown()
    {
        return Input.GetButtonDown("Slide") || m_inputSwipeDetector.IsSwipeDown();
    }

    /// <summary>
    /// Called from Start, after a jump or slide ends, and on the switch to HIDING; it loops the run
    /// clip at the avatar's run-clip speed.
    /// </summary>
    public void ActRun()
    {
        // animasi
        m_animState = AnimState.RUN;
        m_avatarScript.m_animation[m_avatarScript.m_animRun.name].speed = m_avatarScript.m_animRunSpeed;
        m_avatarScript.m_animation[m_avatarScript.m_animRun.name].wrapMode = WrapMode.Loop;
        m_avatarScript.m_animation.CrossFade(m_avatarScript.m_animRun.name);
    }

    /// <summary>
    /// Sets m_jumpMaxHeight as an upward velocity, not as a height, and zeroes horizontal velocity
    /// because Update moves the transform directly.
    /// </summary>
    void ActJumpUp()
    {
        m_lastJumpTime = Time.time;
        m_lastSlideTime = 0;
        
        // animasi
        m_animState = AnimState.JUMP;
        m_isLanding = false;
        m_avatarScript.m_animation[m_avatarScript.m_animJumpUp.name].speed = m_avatarScript.m_animJumpUpSpeed;
        m_avatarScript.m_animation[m_avatarScript.m_animJumpUp.name].wrapMode = WrapMode.Once;
        m_avatarScript.m_animation.CrossFade(m_avatarScript.m_animJumpUp.name);
        
        // sentakan lompatan
        rigidbody.velocity = new Vector3(0, m_jumpMaxHeight, 0);
    }

    void ActJumpDown()
    {
        m_isLanding = true;
        // animasi
        m_avatarScript.m_animation[m_avatarScript.m_animJumpDown.name].speed = m_avatarScript.m_animJumpDownSpeed;
        m_avatarScript.m_animation[m_avatarScript.m_animJumpDown.name].wrapMode = WrapMode.Once;
        m_avatarScript.m_animation.CrossFade(m_avatarScript.m_animJumpDown.name);
    }

    void ActSlide()
    {
        // Sliding in mid-air pushes the cameo down at the same speed a jump launches it up.
        if(!m_isGrounded)
            rigidbody.velocity = new Vector3(0, -m_jumpMaxHeight, 0);
        
        m_lastJumpTime = 0;
        m_lastSlideTime = Time.time;
        
        // animasi
        m_animState = AnimState.SLIDE;
        m_isLanding = false;
        m_avatarScript.m_animation[m_avatarScript.m_animSlide.name].speed = m_avatarScript.m_animSlideSpeed;
        m_avatarScript.m_animation[m_avatarScript.m_animSlide.name].wrapMode = WrapMode.Once;
        m_avatarScript.m_animation.CrossFade(m_avatarScript.m_animSlide.name);
    }

    IEnumerator DestroyMe()
    {
        // Destroy waits until the end of the frame in which DISPOSING was reached.
        yield return new WaitForEndOfFrame();
        Destroy(gameObject);
    }
}
