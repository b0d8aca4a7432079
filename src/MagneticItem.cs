/*
 * Pulls this object toward the avatar once it is within m_magnetAOE, moving it a fixed
 * m_magnetPower fraction of the gap each frame, whatever the deltaTime.
 */
using UnityEngine;

public class MagneticItem : MonoBehaviour
{
    public float m_magnetAOE = 0.5f;
    public float m_magnetPower = 0.25f;

    private Transform m_target;

    private void Start()
    {
        m_target = GameManager.avatar.transform;
    }

    private void Update()
    {
        float dist = Vector3.Distance(transform.position, m_target.position);
        if (dist < m_magnetAOE)
        {
            Vector3 newPos = transform.position;

            // With a power of 0.25, a 0.4 gap shrinks to 0.3 and then 0.225.
            newPos.x = Mathf.Lerp(newPos.x, m_target.position.x, m_magnetPower);
            newPos.y = Mathf.Lerp(newPos.y, m_target.position.y, m_magnetPower);
            newPos.z = Mathf.Lerp(newPos.z, m_target.position.z, m_magnetPower);

            transform.position = newPos;
        }
    }
}
