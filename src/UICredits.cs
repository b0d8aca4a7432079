/*
 * Animates the credits screen in and lets the player toggle a balloon tween. On the home button or
 * Escape, it logs analytics and returns to the main scene. The time recorded in Start is what the
 * exit handler uses to report how long the screen was open.
 */
using UnityEngine;

public class UICredits : MonoBehaviour {

    public UIWidget m_uiWBalon;
    public UIWidget m_uiWTweenTop;
    public UIWidget m_uiWCreditsSpecialThanks;
    public UIWidget m_uiWCreditsEnd0;
    public UIWidget m_uiWCreditsEnd1;
    public UIWidget m_uiWCreditsEnd2;
    public UIWidget m_uiWCreditsEnd3;
    
    public UITweener m_uiTBalon;
    public UITweener m_uiTTweenTop;
    public UITweener m_uiTCreditsSpecialThanks;
    public UITweener m_uiTCreditsEnd0;
    public UITweener m_uiTCreditsEnd1;
    public UITweener m_uiTCreditsEnd2;
    public UITweener m_uiTCreditsEnd3;
    
    public UILabel m_uiLName;
    public UILabel m_uiLRole;
    
    public bool m_isPlayForward;

    // Time when UICredits scene is loaded.
    float m_startTime;

    void Start()
    {
        // The anchor is removed so that anchoring does not overwrite the position set below before
        // the tween moves the widget.
        m_uiWTweenTop.SetAnchor(null);

        // All credit widgets start fully transparent.
        m_uiWBalon.alpha = 0;
        m_uiWCreditsSpecialThanks.alpha = 0;
        
        m_uiWCreditsEnd0.alpha = 0;
        m_uiWCreditsEnd1.alpha = 0;
        m_uiWCreditsEnd2.alpha = 0;
        m_uiWCreditsEnd3.alpha = 0;
        
        Vector3 newPos = m_uiWTweenTop.transform.localPosition;
        newPos.y = 375.0f;
        m_uiWTweenTop.transform.localPosition = newPos;

        m_uiTTweenTop.PlayForward();

        // Track button back
        GameManager.SendAnalytics("Credit:Enter");
        m_startTime = Time.time;
    }

    void Update()
    {
        if (Input.GetKeyDown (KeyCode.Escape))
        {
            OnBtnHomeClickNGUI();
        }
    }
    
    public void StartTweenBaloonNGUI()
    {
        // Each call flips the direction, starting from the value set in the inspector. One call
        // plays forward, the next plays in reverse, and so on.
        m_isPlayForward = !m_isPlayForward;
        
        if (m_isPlayForward)
        {
            m_uiTBalon.PlayForward();
        }
        else
        {
            m_uiTBalon.PlayReverse();
        }
    }
    
    /// <summary>
    /// Reports the session length as seconds since Start, then loads the main scene through the
    /// loading screen. For example, entering at 12.0 s and leaving at 42.5 s sends 30.5.
    /// </summary>
    public void OnBtnHomeClickNGUI()
    {
        // Track button back
        GameManager.SendAnalytics("Credit:End");
        // Track credits session
        GameManager.SendAnalytics("Credit:End:Time", (Time.time - m_startTime));
        LevelLoader.LoadLevelWithLoading("LaneTest");
    }
}
