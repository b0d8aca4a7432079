/*
 * Controls the main menu. It places its widgets, plays their intro tweens, cycles costumes, opens
 * options and credits, and hands over to the in-game HUD when the game starts. Tween finish events
 * drive the state. m_isAnimFadeOut tells OnAnimFadeFinishNGUI whether the balloon just faded in or
 * out, and GameManager.isReady records that the fade-in finished. m_isAnimOut, set only by
 * StartGame, makes OnAnimFinishNGUI hide the menu and call UIInGame.ShowUI.
 */
using UnityEngine;

public class UIMainMenu : MonoBehaviour
{
    public AvatarSelect m_avatarSelectMaleScript;
    public AvatarSelect m_avatarSelectFemaleScript;
    public UIInGame m_uiInGameScript;
    public UIPopUpOptions m_uiPUOptionsScript;

    public UIWidget m_uiWBalon;
    public UIWidget m_uiWTweenTop;
    public UIWidget m_uiWBtnOptions;
    public UIWidget m_uiWBtnPlay;
    public UIWidget m_uiWFooter;
    public UIWidget m_uiWCostume;

    public UITweener m_uiTBalon;
    public UITweener m_uiTTweenTop;
    public UITweener m_uiTBtnPlay;
    public UITweener m_uiTFooter;
    public UITweener m_uiTCostume;

    public UIButton[] m_uiBtnAll;

    bool m_isAnimFadeOut;
    bool m_isAnimOut;

    void Awake()
    {
        GameManager.uiMainMenuScript = this;
    }

    void Start()
    {
        // Reports the install when the Facebook wrapper is already initialized, as
        // SplashScreen.FBReady does when its init event fires.
        if (Singleton<SPFacebook>.instance.IsInited)
        {
            FB.PublishInstall(null);
        }

        // Anchors are removed so the start positions below hold, and the intro tweens move the
        // widgets from there.
        m_uiWBalon.SetAnchor(null);
        m_uiWTweenTop.SetAnchor(null);
        m_uiWBtnPlay.SetAnchor(null);
        m_uiWFooter.SetAnchor(null);
        m_uiWCostume.SetAnchor(null);

        m_uiWBalon.alpha = 0;

        Vector3 newPos = m_uiWTweenTop.transform.localPosition;
        newPos.y = 375.0f;
        m_uiWTweenTop.transform.localPosition = newPos;

        newPos = m_uiWBtnPlay.transform.localPosition;
        newPos.y = -654.0f;
        m_uiWBtnPlay.transform.localPosition = newPos;

        newPos = m_uiWCostume.transform.localPosition;
        newPos.y = -654.0f;
        m_uiWCostume.transform.localPosition = newPos;

        newPos = m_uiWFooter.transform.localPosition;
        newPos.y = -63.0f;
        m_uiWFooter.transform.localPosition = newPos;
    }

    void Update()
    {
        // Escape quits only while the timer has not started. During play, UIInGame handles Escape
        // as pause.
        if (Input.GetKeyDown (KeyCode.Escape)
            && !GameManager.isStartCountTime)
        {
            Application.Quit();
        }
    }

    public void SwitchCostume()
    {
        // Cycles the index through 0 to 4, wrapping from 4 back to 0, so five costumes are stepped
        // through. Both avatars then refresh to the new index.
        if (GameManager.IdxCostume < 4)
        {
            GameManager.IdxCostume++;
        }
        else
        {
            GameManager.IdxCostume = 0;
        }
        m_avatarSelectMaleScript.m_avatarScript.SwitchCostume();
        m_avatarSelectFemaleScript.m_avatarScript.SwitchCostume();
    }

    public void StartEventSelectAvatar()
    {
        m_isAnimFadeOut = false;

        // Balon
        m_uiTBalon.PlayForward();
        // Animation Main Menu
        m_uiTTweenTop.PlayForward();
        m_uiTBtnPlay.PlayForward();
        m_uiTFooter.PlayForward();
        m_uiTCostume.PlayForward();
    }

    public void StopEventSelectAvatar()
    {
        // Before play starts, only the balloon is reversed and isReady is cleared, so the finished
        // reverse replays the intro. Once play has started, every menu tween reverses.
        m_isAnimFadeOut = true;

        // Balon
        // When start screen, UIMainMenu object is enabled so the tween will be played
        // and if NGUI event OnAnimFadeFinishNGUI() does not assigned to Balon, the tween
        // will be played backward without stopping
        if (!GameManager.isStartCountTime)
        {
            GameManager.isReady = false;
        }
        else
        {
            m_uiTTweenTop.PlayReverse();
            m_uiTBtnPlay.PlayReverse();
            m_uiTFooter.PlayReverse();
            m_uiTCostume.PlayReverse();
        }
        m_uiTBalon.PlayReverse();
    }

    public void StartGame()
    {
        m_isAnimOut = true;

        // StopEventSelectAvatar plays the out tweens. With m_isAnimOut set, their finish hides the
        // menu and shows the HUD.
        StopEventSelectAvatar();

        SetEnableAllButtons(false);
    }

    public void SetEnableAllButtons(bool isEnable)
    {
        for (int i = 0; i < m_uiBtnAll.Length; i++)
        {
            m_uiBtnAll[i].isEnabled = isEnable;
        }
    }

    public void OnBtnOptionsClickNGUI()
    {
        m_uiPUOptionsScript.ShowOptions();

        // The options pop-up re-enables these buttons when its close tween finishes.
        SetEnableAllButtons(false);
    }

    public void OnBtnInfoClickNGUI()
    {
        LevelLoader.LoadLevelWithLoading("Credits");
    }

    public void OnBtnAvatarRightClickNGUI()
    {
        m_avatarSelectFemaleScript.SelectAvatarFemale();
    }

    public void OnBtnAvatarLeftClickNGUI()
    {
        m_avatarSelectMaleScript.SelectAvatarMale();
    }
    
    public void OnAnimFadeFinishNGUI()
    {
        // Clearing the delay makes every later balloon run start at once, so only the first run
        // uses the delay set on the tweener.
        m_uiTBalon.delay = 0;
        // Balon

        if (m_isAnimFadeOut)
        {
            // Balon is not supposed to move, just stopped
            if (!GameManager.isReady)
            {
                // Trace: before play, StopEventSelectAvatar sets fade-out and clears isReady. The
                // finished reverse lands here and replays the intro forward, and the next finish
                // takes the else branch and sets isReady.
                m_isAnimFadeOut = false;

                // Balon
                m_uiTBalon.PlayForward();
                // Animation Main Menu
                m_uiTTweenTop.PlayForward();
                m_uiTBtnPlay.PlayForward();
                m_uiTFooter.PlayForward();
                m_uiTCostume.PlayForward();
            }
        }
        else
        {
            // A finished fade-in marks the menu ready.
            GameManager.isReady = true;
        }
    }

    public void OnAnimFinishNGUI()
    {
        if (m_isAnimOut)
        {
            // Acts only after StartGame has set m_isAnimOut. The menu deactivates itself and the
            // in-game HUD slides in.
            gameObject.SetActive(false);
            m_uiInGameScript.ShowUI();
        }
    }
}
