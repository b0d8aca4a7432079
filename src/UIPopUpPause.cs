/*
 * Runs the pause pop-up opened by UIInGame. Its toggle buttons mirror GameManager's mute flags. It
 * slides in and out with two tweens and enables its buttons only after the slide-in finishes.
 * Close and resume both slide it out. When that finishes, it deactivates itself, re-enables the
 * HUD buttons and calls UIInGame.ResumeGame to restore the saved time scale. The main menu button
 * reloads the scene instead.
 */
using UnityEngine;

public class UIPopUpPause : MonoBehaviour
{
    public UIInGame m_uiInGame;
    public UIWidget m_uiWAlpha;
    public UIWidget m_uiWOptions;
    public UITweener m_uiTAlpha;
    public UITweener m_uiTOptions;
    
    public UIButton[] m_uiBtnAll;
    
    public GameObject m_btnBGMOn;
    public GameObject m_btnBGMOff;
    public GameObject m_btnSFXOn;
    public GameObject m_btnSFXOff;

    bool m_isAnimIn;

    /// <summary>
    /// Shows the toggle pair matching each stored mute flag, with one object active per pair.
    /// </summary>
    void Awake()
    {
        // Set toggle BGM
        if (GameManager.IsBGMMute)
        {
            m_btnBGMOn.SetActive(false);
            m_btnBGMOff.SetActive(true);
        }
        else
        {
            m_btnBGMOn.SetActive(true);
            m_btnBGMOff.SetActive(false);
        }
        
        // Set toggle SFX
        if (GameManager.IsSFXMute)
        {
            m_btnSFXOn.SetActive(false);
            m_btnSFXOff.SetActive(true);
        }
        else
        {
            m_btnSFXOn.SetActive(true);
            m_btnSFXOff.SetActive(false);
        }
    }

    void Start()
    {
        m_uiWOptions.SetAnchor(null);
        
        // The backdrop starts transparent and the panel starts at y 1444.4441 before the show
        // tweens run.
        m_uiWAlpha.alpha = 0;
        
        Vector3 newPos = m_uiWOptions.transform.localPosition;
        newPos.y = 1444.4441f;
        m_uiWOptions.transform.localPosition = newPos;
        
        SetEnableAllButtons(false);
    }
    
    public void SetEnableAllButtons(bool isEnable)
    {
        for (int i = 0; i < m_uiBtnAll.Length; i++)
        {
            m_uiBtnAll[i].isEnabled = isEnable;
        }
    }
    
    public void ShowOptions()
    {
        // m_isAnimIn tells OnAnimFinishNGUI whether the finished tween was the slide-in or the
        // slide-out.
        m_isAnimIn = true;
        
        gameObject.SetActive(true);
        m_uiTAlpha.PlayForward();
        m_uiTOptions.PlayForward();
    }
    
    void HideOptions()
    {
        m_isAnimIn = false;
        
        m_uiTAlpha.PlayReverse();
        m_uiTOptions.PlayReverse();
        SetEnableAllButtons(false);
    }

    public void OnAnimFinishNGUI()
    {
        // After the slide-in, the buttons become usable. After the slide-out, the game resumes; in
        // the code shown, this is the only call to ResumeGame.
        if (m_isAnimIn)
        {
            SetEnableAllButtons(true);
        }
        else
        {
            gameObject.SetActive(false);
            m_uiInGame.SetEnableAllButtons(true);
            m_uiInGame.ResumeGame();
        }
    }

    public void OnBtnCloseClickNGUI()
    {
        HideOptions();
    }
    
    public void OnBtnMainMenuClickNGUI()
    {
        // isRetry is cleared before the scene is loaded through the loading screen.
        GameManager.isRetry = false;
        LevelLoader.LoadLevelWithLoading("LaneTest");
    }
    
    public void OnBtnResumeClickNGUI()
    {
        // Resume and close behave the same way. Both slide the pop-up out, and the actual resume
        // happens in OnAnimFinishNGUI.
        HideOptions();
    }

    public void OnBtnBGMClickNGUI()
    {
        // Flips the stored flag, then shows the matching pair of BGM buttons.
        GameManager.IsBGMMute = !GameManager.IsBGMMute;

        if (GameManager.IsBGMMute)
        {
            m_btnBGMOn.SetActive(false);
            m_btnBGMOff.SetActive(true);
        }
        else
        {
            m_btnBGMOn.SetActive(true);
            m_btnBGMOff.SetActive(false);
        }
    }
    
    public void OnBtnSFXClickNGUI()
    {
        // Flips the flag and swaps the shown pair. The NGUI sound volume follows, set to 0 when
        // muted and 1 otherwise.
        GameManager.IsSFXMute = !GameManager.IsSFXMute;
        
        if (GameManager.IsSFXMute)
        {
            m_btnSFXOn.SetActive(false);
            m_btnSFXOff.SetActive(true);
            NGUITools.soundVolume = 0f;
        }
        else
        {
            m_btnSFXOn.SetActive(true);
            m_btnSFXOff.SetActive(false);
            NGUITools.soundVolume = 1f;
        }
    }
}
