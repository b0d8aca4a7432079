/*
 * Aims the camera at CameraTargetLook in every LateUpdate and adds a shake that dies away. Awake
 * takes four iTweenEvent components by their component order to move between the back, front and
 * front-right positions. The special J event plays back-to-front; OnCompleteBackToFront then moves
 * on to front-right and turns off GameManager.IsSlowMotion.
 */
using UnityEngine;

public class CameraLook : MonoBehaviour
{
    public CameraTargetLook m_camTargetLookScript;
    public iTweenPath m_frontPath;
    public float m_shakeDeath = 0.01f;
    public float m_cameraShake;

    iTweenEvent m_itweenBackToFront;
    iTweenEvent m_itweenFrontToBack;
    iTweenEvent m_itweenFrontToFrontRight;
    iTweenEvent m_itweenFrontRightToBack;

    bool m_isEventSpecialJ;
    float m_randomValue;

    // ================================================== Monobehaviour
    void Awake()
    {
        // Publishes these child holders, which CollectibleSpecial reparents itself to.
        GameManager.holderLeft = transform.FindChild("HolderLeft");
        GameManager.holderRight = transform.FindChild("HolderRight");
        
        iTweenEvent[] itweenEvents = GetComponents<iTweenEvent>();
        m_itweenBackToFront = itweenEvents[0];
        m_itweenFrontToBack = itweenEvents[1];
        m_itweenFrontToFrontRight = itweenEvents[2];
        m_itweenFrontRightToBack = itweenEvents[3];
    }

    void Start()
    {
        transform.localPosition = Vector3.zero;
        
        transform.LookAt(m_camTargetLookScript.transform);
    }

    void LateUpdate()
    {
        transform.LookAt(m_camTargetLookScript.transform);

        if(m_cameraShake != 0)
            ShakeCamera();
    }

    public void StartEventSelectAvatar()
    {
        m_itweenBackToFront.Play();
    }
    
    public void StopEventSelectAvatar()
    {
        m_itweenFrontToBack.Play();
    }
    
    public void StartEventSpecialJ()
    {
        m_isEventSpecialJ = true;
        m_itweenBackToFront.Play();
    }
    
    public void StopEventSpecialJ()
    {
        m_itweenFrontRightToBack.Play();
    }

    /// <summary>
    /// Acts only after StartEventSpecialJ has set the flag; a plain select-avatar tween leaves it
    /// unchanged.
    /// </summary>
    public void OnCompleteBackToFront()
    {
        if(m_isEventSpecialJ)
        {
            m_isEventSpecialJ = false;
            m_itweenFrontToFrontRight.Play();
            GameManager.IsSlowMotion = false;
        }
    }

    void ShakeCamera()
    {
        // Undoes last frame's offset first, so the shake never moves the camera's resting
        // position.
        transform.localPosition -= Vector3.one * m_randomValue;

        // Shrinks by 4 × deltaTime of itself each frame: 0.2 at 60 fps becomes about 0.187; below
        // m_shakeDeath it stops.
        m_cameraShake -= Time.deltaTime * m_cameraShake * 4;
        if(m_cameraShake < m_shakeDeath)
        {
            m_cameraShake = 0;
            m_randomValue = 0;
        }
        else 
        {
            m_randomValue = Random.Range(-m_cameraShake, m_cameraShake);
            transform.localPosition += Vector3.one * m_randomValue;
        }
    }
}
