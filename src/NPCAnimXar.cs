/*
 * Drives an NPC's animation and movement from the state changes of the CollectibleSpecial on the
 * same object, which it subscribes to in Awake. OnStateChange picks a clip and an AnimState. Once
 * GameManager.isStartCountTime is set, Update acts on that state each frame, walking forward in
 * WALK and possibly turning toward the avatar in SHOW. On a toss, an NPC facing the same way as
 * the avatar first turns half round in a coroutine before waving, with the wave side taken from
 * m_isRight.
 */
using UnityEngine;
using System.Collections;

public class NPCAnimXar : MonoBehaviour
{
    /// <summary>
    /// Each clip below must be present in this Animation, since it is indexed by clip name.
    /// </summary>
    public Animation m_animation;

    // IDLE
    public AnimationClip m_animIdle;
    public float m_animIdleSpeed = 1f;

    // WALK
    public AnimationClip m_animWalk;
    public float m_animWalkSpeed = 1f;

    // WAVE
    public AnimationClip m_animWaveLeft;
    public AnimationClip m_animWaveRight;
    public float m_animWaveSpeed = 1f;


    // SHOW
    public AnimationClip m_animShow;
    public float m_animShowSpeed = 1f;

    private CollectibleSpecial m_collectibleSpecialScript;

    private AnimState m_animState;

    private float m_tickDelay;
    public float m_delayedUpdate = 11.0f;

    public float m_walkSpeed = 1f;

    private enum AnimState
    {
        IDLE,
        WALK,
        WAVE,
        SHOW
    }

    /// <summary>
    /// Heading captured just before a half turn; the rotation coroutines compute their target from
    /// it.
    /// </summary>
    private float m_locEulerY;

    /// <summary>
    /// Set only when a SHOWING event arrives for a special-tagged NPC, and kept until the next such
    /// event.
    /// </summary>
    private bool m_isLanlaViaWActive;

    private void Awake()
    {
        m_collectibleSpecialScript = GetComponent<CollectibleSpecial>();
        // Requires a CollectibleSpecial on the same GameObject.
        m_collectibleSpecialScript.onStateChange += OnStateChange;
    }

    private void Update()
    {
        // Nothing moves or turns until the game clock has started, though clip changes from
        // OnStateChange still happen.
        if(!GameManager.isStartCountTime) return;

        switch (m_animState)
        {
            case AnimState.IDLE:
                break;
            case AnimState.WALK:
                // Moves along the NPC's own facing at m_walkSpeed units per second.
                transform.position += transform.forward * m_walkSpeed * Time.deltaTime;
                break;
            case AnimState.WAVE:
                break;
            case AnimState.SHOW:
                // The target keeps this NPC's own height, so LookAt turns it only about the
                // vertical axis.
                if (m_isLanlaViaWActive)
                {
                    Vector3 targetPos = GameManager.avatar.transform.position;
                    targetPos.y = transform.position.y;
                    transform.LookAt(targetPos);
                }
                break;
        }
    }

    private void OnStateChange(CollectibleSpecial.UpdateState state)
    {
        switch (state)
        {
            case CollectibleSpecial.UpdateState.NORMAL:
                // Special-tagged NPCs always idle; others pick idle or walk with equal odds, since
                // Random.Range(0, 2) returns 0 or 1.
                if (m_collectibleSpecialScript.m_isSpecialTagging)
                {
                    // IDLE
                    m_animation[m_animIdle.name].speed = m_animIdleSpeed;
                    m_animation[m_animIdle.name].wrapMode = WrapMode.Loop;
                    m_animation.CrossFade(m_animIdle.name);
                    m_animState = AnimState.IDLE;
                }
                else
                {
                    int randomState = Random.Range(0, 2);
                    if (randomState == 0)
                    {
                        // IDLE
                        m_animation[m_animIdle.name].speed = m_animIdleSpeed;
                        m_animation[m_animIdle.name].wrapMode = WrapMode.Loop;
                        m_animation.CrossFade(m_animIdle.name);
                        m_animState = AnimState.IDLE;
                    }
                    else
                    {
                        // WALK
                        m_animation[m_animWalk.name].speed = m_animWalkSpeed;
                        m_animation[m_animWalk.name].wrapMode = WrapMode.Loop;
                        m_animation.CrossFade(m_animWalk.name);
                        m_animState = AnimState.WALK;
                    }
                }
                break;
            // The walk clip plays, but the state is WAVE, so Update does not move the NPC.
            case CollectibleSpecial.UpdateState.TOSS:
                // WALK
                m_animation[m_animWalk.name].speed = m_animWalkSpeed;
                m_animation[m_animWalk.name].wrapMode = WrapMode.Loop;
                m_animation.CrossFade(m_animWalk.name);
                m_animState = AnimState.WAVE;
                // Unity's Vector3 == compares approximately. When the NPC faces the avatar's
                // direction, it turns 180 degrees first: on the right side it turns
                // counter-clockwise and waves right, otherwise clockwise and waves left.
                if(transform.forward == GameManager.avatar.transform.forward)
                {
                    // Must be stored before the coroutine starts, because the coroutine reads it
                    // on its first step.
                    m_locEulerY = transform.localEulerAngles.y;
                    if(m_collectibleSpecialScript.m_isRight) StartCoroutine(RotateBodyCCW());
                    else StartCoroutine(RotateBodyCW());
                }
                else
                {
                    // WAVE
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
                // No clip changes for special-tagged NPCs; the previous clip keeps playing while
                // SHOW may turn them toward the avatar.
                if (m_collectibleSpecialScript.m_isSpecialTagging)
                {
                    // SHOWING
                    m_isLanlaViaWActive = GameManager.IsLanlaViaWActive && !GameManager.isLanlaViaWHiding;
                    m_animState = AnimState.SHOW;
                }
                else
                {
                    // DANCE
                    m_animation[m_animShow.name].speed = m_animShowSpeed;
                    // ClampForever holds the clip's last frame after it ends instead of looping.
                    m_animation[m_animShow.name].wrapMode = WrapMode.ClampForever;
                    m_animation.CrossFade(m_animShow.name);
                    m_animState = AnimState.SHOW;
                }
                break;
            case CollectibleSpecial.UpdateState.HIDING:
                // Stops every clip playing on this Animation.
                m_animation.Stop();
                break;
        }
    }

    /// <summary>
    /// Turns 180 degrees clockwise from m_locEulerY with the walk clip playing, then switches to
    /// the left wave. At 60 frames per second, the eased step closes about 8% of the gap per frame,
    /// so a full half turn gets within 10 degrees after about 34 frames.
    /// </summary>
    private IEnumerator RotateBodyCW()
    {
        // WALK
        m_animation[m_animWalk.name].speed = m_animWalkSpeed;
        m_animation[m_animWalk.name].wrapMode = WrapMode.Loop;
        m_animation.CrossFade(m_animWalk.name);

        // Target may exceed 360, e.g. start 270 gives 450, while localEulerAngles reads back in
        // 0..360, so the loop exits once the read-back value is within 10 degrees of the target as
        // an angle.
        float targetLocEulerY = m_locEulerY + 180f;
        while(Mathf.Abs(Mathf.DeltaAngle(transform.localEulerAngles.y, targetLocEulerY)) > 10f)
        {
            Vector3 tempLocEuler = transform.localEulerAngles;
            // Eases 5*deltaTime of the remaining gap per frame, from the read-back value taken
            // below the target (e.g. 10 as 370) so the turn stays clockwise, then the exact angle
            // is snapped in below.
            tempLocEuler.y = Mathf.Lerp(targetLocEulerY - Mathf.Repeat(targetLocEulerY - tempLocEuler.y, 360f), targetLocEulerY, 5f * Time.deltaTime);
            transform.localEulerAngles = tempLocEuler;
            yield return null;
        }

        // Snaps the remaining few degrees; setting the unwrapped target is fine, because Unity
        // reads it back as the same angle within 0-360.
        Vector3 locEuler = transform.localEulerAngles;
        locEuler.y = targetLocEulerY;
        transform.localEulerAngles = locEuler;

        // WAVE
        m_animation[m_animWaveLeft.name].speed = m_animWaveSpeed;
        m_animation[m_animWaveLeft.name].wrapMode = WrapMode.Loop;
        m_animation.CrossFade(m_animWaveLeft.name);
    }

    /// <summary>
    /// Counterpart of RotateBodyCW that turns the other way and ends on the right wave. It first
    /// forces the yaw to 359, so the turn starts there, not at m_locEulerY; e.g. m_locEulerY 0
    /// gives a target of 180 and a 179-degree turn.
    /// </summary>
    private IEnumerator RotateBodyCCW()
    {
        Vector3 tempLocEuler = transform.localEulerAngles;
        tempLocEuler.y = 359;
        transform.localEulerAngles = tempLocEuler;

        m_animation[m_animWalk.name].speed = m_animWalkSpeed;
        m_animation[m_animWalk.name].wrapMode = WrapMode.Loop;
        m_animation.CrossFade(m_animWalk.name);

        // Equals m_locEulerY + 180 written so the value stays between 180 and 540 for inputs of
        // 0..360. The read-back value is taken above the target (e.g. 359 as 719 for 450), so the
        // turn stays counter-clockwise.
        float targetLocEulerY = 360f + (m_locEulerY - 180f);
        while(Mathf.Abs(Mathf.DeltaAngle(transform.localEulerAngles.y, targetLocEulerY)) > 10f)
        {
            tempLocEuler = transform.localEulerAngles;
            tempLocEuler.y = Mathf.Lerp(targetLocEulerY + Mathf.Repeat(tempLocEuler.y - targetLocEulerY, 360f), targetLocEulerY, 5f * Time.deltaTime);
            transform.localEulerAngles = tempLocEuler;
            yield return null;
        }

        Vector3 locEuler = transform.localEulerAngles;
        locEuler.y = targetLocEulerY;
        transform.localEulerAngles = locEuler;

        // WAVE
        m_animation[m_animWaveRight.name].speed = m_animWaveSpeed;
        m_animation[m_animWaveRight.name].wrapMode = WrapMode.Loop;
        m_animation.CrossFade(m_animWaveRight.name);
    }
}
