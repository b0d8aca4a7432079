/*
 * Plays idle, walk, wave and show clips on a character that carries a CollectibleSpecial, reacting
 * to that component's onStateChange event, which Awake subscribes to. OnStateChange picks the clip
 * and sets m_animState. Update then acts on that state while GameManager.isStartCountTime is true,
 * either walking forward after a delay or turning to face the avatar. On TOSS, a character facing
 * the same way as the avatar first turns around in a coroutine before waving; otherwise it waves
 * where it stands.
 */
using System.Collections;
using UnityEngine;

public class NPCAnimGeneral : MonoBehaviour
{
    // ANIMATIONS
    public Animation m_animation;
    public AnimationClip m_animIdle;
    public AnimationClip m_animWalk;
    public AnimationClip m_animWaveLeft;
    public AnimationClip m_animWaveRight;
    public AnimationClip m_animShow;

    public float m_animIdleSpeed = 1.0f;
    public float m_animWalkSpeed = 1.0f;
    public float m_animWaveSpeed = 1.0f;
    public float m_animShowSpeed = 1.0f;

    /// <summary>
    /// Seconds spent in WALK before moving. m_tickDelay only grows during WALK and is never reset,
    /// so any later walk moves immediately.
    /// </summary>
    public float m_delayedUpdate = 11.0f;
    /// <summary>
    /// Forward speed in units per second once walking starts.
    /// </summary>
    public float m_walkSpeed = 1.0f;

    private CollectibleSpecial m_collectibleSpecialScript;

    private enum AnimState { IDLE, WALK, WAVE, SHOW };

    private AnimState m_animState;
    private float m_tickDelay;
    /// <summary>
    /// Local yaw captured at TOSS, which the turn coroutines use to set their targets.
    /// </summary>
    private float m_locEulerY;
    private bool m_isLanlaViaWActive;

    private void Awake()
    {
        m_collectibleSpecialScript = GetComponent<CollectibleSpecial>();
        m_collectibleSpecialScript.onStateChange += OnStateChange;

    }

	// Update is called once per frame
	private void Update ()
    {
        // Clip changes from OnStateChange happen regardless of this flag; only movement and
        // turning wait for it.
        if (GameManager.isStartCountTime)
        {
            switch (m_animState)
            {
                case AnimState.WALK:
                    if (m_tickDelay < m_delayedUpdate)
                    {
                        m_tickDelay += Time.deltaTime;
                    }
                    else
                    {
                        transform.position += transform.forward * m_walkSpeed * Time.deltaTime;
                    }
                    break;
                case AnimState.SHOW:
                    // m_isLanlaViaWActive is captured when SHOWING starts, so facing the avatar is
                    // decided once, not rechecked each frame.
                    if (m_isLanlaViaWActive)
                    {
                        Vector3 lookPos = GameManager.avatar.transform.position;
                        // The avatar's height is replaced with this object's own, so LookAt only
                        // turns the character about the vertical axis.
                        lookPos.y = transform.position.y;
                        transform.LookAt(lookPos);
                    }
                    break;
                case AnimState.IDLE:
                default:
                    break;
            }
        }
	}

    private void OnStateChange(CollectibleSpecial.UpdateState state)
    {
        switch (state)
        {
            case CollectibleSpecial.UpdateState.NORMAL:
                // Tagged characters always idle on NORMAL. Others pick idle or walk with equal
                // odds, since Random.Range(0, 2) yields only 0 or 1.
                if (m_collectibleSpecialScript.m_isSpecialTagging)
                {
                    m_animation[m_animIdle.name].speed = m_animIdleSpeed;
                    m_animation[m_animIdle.name].wrapMode = WrapMode.Loop;
                    m_animation.CrossFade(m_animIdle.name);
                    m_animState = AnimState.IDLE;
                }
                else
                {
                    int randIdx = Random.Range(0, 2);
                    if (randIdx == 0)
                    {
                        m_animation[m_animIdle.name].speed = m_animIdleSpeed;
                        m_animation[m_animIdle.name].wrapMode = WrapMode.Loop;
                        m_animation.CrossFade(m_animIdle.name);
                        m_animState = AnimState.IDLE;
                    }
                    else
                    {
                        m_animation[m_animWalk.name].speed = m_animWalkSpeed;
                        m_animation[m_animWalk.name].wrapMode = WrapMode.Loop;
                        m_animation.CrossFade(m_animWalk.name);
                        m_animState = AnimState.WALK;
                    }
                }
                break;
            case CollectibleSpecial.UpdateState.TOSS:
                m_animation[m_animWalk.name].speed = m_animWalkSpeed;
                m_animation[m_animWalk.name].wrapMode = WrapMode.Loop;
                m_animation.CrossFade(m_animWalk.name);
                // WAVE has no case in Update, so a walking character stops moving once tossed.
                m_animState = AnimState.WAVE;

                // Unity's Vector3 == tolerates only a tiny difference, so only a character facing
                // the avatar's direction turns around. m_isRight chooses a counter-clockwise turn
                // and the right wave; otherwise the turn is clockwise with the left wave.
                if (transform.forward == GameManager.avatar.transform.forward)
                {
                    m_locEulerY = transform.localEulerAngles.y;

                    if (m_collectibleSpecialScript.m_isRight)
                    {
                        StartCoroutine(RotateBodyCCW());
                    }
                    else
                    {
                        StartCoroutine(RotateBodyCW());
                    }
                }
                else
                {
                    if (m_collectibleSpecialScript.m_isRight)
                    {
                        m_animation[m_animWaveRight.name].speed = m_animWaveSpeed;
                        m_animation[m_animWaveRight.name].wrapMode = WrapMode.Loop;
                        m_animation.CrossFade(m_animWaveRight.name);
                    }
                    else
                    {
                        m_animation[m_animWaveLeft.name].speed = m_animWaveSpeed;
                        m_animation[m_animWaveLeft.name].wrapMode = WrapMode.Loop;
                        m_animation.CrossFade(m_animWaveLeft.name);
                    }
                }
                break;
            case CollectibleSpecial.UpdateState.SHOWING:
                if (m_collectibleSpecialScript.m_isSpecialTagging)
                {
                    // Tagged characters keep their current clip and only gain the face-the-avatar
                    // turn in Update. Untagged ones play the show clip once and hold its last
                    // frame.
                    m_isLanlaViaWActive = GameManager.IsLanlaViaWActive && !GameManager.isLanlaViaWHiding;
                    m_animState = AnimState.SHOW;                
                }
                else
                {
                    m_animation[m_animShow.name].speed = m_animShowSpeed;
                    m_animation[m_animShow.name].wrapMode = WrapMode.ClampForever;
                    m_animation.CrossFade(m_animShow.name);
                    m_animState = AnimState.SHOW;
                }
                break;
            case CollectibleSpecial.UpdateState.HIDING:
                // Stops every clip on this Animation, leaving the pose where it is.
                m_animation.Stop();
                break;
            case CollectibleSpecial.UpdateState.DISPOSING:
            default:
                break;
        }
    }

    private IEnumerator RotateBodyCW()
    {
        m_animation[m_animWalk.name].speed = m_animWalkSpeed;
        m_animation[m_animWalk.name].wrapMode = WrapMode.Loop;
        m_animation.CrossFade(m_animWalk.name);

        // The target can exceed 360, while localEulerAngles.y reads back in the 0 to 360 range, so
        // the loop ends once the read value is within 10 degrees of the target as an angle.
        float targetLocEulerY = m_locEulerY + 180;
        while (Mathf.Abs(Mathf.DeltaAngle(transform.localEulerAngles.y, targetLocEulerY)) > 10)
        {
            Vector3 tempLocEuler = transform.localEulerAngles;
            // This eases about 5 × deltaTime of the remaining angle per frame, from the read value
            // taken below the target so the turn stays clockwise, then snaps to the target after
            // the loop.
            tempLocEuler.y = Mathf.Lerp(targetLocEulerY - Mathf.Repeat(targetLocEulerY - tempLocEuler.y, 360), targetLocEulerY, 5.0f * Time.deltaTime);
            transform.localEulerAngles = tempLocEuler;
            yield return null;
        }

        // Writes the exact target after the loop. From a yaw of 300, the target 480 is written and
        // reads back as 120. With a deltaTime of 0.02, each loop frame removes 10% of the
        // remaining gap, so 180 degrees becomes 162, then about 146.
        Vector3 locEuler = transform.localEulerAngles;
        locEuler.y = targetLocEulerY;
        transform.localEulerAngles = locEuler;

        // The left wave plays only after the turn ends, replacing the walk clip used during the
        // turn.
        m_animation[m_animWaveLeft.name].speed = m_animWaveSpeed;
        m_animation[m_animWaveLeft.name].wrapMode = WrapMode.Loop;
        m_animation.CrossFade(m_animWaveLeft.name);
    }

    private IEnumerator RotateBodyCCW()
    {
        Vector3 tempLocEuler = transform.localEulerAngles;
        // Yaw is set to 359 before the turn, whatever the captured yaw was.
        tempLocEuler.y = 359.0f;
        transform.localEulerAngles = tempLocEuler;

        m_animation[m_animWalk.name].speed = m_animWalkSpeed;
        m_animation[m_animWalk.name].wrapMode = WrapMode.Loop;
        m_animation.CrossFade(m_animWalk.name);

        // Equals m_locEulerY + 180. A captured yaw of 0 gives 180, and 270 gives 450, which reads
        // back as 90.
        float targetLocEulerY = 360 + (m_locEulerY - 180);

        // The read value is taken above the target, so a target past 360 is still reached
        // counter-clockwise.
        while (Mathf.Abs(Mathf.DeltaAngle(transform.localEulerAngles.y, targetLocEulerY)) > 10)
        {
            tempLocEuler = transform.localEulerAngles;
            // From 359 toward a target of 180, the start value is 180 + 179. Each frame then
            // removes 5 × deltaTime of that gap, with the yaw falling toward the target.
            tempLocEuler.y = Mathf.Lerp(targetLocEulerY + Mathf.Repeat(tempLocEuler.y - targetLocEulerY, 360), targetLocEulerY, 5.0f * Time.deltaTime);
            transform.localEulerAngles = tempLocEuler;
            yield return null;
        }

        Vector3 locEuler = transform.localEulerAngles;
        locEuler.y = targetLocEulerY;
        transform.localEulerAngles = locEuler;

        m_animation[m_animWaveRight.name].speed = m_animWaveSpeed;
        m_animation[m_animWaveRight.name].wrapMode = WrapMode.Loop;
        m_animation.CrossFade(m_animWaveRight.name);
    }
}
