/*
 * A roadside figure that reacts when the player passes. Touching the collector arms it and tells
 * the avatar which side to wave to; Update then steps through NORMAL, TOSS, SHOWING, ON_SHOW,
 * HIDING and DISPOSING, but only while GameManager.isStartCountTime is set, and reports each state
 * through onStateChange. In TOSS with LanlaViaW active and not hiding, it only claps, stays in
 * SHOWING and is destroyed 10 seconds later. Otherwise it reparents to the camera holder on its
 * side, rises, holds for m_timeShow, sinks and is destroyed. Volume follows GameManager.setVolSFX
 * from Awake until OnDestroy.
 */
using UnityEngine;
using System.Collections;

public class CollectibleSpecial : MonoBehaviour
{
    /// <summary>
    /// Subscribers receive every state, starting with NORMAL from Start.
    /// </summary>
    public delegate void OnStateChange(UpdateState state);

    public enum CollectibleSpecialGender
    {
        MALE,
        FEMALE
    }

    public enum UpdateState
    {
        NORMAL,
        TOSS,
        SHOWING,
        ON_SHOW,
        HIDING,
        DISPOSING
    }

    /// <summary>
    /// Must be assigned before Start, which calls it directly.
    /// </summary>
    [HideInInspector]
    public OnStateChange onStateChange;
    [HideInInspector]
    public bool m_isSpecialTagging;

    public AudioManager m_audioManager;
    public AudioSource m_audioSourceClap;
    public AudioSource m_audioSourceSupport;
    /// <summary>
    /// Only the y values of m_hidePos and m_showPos are used as limits; they are local offsets
    /// under the holder.
    /// </summary>
    public Vector3 m_hidePos = new Vector3(0f, -1.5f, 0f);
    public Vector3 m_showPos = new Vector3(0f, 1.5f, 0f);
    public Vector3 m_showRot = new Vector3(0f, 180f, 0f);
    public CollectibleSpecialGender m_gender;
    public float m_speedShow = 10f;
    public float m_speedHide = 10f;
    public float m_timeShow = 1.5f;
    public bool m_isRight;

    public GameObject optimisParticlePrefab;
    public ParticleSystem optimisParticle;

    UpdateState m_state;
    float m_tick;
    bool m_isActive;
    /// <summary>
    /// Set in OnDestroy so that a pending DestroyMe skips Destroy.
    /// </summary>
    bool m_isDestroyed;

    // TOSS dan SHOWING
    bool m_isTossed;
    /// <summary>
    /// Recomputed only in TOSS; while it stays true, SHOWING returns early, so the figure waits for
    /// its 10 second destruction.
    /// </summary>
    bool m_isLanlaViaWActive;

    // ================================================== Monobehaviour
    void Awake()
    {
        // Applies the current volume at once, then subscribes to later changes.
        SetVolSFXCollectibleSpecial(GameManager.volPercentage);
        GameManager.setVolSFX += SetVolSFXCollectibleSpecial;
    }

    void Start()
    {
        onStateChange(m_state);

        // randomize bunyi ketepokan
        if(m_gender == CollectibleSpecialGender.MALE)
        {
            // audio suara
            if(Random.Range(0, 2) == 0)
            {
                // Half the time a random WoW clip is picked, otherwise a random Go clip, both for
                // the figure's gender; the integer Random.Range excludes its maximum, so the index
                // stays in range.
                m_audioSourceSupport.clip = m_audioManager.m_audioClipsWoWMale[
                    Random.Range(0, m_audioManager.m_audioClipsWoWMale.Length)];
            }
            else
            {
                m_audioSourceSupport.clip = m_audioManager.m_audioClipsGoMale[
                    Random.Range(0, m_audioManager.m_audioClipsGoMale.Length)];
            }
        }
        else
        {
            // audio suara
            if(Random.Range(0, 2) == 0)
            {
                m_audioSourceSupport.clip = m_audioManager.m_audioClipsWoWFemale[
                    Random.Range(0, m_audioManager.m_audioClipsWoWFemale.Length)];
            }
            else
            {
                m_audioSourceSupport.clip = m_audioManager.m_audioClipsGoFemale[
                    Random.Range(0, m_audioManager.m_audioClipsGoFemale.Length)];
            }
        }
        
        // Uses an assigned or child ParticleSystem first, and only instantiates the prefab 1 unit
        // above the figure when there is none.
        if(optimisParticle == null)
            optimisParticle = GetComponentInChildren<ParticleSystem>();
        if(optimisParticle == null)
        {
            GameObject go = (GameObject)Instantiate(optimisParticlePrefab);
            go.transform.parent = transform;
            go.transform.localPosition = Vector3.up * 1f;
            go.transform.localRotation = Quaternion.identity;

            optimisParticle = go.GetComponent<ParticleSystem>();
        }
    }

    void OnTriggerEnter(Collider coll)
    {
        if(coll.tag == GameManager.TAG_COLLECTOR)
        {
            // Tells the avatar which side to wave to and resets its distance counter; the collider
            // is then disabled so this trigger fires once.
            GameManager.avatar.m_isWavingRight = m_isRight;
            GameManager.avatar.m_isWavingLeft = !m_isRight;
            GameManager.avatar.m_distanceFromTrigWave = 0;
            
            m_isActive = true;
            collider.enabled = false;
        }
    }

    void Update()
    {
        if(m_isActive && GameManager.isStartCountTime)
        {
            Vector3 localPos;

            switch(m_state)
            {
                case UpdateState.NORMAL:
                    // NORMAL lasts a single frame after the trigger.
                    m_state = UpdateState.TOSS;
                    onStateChange(m_state);
                    break;

                case UpdateState.TOSS:
                    m_isLanlaViaWActive = GameManager.IsLanlaViaWActive && !GameManager.isLanlaViaWHiding;

                    // LanlaViaW Manager is active
                    // Push Pull
                    if(m_isLanlaViaWActive)
                    {
                        if(!m_isTossed)
                        {
                            // When the player's gender matches the figure's side (male with right,
                            // female with left), the player must come within 1.15 units; otherwise
                            // within 3.15 units.
                            if((GameManager.avatar.m_gender == Avatar.AvatarGender.MALE && m_isRight) ||
                                (GameManager.avatar.m_gender == Avatar.AvatarGender.FEMALE && !m_isRight))
                            {
                                if(Vector3.Distance(transform.position, GameManager.avatar.transform.position) < 1.15f)
                                {
                                    m_audioSourceClap.Play();
                                    m_isTossed = true;
                                    StartCoroutine(DestroyMe(10f));
                                    m_state = UpdateState.SHOWING;
                                    onStateChange(m_state);
                                    optimisParticle.Play();
                                    GameManager.avatar.m_particleOptimis.Emit(20);
                                }
                            }
                            else
                            {
                                if(Vector3.Distance(transform.position, GameManager.avatar.transform.position) < 3.15f)
                                {
                                    m_audioSourceClap.Play();
                                    m_isTossed = true;
                                    StartCoroutine(DestroyMe(10f));
                                    m_state = UpdateState.SHOWING;
                                    onStateChange(m_state);
                                    optimisParticle.Play();
                                    GameManager.avatar.m_particleOptimis.Emit(20);
                                }
                            }
                        }
                    }
                    // LanlaViaW is not active
                    // Idle
                    else
                    {
                        // Within 1.15 units the figure attaches to its side's camera holder at
                        // m_hidePos and faces m_showRot, so it moves with the camera from then on.
                        if(Vector3.Distance(transform.position, GameManager.avatar.transform.position) < 1.15f)
                        {
                            m_audioSourceClap.Play();
                            
                            transform.parent = m_isRight ? GameManager.holderRight : GameManager.holderLeft;
                            transform.localPosition = m_hidePos;
                            transform.localEulerAngles = m_showRot;
                            
                            m_state = UpdateState.SHOWING;
                            onStateChange(m_state);

                            if(GameManager.isStartCountTime)
                            {
                                // The multiplier bar grows only when LanlaViaW is inactive or
                                // hiding.
                                if(!GameManager.IsLanlaViaWActive || GameManager.isLanlaViaWHiding)
                                    GameManager.BarMultiplier++;
                            }

                            optimisParticle.Play();
                            GameManager.avatar.m_particleOptimis.Emit(20);
                        }
                    }
                    break;
                
                case UpdateState.SHOWING:
                    // ketika joko wow aktif, perut tidak terangkat
                    if(m_isLanlaViaWActive)
                        return;

                    localPos = transform.localPosition;
                    localPos.y += m_speedShow * Time.deltaTime;

                    // Rises at m_speedShow per second, so going from -1.5 to 1.5 at 10 takes 0.3
                    // s; at the top it clamps, plays the support voice and records the time.
                    if(localPos.y >= m_showPos.y)
                    {
                        m_audioSourceSupport.Play();
                        localPos.y = m_showPos.y;
                        m_state = UpdateState.ON_SHOW;
                        m_tick = Time.time;
                        onStateChange(m_state);
                    }

                    transform.localPosition = localPos;
                    break;

                case UpdateState.ON_SHOW:
                    // Holds for m_timeShow seconds, 1.5 by default.
                    if(m_tick + m_timeShow < Time.time)
                    {
                        m_state = UpdateState.HIDING;
                        onStateChange(m_state);
                    }
                    break;

                case UpdateState.HIDING:
                    localPos = transform.localPosition;
                    localPos.y -= m_speedHide * Time.deltaTime;

                    // Sinks at m_speedHide until it reaches m_hidePos.y, then clamps and disposes.
                    if(localPos.y <= m_hidePos.y)
                    {
                        localPos.y = m_hidePos.y;
                        m_state = UpdateState.DISPOSING;
                        m_tick = Time.time;
                        onStateChange(m_state);
                    }

                    transform.localPosition = localPos;
                    break;

                case UpdateState.DISPOSING:
                default:
                    // Clearing m_isActive makes this run once, so only one DestroyMe coroutine
                    // starts.
                    m_isActive = false;
                    StartCoroutine(DestroyMe());
                    break;
            }
        }
    }

    void OnDestroy()
    {
        m_isDestroyed = true;

        GameManager.setVolSFX -= SetVolSFXCollectibleSpecial;
    }

    // ================================================== Public
    public void SetVolSFXCollectibleSpecial(float volPercentage)
    {
        // Both sources use the global percentage unscaled.
        m_audioSourceClap.volume = volPercentage * 1f;
        m_audioSourceSupport.volume = volPercentage * 1f;
    }

    /// <summary>
    /// A delay of zero or less waits only until the end of the frame; Destroy is skipped if
    /// OnDestroy has already run.
    /// </summary>
    IEnumerator DestroyMe(float delay = 0)
    {
        if(delay <= 0)
            yield return new WaitForEndOfFrame();
        else
            yield return new WaitForSeconds(delay);
        
        if(!m_isDestroyed)
            Destroy(gameObject);
    }
}
