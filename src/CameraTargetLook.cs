/*
 * Moves the camera's look target toward m_targetPrimary, raised by m_height, at twice the avatar's
 * run speed, and never overshoots. When a secondary target is set, the aim blends from primary to
 * secondary over about one second, then the secondary becomes primary. One of the
 * EventSelectAvatar methods must run first, because LateUpdate reads m_avatarScript.
 */
using UnityEngine;

public class CameraTargetLook : MonoBehaviour
{
    public Follower m_followerScript;
    public float m_height = 1.1f;
    public Transform m_targetPrimary;
    public Transform m_targetSecondary;

    Avatar m_avatarScript;
    float m_speed;
    float m_currLerpValue;

    // ================================================== Monobehaviour
    void Awake()
    {
        GameManager.camTargetLookScript = this;
    }

    void LateUpdate()
    {
        if(!m_avatarScript.m_isAlive)
            return;

        Vector3 currPos = transform.position;

        Vector3 targetPos;
        if(m_targetSecondary == null)
        {
            targetPos = m_targetPrimary.position;
            targetPos.y += m_height;
        }
        else
        {
            Vector3 targetPos1 = m_targetPrimary.position;
            targetPos1.y += m_height;

            Vector3 targetPos2 = m_targetSecondary.position;
            targetPos2.y += m_height;
            
            // The blend grows by deltaTime; at 0.99 it snaps to the secondary, which takes about
            // 60 frames at 60 fps.
            m_currLerpValue += 1f * Time.deltaTime;
            if(m_currLerpValue >= 0.99f)
            {
                m_currLerpValue = 0;
                targetPos = targetPos2;
                m_targetPrimary = m_targetSecondary;
                m_targetSecondary = null;
            }
            else
            {
                targetPos = Vector3.Lerp(targetPos1, targetPos2, m_currLerpValue);
            }
        }


        Vector3 tempDir = targetPos - currPos;
        float dist = tempDir.magnitude;
        float travel = m_speed * Time.deltaTime;
        tempDir.Normalize();

        // Cuts travel down to the remaining distance, so the target lands exactly on the aim
        // point.
        if(travel > dist)
            travel -= travel - dist;

        currPos += tempDir * travel;
        
        transform.position = currPos;
    }

    // ================================================== Public
    public void StartEventSelectAvatar(Avatar avatarScript)
    {
        m_avatarScript = avatarScript;
        m_speed = avatarScript.m_runSpeed * 2;
    }

    public void StopEventSelectAvatar(Avatar avatarScript, Transform targetSecondary)
    {
        m_avatarScript = avatarScript;
        m_targetSecondary = targetSecondary;
        m_speed = avatarScript.m_runSpeed * 2;
    }

    public void StartEventSpecialJ(Transform targetSecondary)
    {
        m_targetSecondary = targetSecondary;
    }

    public void StopEventSpecialJ()
    {
        // Blends from whatever is primary back to the avatar.
        m_targetSecondary = m_avatarScript.transform;
    }
}
