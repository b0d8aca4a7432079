/*
 * Runs the options pop-up opened from the main menu. Its sound toggles show GameManager's mute
 * flags. It slides in and out with two tweens and enables its buttons only once the slide-in has
 * finished. When the slide-out finishes, it deactivates itself and re-enables the main menu
 * buttons that UIMainMenu disabled on opening.
 */
using UnityEngine;

public class UIPopUpOptions : MonoBehaviour
{
    public UIMainMenu m_uiMainMenu;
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
    /// Each toggle is a pair of objects with one active. The SFX setting is also applied to
    /// NGUITools.soundVolume, so UI sounds follow the stored flag.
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
            NGUITools.soundVolume = 0f;
        }
        else
        {
            m_btnSFXOn.SetActive(true);
            m_btnSFXOff.SetActive(false);
            NGUITools.soundVolume = 1f;
        }
    }

    void Start()
    {
        m_uiWOptions.SetAnchor(null);

        // The dimming backdrop starts transparent and the panel starts at y 870, and ShowOptions
        // tweens both in.
        m_uiWAlpha.alpha = 0;

        Vector3 newPos = m_uiWOptions.transform.localPosition;
        newPos.y = 870.0f;
        m_uiWOptions.transform.localPosition = newPos;

        // Buttons stay off until OnAnimFinishNGUI sees the slide-in finish.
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
        // m_isAnimIn tells OnAnimFinishNGUI which direction just finished.
        m_isAnimIn = true;

        gameObject.SetActive(true);
        m_uiTAlpha.PlayForward();
        m_uiTOptions.PlayForward();
    }
    
    void HideOptions()
    {
        // Buttons are disabled at the start of the slide-out so they cannot be pressed while the
        // panel leaves.
        m_isAnimIn = false;

        m_uiTAlpha.PlayReverse();
        m_uiTOptions.PlayReverse();
        SetEnableAllButtons(false);
    }

    public void OnAnimFinishNGUI()
    {
        // After the slide-in, the pop-up buttons become usable. After the slide-out, control
        // returns to the main menu buttons.
        if (m_isAnimIn)
        {
            SetEnableAllButtons(true);
        }
        else
        {
            gameObject.SetActive(false);
            m_uiMainMenu.SetEnableAllButtons(true);
        }
    }

    // Buttons - NGUI OnClick Event.
    public void OnBtnCloseClickNGUI()
    {
        HideOptions();
    }

    public void OnBtnBGMClickNGUI()
    {
        // The BGM toggle here changes only the flag and the shown pair of buttons.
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
        // Muting SFX sets NGUI's sound volume to 0, and unmuting sets it to 1.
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
