/*
 * Runs the pre-game choice between two avatars, with one instance on each avatar and each pointing
 * at the other through m_otherAvatarSelectScript. Start locks the avatar's keys, caches two
 * iTweenEvent components by index and places the avatar of GameManager.LastGender in front. In
 * Update, swipes or buttons call SelectAvatarMale or SelectAvatarFemale, which tween this avatar
 * forward and the other one back, then make this avatar GameManager.avatar. OnBtnPlayClickNGUI
 * acts only on the selected instance: it sets GameManager.isStartCountTime, which stops any
 * further selection, and uses coroutines to enable the avatar, unlock its keys and destroy the
 * other selector.
 */
using System.Collections;
using UnityEngine;

public class AvatarSelect : MonoBehaviour
{
    /// <summary>
    /// Paired selector on the other avatar; its position, back tween and DestroyMe are driven from
    /// this instance, so the two must reference each other.
    /// </summary>
    public AvatarSelect m_otherAvatarSelectScript;
    public LaneGenerator m_laneGenerator;
    public Shine m_shineScript;
    public GameObject m_centerCamera;

    [HideInInspector]
    public Avatar m_avatarScript;

    InputSwipeDetector m_inputSwipeScript;
    iTweenEvent m_itweenFrontToBack;
    iTweenEvent m_itweenBackToFront;

    // ================================================== Monobehaviour
    void Start()
    {
        // Lane and up/down keys stay locked during selection; EnableKey unlocks them 3 seconds
        // after play starts.
        m_avatarScript = GetComponent<Avatar>();
        m_avatarScript.m_isKeyLREnabled = false;
        m_avatarScript.m_isKeyUDEnabled = false;

        // Depends on component order: the first iTweenEvent must be front-to-back and the second
        // back-to-front; with fewer than two, indexing throws.
        iTweenEvent[] itweenEvents = GetComponents<iTweenEvent>();
        m_itweenFrontToBack = itweenEvents[0];
        m_itweenBackToFront = itweenEvents[1];

        m_inputSwipeScript = GetComponent<InputSwipeDetector>();
        // Gravity stays off while choosing and is switched on only in OnBtnPlayClickNGUI.
        rigidbody.useGravity = false;
        
        // set initial position
        if(m_avatarScript.m_gender == GameManager.LastGender)
        {
            // The last-chosen avatar goes to x 0, z 1, which is the front; the other goes to z
            // 0.5, at x -1 when this avatar is male and x 1 otherwise.
            Vector3 pos = transform.position;
            pos.x = 0;
            pos.z = 1;
            transform.position = pos;

            pos = m_otherAvatarSelectScript.transform.position;
            pos.x = (m_avatarScript.m_gender == Avatar.AvatarGender.MALE) ? -1f : 1f;
            pos.z = 0.5f;
            m_otherAvatarSelectScript.transform.position = pos;
        }

        // On retry the choice is skipped; only the instance that is already GameManager.avatar
        // gets past the check in the play handler.
        if(GameManager.isRetry)
            OnBtnPlayClickNGUI();
    }

    void Update()
    {
        // After the run has started, all selection input is ignored.
        if(GameManager.isStartCountTime)
            return;
        
        if(m_avatarScript.m_gender == Avatar.AvatarGender.MALE)
        {
            // The male avatar reacts to a right swipe or the "Left" button, and the female one to
            // a left swipe or the "Right" button; each selects only itself.
            if(m_inputSwipeScript.IsSwipeRight() || Input.GetButtonDown("Left"))
            {
                if(GameManager.avatar != m_avatarScript)
                    SelectAvatarMale();
            }
        }
        if(m_avatarScript.m_gender == Avatar.AvatarGender.FEMALE)
        {
            if(m_inputSwipeScript.IsSwipeLeft() || Input.GetButtonDown("Right"))
            {
                if(GameManager.avatar != m_avatarScript)
                    SelectAvatarFemale();
            }
        }
    }

    /// <summary>
    /// Expects GameManager.avatar to hold the other avatar, because that avatar's ActIdleStand is
    /// called before it is replaced.
    /// </summary>
    public void SelectAvatarMale()
    {
        if(GameManager.isStartCountTime)
            return;
        
        if(GameManager.avatar != m_avatarScript)
        {
            // set pemain di posisi terdepan
            m_avatarScript.m_audioSourceStrafeRight.Play();

            // female pasti ada di posisi terdepan, male ada di posisi terbelakang
            m_shineScript.PlayReverseThenForward();
            m_itweenBackToFront.Play();
            m_avatarScript.ActIdleStretching();

            // Swaps the pair: this avatar's tween brings it to the front while the other avatar's
            // own tween sends it back.
            m_otherAvatarSelectScript.m_itweenFrontToBack.Play();
            GameManager.uiMainMenuScript.StopEventSelectAvatar();

            // ubah avatar
            GameManager.avatar.ActIdleStand();
            // Replaced last so the previous avatar can still be set to stand idle.
            GameManager.avatar = m_avatarScript;
        }
    }

    /// <summary>
    /// Same sequence as SelectAvatarMale, but plays the left strafe sound.
    /// </summary>
    public void SelectAvatarFemale()
    {
        if(GameManager.isStartCountTime)
            return;
        
        if(GameManager.avatar != m_avatarScript)
        {
            // set pemain di posisi terdepan
            m_avatarScript.m_audioSourceStrafeLeft.Play();

            // male pasti ada di posisi terdepan, female ada di posisi terbelakang
            m_shineScript.PlayReverseThenForward();
            m_itweenBackToFront.Play();
            m_avatarScript.ActIdleStretching();

            m_otherAvatarSelectScript.m_itweenFrontToBack.Play();
            GameManager.uiMainMenuScript.StopEventSelectAvatar();

            // ubah avatar
            GameManager.avatar.ActIdleStand();
            GameManager.avatar = m_avatarScript;
        }
    }

    /// <summary>
    /// Both avatars can receive this handler, but only the one that is GameManager.avatar
    /// continues, and only when isReady or isRetry is set.
    /// </summary>
    public void OnBtnPlayClickNGUI()
    {
        if(GameManager.isStartCountTime)
            return;
        
        if(GameManager.isReady || GameManager.isRetry)
        {
            if(GameManager.avatar == m_avatarScript)
            {
                // play sfx go
                GameManager.audioManager.PlaySFXGo();

                // The camera follower and look target take this avatar and its transform as their
                // new target.
                GameManager.followerScript.StopEventSelectAvatar(m_avatarScript, transform);
                GameManager.camTargetLookScript.StopEventSelectAvatar(m_avatarScript, transform);

                // special collectible
                GameManager.collector.StopEventSpecial();

                m_shineScript.PlayReverse();

                StartCoroutine(EnableKey());
                m_avatarScript.m_laneCurveManager.enabled = true;
                GameManager.LastGender = m_avatarScript.m_gender;

                GameManager.avatar = m_avatarScript;
                // From here on, Update, both Select methods and the check at the top of this
                // method all return early, so the game starts only once.
                GameManager.isStartCountTime = true;

                // Turns off this selector's Update; the Avatar component itself is enabled one
                // second later by StartMe.
                enabled = false;
                rigidbody.useGravity = true;
                m_laneGenerator.isForceEmpty = false;
                // The other selector's teardown runs as a coroutine on this object, with no delay
                // on retry and a 3 second delay otherwise.
                StartCoroutine(m_otherAvatarSelectScript.DestroyMe(GameManager.isRetry));
                StartCoroutine(StartMe());

                GameManager.uiMainMenuScript.StartGame();

                // generate 2 lane, isActive = true
                if(GameManager.isRetry)
                {
                    LaneGenerator.Instance.GenerateLanes(false, true, true);
                    LaneGenerator.Instance.GenerateLanes(false, true, true);
                }

                // Cleared so a later Start does not start the game again automatically.
                GameManager.isRetry = false;

                LaneGenerator.Instance.GameStart();

                GameManager.SendAnalytics("Play:Gender:" + ((GameManager.avatar.m_gender == Avatar.AvatarGender.MALE) ? "Male" : "Female"));
                GameManager.SendAnalytics("Play:Theme Index:" + ThemeManager.instance.activeIndex);
            }
        }
    }

    /// <summary>
    /// Disabling this component at play time does not stop this coroutine, because Unity coroutines
    /// keep running on disabled behaviours.
    /// </summary>
    IEnumerator EnableKey()
    {
        yield return new WaitForSeconds(3f);
        m_avatarScript.m_isKeyLREnabled = true;
        m_avatarScript.m_isKeyUDEnabled = true;
    }

    IEnumerator StartMe()
    {
        yield return new WaitForSeconds(1f);
        m_avatarScript.enabled = true;
    }

    /// <summary>
    /// Waits for the end of the frame; the avatar and its shine are removed after the delay, and
    /// the center camera always after 10 seconds.
    /// </summary>
    IEnumerator DestroyMe(bool isRetry)
    {
        yield return new WaitForEndOfFrame();
        float delay = (isRetry) ? 0f : 3f;
        Destroy(gameObject, delay);
        Destroy(m_centerCamera, 10f);
        Destroy(m_shineScript.gameObject, delay);
    }
}
