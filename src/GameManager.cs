/*
 * Runs one round of an endless runner and holds the state the rest of the game reads through
 * static fields: score, speed, the aspiration and multiplier bars, slow motion and saved settings.
 * Awake and Start reset that shared state for each scene. Update raises the time scale over real
 * time, spawns the companion once the aspiration bar is full, and eases the time scale back after
 * slow motion. Property setters push changes to the UI, audio and PlayerPrefs, and saved settings
 * are read on first access.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameManager : MonoBehaviour {

	public static float runDistance = 0.0f;
	public float lanlaViaWFirstDistance = 2.5f;

	public static int hiScore = 0;
	public static float score = 0f;

	public static bool isStartCountTime = false;
	public static bool isReady = false;
	public static bool isRetry = false; // is current player retry game?
	public static bool isCredits = false; // all animation done, jokowi is waiting player (at end creadit)
	public static bool isWaitingForTurn = false;

	public static float volPercentage = 1.0f;

	#region persistent
	// save to PlayerPrefs
	public const string KEY_IS_TUTORIAL = "is_tortorriyal";
	public const string KEY_LAST_GENDER = "last_air_gender";  
	public const string KEY_HI_SCORE = "jokowi_hiscore";
	public const string KEY_BGM = "bgm";
	public const string KEY_SFX = "sfx";
	public const string KEY_IDX_COSTUME = "idx_costume";

	#endregion
	#region tag
	// Game object tags
	public const string TAG_STAR = "Star";
	public const string TAG_COLLECTOR = "Collector";
	public const string TAG_HAZARD_NO = "Untagged";
	public const string TAG_HAZARD_FRONT = "Front Obstacle";
	public const string TAG_HAZARD_FULLBODY = "Deadly Obstacle";
	public const string TAG_GROUND_COVER = "Ground Cover";
	#endregion

	#region layer
	// Game Object Layers
	public const int LYR_DEFAULT = 0;
	public const int LYR_GROUND = 10;
	public const int LYR_JOKOWOW = 11;
	public const int LYR_OBSTACLE = 12;
	public const int LYR_COLLECTIBLE = 13;
	#endregion

	// Cam Shake Value
	public const float CAM_SHAKE = 0.25f;

	public static Avatar avatar;

	public static Transform holderLeft;
	public static Transform holderRight;

	public static Collector collector;
	public static Follower followerScript;
	public static CameraTargetLook camTargetLookScript;
	public static UIMainMenu uiMainMenuScript;
	public static AudioManager audioManager;
	public static UIInGame uiInGameScript;
	public static SetVolSFX setVolSFX;

	public static EnableSFXObstacle enableSFXObstacle;

	#region props
	public GameObject lanlaViaW;

	public GameObject avatarMale; // important for generate lanlaViaW
	public GameObject avatarFemale;

	private float tickSpeedCalc;
	#endregion
	#region method
	void Awake() {
		Application.targetFrameRate = 60;
		isStartCountTime = false;
		isReady = false;
		audioManager = GetComponent<AudioManager>();

		// Undoes the +50 steps that IsLanlaViaWActive adds each time the companion leaves.
		GameConfig.barAspirationLimit = DEFAULT_BAR_ASPIRATION_LIMIT;
		isJokowiShowed = false;
		_isLanlaViaWActive = false;
		// A run left from the pause menu during slow motion must not start the next one in it.
		_isSlowMotion = false;
		jokowiCount = 0;
	}
	void Start() {
		runDistance = 0;
		score = 0;

		// score was just zeroed, so this only loads the saved high score into hiScore.
		CheckHiScore();
		
		BarAspiration = 0;
		// The multiplier is static too: cleared first, or a maxed one from the last round would
		// keep the setter from taking the reset.
		multiplier = 0;
		// Provided multiplierMax is above 0, the setter then leaves multiplier at 0 / 8 + 1 = 1.
		BarMultiplier = 0;
		tickSpeedCalc = 0f;
		
		Time.timeScale = 1;
		// A retry can come while the last round's ease after slow motion still runs.
		isTweeningTimeScale = false;

		isWaitingForTurn = false;
		
		// On a first run the follower, camera, collector and main menu start their
		// avatar-selection events, so these static references must already be assigned by then.
		if (!isRetry) {
			followerScript.StartEventSelectAvatar(avatar);
			camTargetLookScript.StartEventSelectAvatar(avatar);
			collector.StartEventSpecial();
			uiMainMenuScript.StartEventSelectAvatar();
		}
	}
	void Update() {
		
		// Increase Character Speed Little by Little
		if(isStartCountTime && !IsSlowMotion && Time.timeScale < GameConfig.speedIncreaseMax) {
			if (float.IsNaN(tickSpeedCalc)) {
				// A zero time scale makes the division below 0 / 0, which leaves NaN; it is
				// replaced here before the next sum.
				tickSpeedCalc = 1;
			}
			// deltaTime is already scaled, so dividing by timeScale sums real seconds: at a scale
			// of 2 and 60 fps it adds about 0.0333 / 2 = 0.0167.
			tickSpeedCalc += Time.deltaTime / Time.timeScale;
			// Each full speedIncreaseTime of real time adds one speedIncrease step, and the
			// remainder carries over to the next frame.
			while (tickSpeedCalc > GameConfig.speedIncreaseTime) 
			{
				Time.timeScale += GameConfig.speedIncrease;
				tickSpeedCalc -= GameConfig.speedIncreaseTime;
			}
		}
		
		// Spawn a lanlaViaW
		if (!IsLanlaViaWActive && IsFullBar())
		{
			// Setting the flag first starts the ambient sound and blocks a second spawn until the
			// flag is set back to false.
			IsLanlaViaWActive = true;
			jokowiCount++;
			isJokowiShowed = true;

			SpawnLanlaViaW();
			LaneGenerator.Instance.minGenerateRange = 10;
		}
		
		// When slow motion ends, the setter drops the scale to 0.1; this block eases it back to
		// the speed saved when slow motion began.
		if(isTweeningTimeScale && Time.timeScale != 0) {
			// The factor grows by 0.1 per real second, so the final snap comes after about ten
			// real seconds, while the lerp with a rising factor closes most of the gap sooner.
			lerpTimeScaleValue += 0.1f * (Time.deltaTime / Time.timeScale);
			
			
			if(lerpTimeScaleValue > 1.0f) {
				lerpTimeScaleValue = 0;
				isTweeningTimeScale = false;
				Time.timeScale = prevTimeScale;
			}
			else {
				Time.timeScale = Mathf.Lerp(Time.timeScale, prevTimeScale, lerpTimeScaleValue);
			}
		}
	}
	void OnLevelWasLoaded(int level) {
		if(level == 0) {
			GameConfig.barAspirationLimit = DEFAULT_BAR_ASPIRATION_LIMIT;
		}
	}
	void OnApplicationQuit() {
		GameConfig.barAspirationLimit = DEFAULT_BAR_ASPIRATION_LIMIT;
	}
	#endregion
	#region custom

	public static bool isLanlaViaWHiding = false;

	private static bool _isLanlaViaWActive = false;
	private static bool _isSlowMotion = false;
	private static uint _barAspiration = 0;
	private static uint _barMultiplier = 0;
	/// <summary>
	/// Captured once from GameConfig when the class is first initialised, before any of the +50
	/// steps, and used to restore the limit.
	/// </summary>
	private static uint DEFAULT_BAR_ASPIRATION_LIMIT = GameConfig.barAspirationLimit;
	public static uint multiplier = 0; // multiplier counter
	
	#region method static
	public static void CheckHiScore()
	{
		hiScore = PlayerPrefs.GetInt(KEY_HI_SCORE, 0);
		score = (int)score;

		if(score > hiScore)
		{
			hiScore = (int)score;
			PlayerPrefs.SetInt(KEY_HI_SCORE, hiScore);
		}
	}
	
	public static bool IsFullBar()
	{
		return (BarAspiration >= GameConfig.barAspirationLimit && !isWaitingForTurn);
	}
	#endregion

	// Is LanlaViaW Active 
	public static bool IsLanlaViaWActive {
		get { return _isLanlaViaWActive; }
		set 
		{
			if(_isLanlaViaWActive != value)
			{
				_isLanlaViaWActive = value;
				// LanlaViaW mode ON/OFF
				if(_isLanlaViaWActive == false) {					
						// Each time the companion leaves, the limit rises by 50 while it is under
						// 450: from 300 it goes to 350, 400, 450 and then stays there.
						if(GameConfig.barAspirationLimit < 450) {
							GameConfig.barAspirationLimit += 50;
						}
						avatar.StopEventSpecialJ();
						collector.StopEventSpecial();
				}
				else {
					if (!IsSFXMute) {
						audioManager.m_audioSourceAmbientLanlaViaW.volume = 1.0f;
						audioManager.m_audioSourceAmbientLanlaViaW.Play();
					}
					isLanlaViaWHiding = false;
				}				
			}
		}
	}
	
	// Is Slow Motion
	public static bool IsSlowMotion {
		get { return _isSlowMotion; }
		set {
			if(_isSlowMotion != value)
			{
				uiInGameScript.SetEnableAllButtons(!value);
				
				_isSlowMotion = value;
				
				switch(value)
				{
					case true: 
							// The current scale is kept so that the ease in Update can return to
							// it.
							prevTimeScale = Time.timeScale;
							Time.timeScale = GameConfig.slowMotionSpeed;
							break;
					
					case false:
							isTweeningTimeScale = true;
							Time.timeScale = 0.1f;
							break;
				}
			}
		}
	}

	// Bar Aspiration 
	public static uint BarAspiration
	{
		get {	
			return _barAspiration;
		}
		set
		{
			_barAspiration = value;
			
			UIIngameManager.Instance.UpdateAspirationBar(_barAspiration, true);
		}
	}
	public static float PercentageTimeShowJ
	{
		set
		{
			// value is the fraction of the limit to remove: with a limit of 400 and a value of
			// 0.25, the bar becomes 400 - 100 = 300.
			_barAspiration = GameConfig.barAspirationLimit - (uint)(value * GameConfig.barAspirationLimit);
			UIIngameManager.Instance.UpdateAspirationBar(_barAspiration, false);
		}
	}

	
	// Bar Multiplier
	public static uint BarMultiplier
	{
		get {	
			return _barMultiplier;
		}
		set
		{
			// New values are taken only while multiplier is below multiplierMax. The multiplier
			// then goes up by one for every 8 bar points, so 17 gives 17 / 8 + 1 = 3.
			if(multiplier < GameConfig.multiplierMax) {
				_barMultiplier = value;
				multiplier = (_barMultiplier / 8) + 1;
				
				UIIngameManager.Instance.UpdateMultiplierBar(_barMultiplier);
			}
		}
	}

	private static bool _isBGMMute;
	private static bool _isSFXMute;
	private static Avatar.AvatarGender _lastGender;
	private static bool _isTutorial;
	private static int _idxCostume;
	/// <summary>
	/// Set by LoadAllSavedData. Each getter below loads all saved values once, on the first read.
	/// </summary>
	private static bool isLoadAllSavedData = false;

	public static bool isJokowiShowed = false;
	public static int jokowiCount = 0;

	//TWEEN TIME
	private static bool isTweeningTimeScale = false;
	private static float prevTimeScale;
	private float lerpTimeScaleValue;
	
	// BGM On/Off
	public static bool IsBGMMute {
		get {
			if(!isLoadAllSavedData) LoadAllSavedData();
			return _isBGMMute;
		}
		set {
			// Setters compare with the cached value, so only a real change touches audio and
			// PlayerPrefs. Before any getter has run, that cached value is the type default rather
			// than the saved one.
			if(_isBGMMute != value) {
				_isBGMMute = value;
				if(value) {
					audioManager.StopBGM(0.5f);
				}
				else {
					audioManager.PlayBGM();
				}
				PlayerPrefs.SetInt(KEY_BGM, (_isBGMMute) ? 1 : 0);
			}
		}
	}

	// SFX On/Off
	public static bool IsSFXMute {
		get {
			if(!isLoadAllSavedData) LoadAllSavedData();
			return _isSFXMute;
		}
		set {
			if(_isSFXMute != value) {
				_isSFXMute = value;
				volPercentage = (value) ? 0.0f : 1.0f;
				setVolSFX.Invoke(volPercentage);
				PlayerPrefs.SetInt(KEY_SFX, (_isSFXMute) ? 1 : 0);
			}
		}
	}
	
	public static Avatar.AvatarGender LastGender {
		get { 
			if(!isLoadAllSavedData) LoadAllSavedData();
			return _lastGender; 
		}
		set { 
			if(_lastGender != value) {
				_lastGender = value;
				// Saved as 0 for MALE and 1 for any other gender. LoadAllSavedData reads 0 as MALE
				// and anything else as FEMALE.
				PlayerPrefs.SetInt(KEY_LAST_GENDER, (_lastGender == Avatar.AvatarGender.MALE) ? 0 : 1);
			}
		}
	}

	public static bool IsTutorial {
		get {
			if(!isLoadAllSavedData) LoadAllSavedData();
			return _isTutorial; 
		}
		set {
			if(_isTutorial != value) {
				_isTutorial = value;
				PlayerPrefs.SetInt(KEY_IS_TUTORIAL, (!_isTutorial) ? 0 : 1);
			}
		}
	}

	// custome costume save and load
	public static int IdxCostume {
		get { 
			if(!isLoadAllSavedData) LoadAllSavedData();
			return _idxCostume; 
		}
		set { 
			if(_idxCostume != value) {
				_idxCostume = value;
				PlayerPrefs.SetInt(KEY_IDX_COSTUME, _idxCostume);
			}
		}
	}

	public static void LoadAllSavedData() {
		_isBGMMute = PlayerPrefs.GetInt(KEY_BGM, 0) == 0 ? false : true;
		_isSFXMute = PlayerPrefs.GetInt(KEY_SFX, 0) == 0 ? false : true;
		_lastGender = (PlayerPrefs.GetInt(KEY_LAST_GENDER, 0) == 0) ? Avatar.AvatarGender.MALE : Avatar.AvatarGender.FEMALE;
		_isTutorial = PlayerPrefs.GetInt(KEY_IS_TUTORIAL, 1) == 0 ? false : true;
		_idxCostume = PlayerPrefs.GetInt(KEY_IDX_COSTUME, 0);
		volPercentage = (_isSFXMute)?0.0f:1.0f;
		isLoadAllSavedData = true;
	}
	#endregion
	
	#region lanlaViaW
	/// <summary>
	/// Places the companion in the middle lane at the player's progress along it, then a cameo of
	/// the other gender in a neighbouring lane further back. It then hands the companion to the
	/// avatar, collector, follower and camera, and starts slow motion.
	/// </summary>
	private void SpawnLanlaViaW() {
		// Distance from the current lane's origin to the player, reused to move each spawn point
		// the same way along its own lane.
		float distanceBetLane = Vector3.Distance(avatar.transform.position, avatar.m_currLane.transform.position);

		Vector3 spawnPos = avatar.m_currLane.GetMiddleLane().transform.position;
		spawnPos += avatar.m_currLane.GetMiddleLane().transform.forward * distanceBetLane;
		// lanlaViaWFirstDistance places the companion that far behind the player.
		spawnPos += -avatar.transform.forward * lanlaViaWFirstDistance;

		GameObject jkw = Instantiate(lanlaViaW, spawnPos, avatar.transform.rotation) as GameObject;
		LanlaViaW jkwS = jkw.GetComponent<LanlaViaW>();

		GameObject cameoAvatar;
		// A male player gets the female cameo in the left neighbour lane; a female player gets the
		// male one in the right lane.
		if(avatar.m_gender == Avatar.AvatarGender.MALE) {
			// The prefab is marked CAMEO only for Instantiate to copy, then set back to MAIN on
			// the prefab itself.
			avatarFemale.GetComponent<Avatar>().m_type = Avatar.AvatarType.CAMEO;
			spawnPos = avatar.m_currLane.GetMiddleLane().neighborLeft.transform.position;
			spawnPos += avatar.m_currLane.GetMiddleLane().neighborLeft.transform.forward * distanceBetLane;
			spawnPos += -avatar.transform.forward * (lanlaViaWFirstDistance + jkwS.m_distanceToAvatar);
			cameoAvatar = Instantiate(avatarFemale, spawnPos, avatar.transform.rotation) as GameObject;
			avatarFemale.GetComponent<Avatar>().m_type = Avatar.AvatarType.MAIN;
		}
		else {
			avatarMale.GetComponent<Avatar>().m_type = Avatar.AvatarType.CAMEO;
			spawnPos = avatar.m_currLane.GetMiddleLane().neighborRight.transform.position;
			spawnPos += avatar.m_currLane.GetMiddleLane().neighborRight.transform.forward * distanceBetLane;
			spawnPos += -avatar.transform.forward * (lanlaViaWFirstDistance + jkwS.m_distanceToAvatar);
			cameoAvatar = Instantiate(avatarMale, spawnPos, avatar.transform.rotation) as GameObject;
			avatarMale.GetComponent<Avatar>().m_type = Avatar.AvatarType.MAIN;
		}
		cameoAvatar.layer = GameManager.LYR_DEFAULT;
		CameoAvatar cameoAvatarS = cameoAvatar.GetComponent<CameoAvatar>();
		cameoAvatarS.m_lanlaViaWScript = jkwS;

		avatar.StartEventSpecialJ(jkwS);
		collector.StartEventSpecial();
		followerScript.StartEventSpecialJ(jkw.transform);
		camTargetLookScript.StartEventSpecialJ(jkw.transform);
		IsSlowMotion = true;

		StartCoroutine(SpawnBaricade());
	}

	IEnumerator SpawnBaricade() {
		// WaitForSeconds uses scaled time, so under the slow motion just started this wait lasts
		// longer in real time.
		yield return new WaitForSeconds(0.1f);
		if (LaneGenerator.Instance.isSpecialTagging) {
			// generate baricade's npc
			LaneComponent lane = avatar.m_currLane.neighborFront;
			// Fills every lane ahead of the player up to the first curve lane or the end of the
			// chain.
			while (lane != null && !lane.isCurveLane)
			{
				LaneGenerator.Instance.GenerateNPCBaricade(lane);
				lane = lane.neighborFront;
			}
		}
	}
	#endregion
	
	#region sApi
	/// <summary>
	/// Every overload sends the event once as named. When GA_PLATFORM is not empty, it sends it
	/// again with that prefix in front, so a prefix P turns event E into a second event PE.
	/// </summary>
	public static void SendAnalytics(string eventName, float? eventValue, Vector3 trackPosition) {
		GA.API.Design.NewEvent(eventName, eventValue, trackPosition);
		if (GameConfig.GA_PLATFORM.Length != 0) {
			GA.API.Design.NewEvent(GameConfig.GA_PLATFORM + eventName, eventValue, trackPosition);
		}
	}

	public static void SendAnalytics(string eventName, Vector3 trackPosition) {
		GA.API.Design.NewEvent(eventName, trackPosition);
		if (GameConfig.GA_PLATFORM.Length != 0) {
			GA.API.Design.NewEvent(GameConfig.GA_PLATFORM + eventName, trackPosition);
		}
	}

	public static void SendAnalytics(string eventName, float? eventValue, float x, float y, float z) {
		GA.API.Design.NewEvent(eventName, eventValue, x, y, z);
		if (GameConfig.GA_PLATFORM.Length != 0) {
			GA.API.Design.NewEvent(GameConfig.GA_PLATFORM + eventName, eventValue, x, y, z);
		}
	}

	public static void SendAnalytics(string eventName, float x, float y, float z) {
		GA.API.Design.NewEvent(eventName, x, y, z);
		if (GameConfig.GA_PLATFORM.Length != 0) {
			GA.API.Design.NewEvent(GameConfig.GA_PLATFORM + eventName, x, y, z);
		}
	}
	
	public static void SendAnalytics(string eventName, float eventValue) {
		GA.API.Design.NewEvent(eventName, eventValue);
		if (GameConfig.GA_PLATFORM.Length != 0) {
			GA.API.Design.NewEvent(GameConfig.GA_PLATFORM + eventName, eventValue);
		}
	}
	
	public static void SendAnalytics(string eventName) {
		GA.API.Design.NewEvent(eventName);
		if (GameConfig.GA_PLATFORM.Length != 0) {
			GA.API.Design.NewEvent(GameConfig.GA_PLATFORM + eventName);
		}
	}
	#endregion
}
