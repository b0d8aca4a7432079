/*
 * When it touches the collector, a coin adds its score times GameManager.multiplier and raises the
 * aspiration bar unless LanlaViaW is active. It then flies toward a point 1 unit above the player
 * each frame and destroys itself.
 */
using UnityEngine;
using System.Collections;

// each coin has this script
public class Collectible : MonoBehaviour
{
    public AudioManager m_audioManager;
    public int m_score = 50;
    public float m_collectSpeed = 11;

    // ================================================== Monobehaviour
    void Start()
    {
        tag = GameManager.TAG_STAR;
    }
    
    void OnTriggerEnter(Collider coll)
    {
        if(coll.gameObject.tag == GameManager.TAG_COLLECTOR)
        {
            GameManager.score += m_score * GameManager.multiplier;

            if(!GameManager.IsLanlaViaWActive)
                GameManager.BarAspiration++;
            
            LaneCurvedObject laneCurvedObjectScript = GetComponent<LaneCurvedObject>();
            // Switched off, when present, before Collect starts moving the coin.
            if(laneCurvedObjectScript != null)
                laneCurvedObjectScript.enabled = false;
            StartCoroutine(Collect());

            ParticleSystem particle = GameManager.avatar.m_particleOptimis;
            if(particle != null)
                particle.Emit(GameManager.avatar.m_particleOptimisNum);
        }
    }
    
    IEnumerator Collect()
    {
        while(true)
        {
            Vector3 target = GameManager.avatar.gameObject.transform.position;
            target.y++;
            
            Vector3 direction = target - transform.position;
            float dist = direction.magnitude;
            direction.Normalize();
            
            // Moves at a fixed speed toward a target recomputed every frame, so it follows a
            // moving player; within 1 unit it plays its sound unless muted and stops.
            transform.position += direction * m_collectSpeed * Time.deltaTime;
            
            // play sound
            if(dist < 1f)
            {
                if(!GameManager.IsSFXMute)
                {
                    // The clip is chosen by the audio manager's current combo index.
                    int idx = m_audioManager.IdxSndCombo;
                    AudioSource.PlayClipAtPoint(m_audioManager.m_audioClipsCollectible[idx], transform.position, 0.2f);
                }
                break;
            }

            yield return null;
        }

        Destroy(gameObject);
    }
}
