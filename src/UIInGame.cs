/*
 * Manages the in-game HUD and its pause button. It registers itself with GameManager and slides
 * the HUD in when shown. Pausing saves Time.timeScale, opens the pause pop-up, and then freezes
 * both time and the lane manager. When the pause pop-up closes, it calls SetEnableAllButtons and
 * ResumeGame to undo the pause.
 */
using UnityEngine;
using System.Collections;

public class UIInGame : MonoBehaviour
{
    public UIPopUpPause m_uiPUPauseScript;
    public LaneCurveManager m_laneCurveManagerScript;
    public UIWidget m_uiWInGame;
    public UITweener m_uiTInGame;
    public UIButton[] m_uiBtnAll;

    float m_currTimeScale;
    bool m_isAnimIn = true;

	void Awake()
	{
        GameManager.uiInGameScript = this;
    }

    void Start()
    {
        // The anchor is removed so the y of 220 set here holds until the show tween moves the HUD.
        m_uiWInGame.SetAnchor(null);

        Vector3 newPos = m_uiWInGame.transform.localPosition;
        newPos.y = 220.0f;
        m_uiWInGame.transform.localPosition = newPos;

        // Buttons stay disabled until OnAnimFinish runs after the show tween.
        SetEnableAllButtons(false);
    }

    void Update()
    {
        // Escape pauses only while the timer is running. Before play, UIMainMenu handles Escape as
        // quit.
        if (Input.GetKeyDown (KeyCode.Escape)
            && GameManager.isStartCountTime)
        {
            OnBtnPauseClickNGUI();
        }
    }

    public void SetEnableAllButtons(bool isEnable)
    {
        for (int i = 0; i < m_uiBtnAll.Length; i++)
        {
            m_uiBtnAll[i].isEnabled = isEnable;
        }
    }

    public void ResumeGame()
    {
        m_laneCurveManagerScript.isPaused = false;
        Time.timeScale = m_currTimeScale;
    }

    public void ShowUI()
    {
        gameObject.SetActive(true);
        m_uiTInGame.PlayForward();
    }
    
    void HideUI()
    {
        m_uiTInGame.PlayReverse();
        SetEnableAllButtons(false);
    }

    public void OnAnimFinish()
    {
        if (m_isAnimIn)
        {
            SetEnableAllButtons(true);
        }
    }

    public void OnBtnPauseClickNGUI()
    {
        // A pause request while already paused is ignored. Otherwise m_currTimeScale would capture
        // 0, and ResumeGame would leave the game frozen.
        if (m_laneCurveManagerScript.isPaused)
        {
            return;
        }

        // Will send analytics data
        GA_Queue.ForceSubmit();

        m_currTimeScale = Time.timeScale;

        m_uiPUPauseScript.ShowOptions();

        SetEnableAllButtons(false);
        StartCoroutine(StartPause());
    }

    IEnumerator StartPause()
    {
        // The freeze waits for the end of the current frame, and then isPaused and a time scale of
        // 0 are set together.
        yield return new WaitForEndOfFrame();
        m_laneCurveManagerScript.isPaused = true;
        Time.timeScale = 0;
    }
}
