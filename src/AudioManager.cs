using UnityEngine;
using System.Collections;

/// <summary>
/// Background music and the shared sounds, on the GameManager object. The music starts unless BGM
/// is muted; the other sources follow GameManager.setVolSFX.
/// </summary>
public class AudioManager : MonoBehaviour
{
	public AudioSource m_audioSourceBGM;
	public AudioSource m_audioSourceGo;
	public AudioSource m_audioSourceAmbient; // special lanes
	public AudioSource m_audioSourceAmbientLanlaViaW; // bonus mode

	public AudioClip[] m_audioClipsCollectible; // coin combo, one clip per step
	public AudioClip[] m_audioClipsWoWMale;
	public AudioClip[] m_audioClipsGoMale;
	public AudioClip[] m_audioClipsWoWFemale;
	public AudioClip[] m_audioClipsGoFemale;

	private float m_volBGM;
	private int m_idxFadeBGM;
	private int m_idxSndCombo;
	private float m_lastCollectTime = float.MinValue;

	void Awake()
	{
		m_volBGM = m_audioSourceBGM.volume;
		SetVolSFXAudioManager(GameManager.IsSFXMute ? 0f : 1f);
		GameManager.setVolSFX += SetVolSFXAudioManager;
	}

	void Start()
	{
		if (!GameManager.IsBGMMute) {
			PlayBGM();
		}
	}

	void OnDestroy()
	{
		GameManager.setVolSFX -= SetVolSFXAudioManager;
	}

	/// <summary>
	/// Read once per collected coin: a coin within GameConfig.comboTimeLimit of the previous one
	/// climbs to the next clip (up to the last), otherwise the combo starts again at 0.
	/// </summary>
	public int IdxSndCombo {
		get {
			if (Time.time - m_lastCollectTime <= GameConfig.comboTimeLimit) {
				if (m_idxSndCombo < m_audioClipsCollectible.Length - 1) {
					m_idxSndCombo++;
				}
			} else {
				m_idxSndCombo = 0;
			}
			m_lastCollectTime = Time.time;
			return m_idxSndCombo;
		}
	}

	public void PlayBGM()
	{
		m_idxFadeBGM++; // ends a fade still running
		m_audioSourceBGM.volume = m_volBGM;
		m_audioSourceBGM.Play();
	}

	public void StopBGM(float fadeTime)
	{
		StartCoroutine(FadeOutBGM(++m_idxFadeBGM, fadeTime));
	}

	// "Go!" in the chosen runner's voice, when the run starts.
	public void PlaySFXGo()
	{
		AudioClip[] clips = (GameManager.avatar.m_gender == Avatar.AvatarGender.MALE) ? m_audioClipsGoMale : m_audioClipsGoFemale;
		m_audioSourceGo.clip = clips[Random.Range(0, clips.Length)];
		m_audioSourceGo.Play();
	}

	public void PlayAmbient(AudioClip clip)
	{
		m_audioSourceAmbient.clip = clip;
		m_audioSourceAmbient.Play();
	}

	public void StopAmbient()
	{
		m_audioSourceAmbient.Stop();
	}

	public void StopAmbientLanlaViaW()
	{
		m_audioSourceAmbientLanlaViaW.Stop();
	}

	private void SetVolSFXAudioManager(float volPercentage)
	{
		m_audioSourceGo.volume = volPercentage;
		m_audioSourceAmbient.volume = volPercentage;
		m_audioSourceAmbientLanlaViaW.volume = volPercentage;
	}

	/// <summary>
	/// Lowers the music to silence over fadeTime (game time), then stops it. While paused
	/// (timeScale 0) no time passes, so it stops at once. A later PlayBGM or StopBGM ends this fade.
	/// </summary>
	IEnumerator FadeOutBGM(int idxFade, float fadeTime)
	{
		float volStart = m_audioSourceBGM.volume;
		for (float t = 0; t < fadeTime && Time.timeScale > 0; t += Time.deltaTime) {
			m_audioSourceBGM.volume = volStart * (1f - t / fadeTime);
			yield return null;
			if (idxFade != m_idxFadeBGM) {
				yield break;
			}
		}
		m_audioSourceBGM.Stop();
	}
}
