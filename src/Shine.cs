/*
 * Fades a sprite in and out while spinning it about z. Start clears its alpha and queues a
 * fade-in, but nothing moves until m_delayShine seconds have passed. After that, Update turns the
 * sprite and steps its alpha toward m_alphaTarget while m_isChangeAlpha is set. The three Play
 * methods only set that target and those flags.
 */
using UnityEngine;

public class Shine : MonoBehaviour
{
    public SpriteRenderer m_spriteRenderer;

    public float m_rotationSpeed = 90f;
    private float m_rotationTime;

    /// <summary>
    /// Alpha change per second: with 2, a full fade takes half a second.
    /// </summary>
    public float m_shineTime = 2f;

    public float m_delayShine = 2f;
    private float m_delayShineTick;

    private float m_alphaTarget = 1f;

    private bool m_isChangeAlpha;

    private bool m_isChangeAlphaReverseThenForward;

    /// <summary>
    /// Cleared once the delay has passed and never set again in this class, so the delay happens
    /// only once.
    /// </summary>
    private bool m_isDelayeShine = true;

    private void Start()
    {
        Color temColor = m_spriteRenderer.color;
        temColor.a = 0f;
        m_spriteRenderer.color = temColor;

        m_rotationTime = 360f / m_rotationSpeed;

        PlayForward();
    }

    private void Update()
    {
        if (m_isDelayeShine)
        {
            if (m_delayShineTick <= m_delayShine)
            {
                m_delayShineTick += Time.deltaTime;
            }
            else
            {
                m_isDelayeShine = false;
            }
            return;
        }

        Quaternion quat = transform.rotation;
        // The angle comes from Time.time, not from the end of the delay, so the spin picks up at
        // whatever angle the current time gives.
        quat.eulerAngles = new Vector3(quat.eulerAngles.x, quat.eulerAngles.y, 360f * Time.time / m_rotationTime);
        transform.rotation = quat;

        if (m_isChangeAlpha)
        {
            Color tempColor = m_spriteRenderer.color;

            if (m_alphaTarget == 0f)
            {
                tempColor.a -= m_shineTime * Time.deltaTime;

                if (tempColor.a <= m_alphaTarget)
                {
                    tempColor.a = m_alphaTarget;
                    m_isChangeAlpha = false;

                    // For PlayReverseThenForward: once the fade-out reaches 0, the fade-in starts.
                    if(m_isChangeAlphaReverseThenForward)
                    {
                        m_isChangeAlphaReverseThenForward = false;
                        PlayForward();
                    }
                }
            }
            else
            {
                tempColor.a += m_shineTime * Time.deltaTime;

                if (tempColor.a >= m_alphaTarget)
                {
                    tempColor.a = m_alphaTarget;
                    m_isChangeAlpha = false;
                }
            }

            m_spriteRenderer.color = tempColor;
        }
    }

    public void PlayForward()
    {
        m_isChangeAlpha = true;
        m_alphaTarget = 1f;
    }

    public void PlayReverse()
    {
        m_isChangeAlpha = true;
        m_alphaTarget = 0f;
    }

    public void PlayReverseThenForward()
    {
        m_isChangeAlphaReverseThenForward = true;
        m_isChangeAlpha = true;
        m_alphaTarget = 0f;
    }
}
