/*
 * Runs the results screen. It shows the score and high score, and it loads a theme picture from
 * Resources by a stored theme index. When GameManager.isJokowiShowed is set, it adds a photo step
 * in which a camera snap is saved to persistent storage and merged into the theme picture by
 * imageProcessor.combiner. Three containers (result, take-photo, camera) are toggled so that one
 * is visible at a time. The share methods send either the merged image or the plain theme picture,
 * depending on isPhotoShare. The Twitter and Facebook paths first initialise or authenticate, then
 * call themselves again from event callbacks. Home and Retry reload the LaneTest scene with a
 * different GameManager.isRetry flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Facebook.MiniJSON;

public class UIResultManager : MonoBehaviour
{
	public UILabel				labelScore;
	public UILabel				labelHiScore;

	/// <summary>
	/// Both holders always receive the same texture, through UpdatePhotoHolder or
	/// DelayedUpdatePhoto.
	/// </summary>
	public UITexture			photoHolder;
	public UITexture			photoHolder2;
	public GameObject			avatarMale;
	public GameObject			avatarFemale;
	
	public CameraFeed			cameraModule;
	
	public ImageProcessor		imageProcessor;
	
	/// <summary>
	/// This is a zero-based index into photoList, photoCaption, photoRect, photoRectMale,
	/// photoRectFemale and isMonochrome, so each of those arrays needs at least selectedIdx + 1
	/// entries.
	/// </summary>
	public int					selectedIdx;

	public string[]				photoList;
	public string[]				photoCaption;
	public Rect[]				photoRectMale;
	public Rect[]				photoRectFemale;
	/// <summary>
	/// Start sets this to either photoRectMale or photoRectFemale.
	/// </summary>
	public Rect[]				photoRect;
	public bool[]				isMonochrome;
	
	public UIWidget				containerTakePhoto;
	public UIWidget				containerResult;
	public UIWidget				containerCamera;
	
	public UILabel				labelTakePhoto;
	public UIWidget				labelSkip;
	public UIWidget				labelNext;
	
	public UIButton				buttonShare;
	
	public Texture2D 			selectedPhoto;
	/// <summary>
	/// When true, every share method sends imageProcessor.combiner.resultTexture; when false, it
	/// sends selectedPhoto or a text post.
	/// </summary>
	public bool					isPhotoShare;

	void Awake()
	{
		// Restores the login flag that OnFBLoggedIn persists.
		isFBLoggedIn	= PlayerPrefs.GetInt("isFBLoggedIn", 0) == 1;
		
		avatarMale.GetComponent<Avatar>().m_type	= Avatar.AvatarType.MAIN;
		avatarFemale.GetComponent<Avatar>().m_type	= Avatar.AvatarType.MAIN;
		
		SPInstagram.addEventListener("post_failed", OnPostInstagramFailed);
	}

	void Start()
	{
		// Music fades in: playback starts at volume 0, then iTween raises it to 0.7 at pitch 1
		// over 2 seconds.
		if(!GameManager.IsBGMMute)
		{
			audio.volume = 0f;
			audio.Play();
			iTween.AudioTo(gameObject, 0.7f, 1f, 2f);
		}
        
		// The stored theme_idx is one-based. For example, theme_idx 3 gives selectedIdx 2, while a
		// missing key or 0 gives -1 and falls through to the default below.
		selectedIdx			= PlayerPrefs.GetInt("theme_idx", 0) - 1;
        if(selectedIdx < 0)
        {
            selectedIdx			= GameManager.isJokowiShowed ? 4 : 0;
        }
		
		Debug.Log("selectedIdx: "+ selectedIdx);
        // The texture must be marked readable on import, or GetPixels fails.
        Texture2D tex		= Resources.Load<Texture2D>(photoList[selectedIdx]);
        Color[] pix 		= tex.GetPixels();
        
        // Forces every pixel opaque. The copy goes into a new ARGB32 texture without mipmaps,
        // which leaves tex itself unchanged.
        for(int i = 0; i < pix.Length; i++)
        {
            pix[i].a		= 1f;
        }
        selectedPhoto		= new Texture2D(tex.width, tex.height, TextureFormat.ARGB32, false);
        selectedPhoto.SetPixels(pix);
        selectedPhoto.Apply(false);
        
        Debug.Log("selectedPhoto: "+ selectedPhoto);
        Debug.Log("selectedPhoto: "+ selectedPhoto.width +"x"+ selectedPhoto.height);
        // At this point delayedTextureUpdate is still true, so this only records the texture;
        // DelayedUpdatePhoto shows it later.
        UpdatePhotoHolder(selectedPhoto);
        
		if(GameManager.isJokowiShowed)
		{
			containerResult.gameObject.SetActive(false);
			containerTakePhoto.gameObject.SetActive(true);
			containerCamera.gameObject.SetActive(false);
		
			// The combiner gets the original tex with its alpha intact, not the opaque copy.
			imageProcessor.combiner.frontCoverTexture		= tex;

            // Get photoRect based on avatar gender
            photoRect       = (GameManager.avatar.m_gender == Avatar.AvatarGender.MALE) ? photoRectMale : photoRectFemale;
            
            Debug.Log(photoRect.Length);
            
            // Get photoRect based on selectedIdx
			imageProcessor.combiner.faceRect				= photoRect[selectedIdx];
			// faceRect and isFaceMonochrome are taken from the same selectedIdx slot as the
			// picture.
			imageProcessor.combiner.isFaceMonochrome		= isMonochrome[selectedIdx];
			
			// Check for existing snap
			bool fileExists		= File.Exists(Application.persistentDataPath + PHOTO_PATH);
			if(fileExists)
			{
				// The size read from PlayerPrefs only creates the texture; LoadImage then resizes
				// it to the PNG's real dimensions.
				Texture2D photoTex		= new Texture2D(PlayerPrefs.GetInt("snapWidth", 0), PlayerPrefs.GetInt("snapHeight", 0));
				photoTex.LoadImage(File.ReadAllBytes(Application.persistentDataPath + PHOTO_PATH));
				
				imageProcessor.combiner.faceTexture				= photoTex;
				// CombineImage must run after faceTexture, faceRect, isFaceMonochrome and
				// frontCoverTexture are all set.
				imageProcessor.combiner.CombineImage();
				
				UpdatePhotoHolder(imageProcessor.combiner.resultTexture);

                // The merged photo stays shareable only until this theme's shared_ flag is set to
                // 1.
                isPhotoShare        = canSharePhoto(selectedIdx);

                labelTakePhoto.text     = "Retake photo";
                labelNext.gameObject.SetActive(true);
                labelSkip.gameObject.SetActive(false);
			}
			else
			{
				isPhotoShare        = false;

                labelTakePhoto.text     = "Take photo";
                labelNext.gameObject.SetActive(false);
                labelSkip.gameObject.SetActive(true);
			}
		}
		else
		{
            // Without the photo step, shares always use the plain theme picture.
            isPhotoShare        = false;

			containerResult.gameObject.SetActive(true);
			containerTakePhoto.gameObject.SetActive(false);
			containerCamera.gameObject.SetActive(false);
		}
		
		// The float score is truncated to int before formatting.
		labelScore.text 			= UIIngameManager.formatNumber((int)GameManager.score);
		labelHiScore.text 			= UIIngameManager.formatNumber(GameManager.hiScore);

        // Workaround stutter when screen transition
        StartCoroutine(DelayedUpdatePhoto());
	}
	
	/// <summary>
	/// Holds the most recent texture passed to UpdatePhotoHolder. While delayedTextureUpdate is
	/// true, calls only overwrite this field, so the coroutine displays whichever texture came
	/// last.
	/// </summary>
	Texture2D	textureToUpdate;
	bool		delayedTextureUpdate	= true;
	/// <summary>
	/// Stores the texture, and assigns it to both holders at once only after DelayedUpdatePhoto has
	/// cleared the delay flag.
	/// </summary>
	void UpdatePhotoHolder(Texture2D texture)
	{
		textureToUpdate		= texture;
		
		if(!delayedTextureUpdate)
		{
			photoHolder.mainTexture		= textureToUpdate;
			photoHolder2.mainTexture	= textureToUpdate;
		}
	}
	
    IEnumerator DelayedUpdatePhoto()
    {
        // WaitForSeconds counts scaled time, so this 0.1-second wait follows Time.timeScale.
        yield return new WaitForSeconds(0.1f);
        
		// Clearing the flag first makes later UpdatePhotoHolder calls apply immediately.
		delayedTextureUpdate		= false;
		
		photoHolder.mainTexture		= textureToUpdate;
		photoHolder2.mainTexture	= textureToUpdate;
    }

	void Update()
	{
		// On Android, the back button arrives as KeyCode.Escape.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			Home();
		}
	}

    /// <summary>
    /// The path starts with a slash because it is appended directly to
    /// Application.persistentDataPath.
    /// </summary>
    public static string PHOTO_PATH		= "/Snap.png";
    
    public bool canSharePhoto(int idx)
    {
        // True while the theme has not yet been flagged as shared (key absent or 0).
        return (PlayerPrefs.GetInt("shared_"+ idx, 0) == 0);
    }
    
    /// <summary>
    /// Marks theme idx as shared, which makes canSharePhoto return false for it on later Start
    /// calls.
    /// </summary>
    public void setSharedPhoto(int idx)
    {
        PlayerPrefs.SetInt("shared_"+ idx, 1);
    }
    
    /// <summary>
    /// Clears the shared flag for every index from 0 to photoList.Length - 1.
    /// </summary>
    public void resetSharedPhoto()
    {
        for(int i = 0; i < photoList.Length; i++)
        {
            PlayerPrefs.SetInt("shared_"+ i, 0);
        }
    }
    
    /// <summary>
    /// Sets isRetry to false before loading LaneTest, which Retry does with true.
    /// </summary>
    public void Home()
    {
    	GameManager.isRetry = false;
		
		LevelLoader.LoadLevelWithLoading("LaneTest");
		
		GameManager.SendAnalytics("Result:Home");
	}
    
    /// <summary>
    /// The message is the theme caption, a space, then the share link.
    /// </summary>
    public void ShareNative()
    {
        Debug.Log("Share");
        
        if(isPhotoShare)
        {
            Debug.Log("Share:Photo native");
            
            SPShareUtility.ShareMedia("Jokowi GO!", photoCaption[selectedIdx] +" "+ SHARE_MESSAGE_URL_PATH, imageProcessor.combiner.resultTexture);
        }
        else
        {
            Debug.Log("Share:Post native");
            
            SPShareUtility.ShareMedia("Jokowi GO!", photoCaption[selectedIdx] +" "+ SHARE_MESSAGE_URL_PATH, selectedPhoto);
        }
        
		GameManager.SendAnalytics("Result:Share:Native:Start");
    }
    
    /// <summary>
    /// Failures come back through OnPostInstagramFailed, which Awake registered.
    /// </summary>
    public void ShareInstagram()
    {
        Debug.Log("Share");
        
        if(isPhotoShare)
        {
            Debug.Log("Share:Photo insta");
            
            SPInstagram.Share(imageProcessor.combiner.resultTexture, photoCaption[selectedIdx] +" "+ SHARE_MESSAGE_URL_PATH);
        }
        else
        {
            Debug.Log("Share:Post insta");
            
            SPInstagram.Share(selectedPhoto, photoCaption[selectedIdx] +" "+ SHARE_MESSAGE_URL_PATH);
        }
        
		GameManager.SendAnalytics("Result:Share:Instagram:Start");
    }
    
    void OnPostInstagramFailed(CEvent e)
    {
        // e.data must hold a boxed int. Casting to int first unboxes it, because unboxing straight
        // to the enum requires the exact boxed type.
        InstaErrorCode   errorCode   = (InstaErrorCode)(int)e.data;
        
        Debug.Log("Posting failed with error code "+ errorCode);
    }

	/// <summary>
	/// Because this is static, it survives scene reloads within the same process but resets when
	/// the app restarts.
	/// </summary>
	public static bool isTwitterAuthenticated	= false;
    /// <summary>
    /// The method works in three stages. If Twitter is not initialised, it initialises and calls
    /// itself again. If it is initialised but not authenticated, it subscribes to the auth events
    /// and starts login, and TwitterAuthenticated re-enters on success. Only once authenticated
    /// does it post: the caption with an image, or a text with the score.
    /// </summary>
    public void ShareTwitter()
    {
        Debug.Log("Share twitter");
        
        if(SPTwitter.instance.IsInited)
        {
            if(isTwitterAuthenticated)
            {
                if(isPhotoShare)
                {
                    Debug.Log("Share:Photo tw");
                
                    SPTwitter.instance.Post(photoCaption[selectedIdx] +" "+ SHARE_MESSAGE_URL_PATH, imageProcessor.combiner.resultTexture);
                }
                else
                {
                    Debug.Log("Share:Post tw");
                    
                    SPTwitter.instance.Post("Saya berhasil mendapatkan " + GameManager.score + " poin optimis! Sebarkan Optimisme ke teman-teman bersama game Jokowi GO! " + SHARE_MESSAGE_URL_PATH);
                }
                
				GameManager.SendAnalytics("Result:Share:Twitter:Start");
            }
            else
            {
                Debug.Log("twitter login");

                SPTwitter.instance.addEventListener("authentication_succeeded", TwitterAuthenticated);
                SPTwitter.instance.addEventListener("authentication_failed", TwitterAuthenticationFail);
                SPTwitter.instance.AuthenticateUser();
            }
        }
        else
        {
            Debug.LogWarning("Twitter not initialized");
            
            SPTwitter.instance.Init(TWITTER_CONSUMER_KEY, TWITTER_CONSUMER_SECRET);
            
            ShareTwitter();
        }
    }
    
    public void TwitterAuthenticationFail(CEvent e)
    {
		TWResult result		= (TWResult)e.data;

		Debug.LogWarning("Twitter auth failed: "+ result.data);
    }
    
    /// <summary>
    /// Removing the success listener before retrying keeps a later authentication from firing this
    /// handler again. The static flag then routes the re-entered ShareTwitter call to the posting
    /// branch.
    /// </summary>
    public void TwitterAuthenticated(CEvent e)
    {
        Debug.Log("twitter logged in");
        
        SPTwitter.instance.removeEventListener("authentication_succeeded", TwitterAuthenticated);
        
		isTwitterAuthenticated		= true;
        
        ShareTwitter();
    }

	#region Facebook
    
    /// <summary>
    /// Same staged flow as ShareTwitter, except that Facebook initialisation completes through the
    /// facebook_inited event, which calls FBInitialized instead of retrying directly.
    /// </summary>
    public void Share()
    {
        Debug.Log("Share fb");
        
        if(Singleton<SPFacebook>.instance.IsInited)
        {
            if(Singleton<SPFacebook>.instance.IsLoggedIn)
            {
                if(isPhotoShare)
                {
                    Debug.Log("Share:Photo fb");
                    
                    Singleton<SPFacebook>.instance.PostImage(photoCaption[selectedIdx] +" "+ SHARE_MESSAGE_URL_PATH, imageProcessor.combiner.resultTexture);
                }
                else
                {
                    Debug.Log("Share:Post fb");
                    
                    // This is a link post; the message and category arguments are empty strings.
                    Singleton<SPFacebook>.instance.Post(
                        string.Empty,
                        SHARE_MESSAGE_URL_PATH,      // link
                        "Lanlavia Go!",             // caption
                        "Saya berhasil mendapatkan "+ GameManager.score +" poin optimis",             // name
                        "Sebarkan Optimisme ke teman-teman bersama game Jokowi GO!",  // description
                        "http://www.campaign-site.example/static/i/menu-game.png", // image
                        "Mainkan gamenya!",        // action
                        SHARE_MESSAGE_URL_PATH,      // actionpath
                        string.Empty  // category
                    );
                }
                
                GameManager.SendAnalytics("Result:Share:FB:Start");
            }
            else
            {
                Debug.Log("login fb");
                
                // Removing the handler before adding it keeps repeated taps from stacking
                // duplicate handlers.
                Singleton<SPFacebook>.instance.removeEventListener("authentication_succeeded", FBLoggedIn);
                Singleton<SPFacebook>.instance.addEventListener("authentication_succeeded", FBLoggedIn);
            
                Singleton<SPFacebook>.instance.Login();
            }
        }
        else
        {
            Debug.LogWarning("Facebook not initialized");
            
            Singleton<SPFacebook>.instance.addEventListener("facebook_inited", FBInitialized);
            Singleton<SPFacebook>.instance.Init();
        }
    }
    
    /// <summary>
    /// Acts as a one-shot handler: it unsubscribes itself, then re-enters Share now that
    /// initialisation has finished.
    /// </summary>
    public void FBInitialized(CEvent e)
    {
        Debug.Log("fb inited");
        
        Singleton<SPFacebook>.instance.removeEventListener("facebook_inited", FBInitialized);
        
        Share();
    }
    
    /// <summary>
    /// Also one-shot: it unsubscribes, then re-enters Share on the logged-in path.
    /// </summary>
    public void FBLoggedIn(CEvent e)
    {
        Debug.Log("fb logged in");
        
        Singleton<SPFacebook>.instance.removeEventListener("authentication_succeeded", FBLoggedIn);
        
        Share();
    }

    public const string  TWITTER_CONSUMER_KEY               = "YOUR_TWITTER_CONSUMER_KEY";
    public const string  TWITTER_CONSUMER_SECRET            = "YOUR_TWITTER_CONSUMER_SECRET";

    public const string  SHARE_MESSAGE_URL_PATH             = "http://bitly.com/jokowi_go";

	/// <summary>
	/// An empty Error string counts as success. The flag and PlayerPrefs are written only on the
	/// first success, while isFBLoggedIn is still false.
	/// </summary>
	public void OnFBLoggedIn(FBResult result)
	{
		Debug.Log("fb logged in");
		
		Debug.Log("fb result: "+ result);
		Debug.Log("fb result error: "+ result.Error);
		Debug.Log("fb result text: "+ result.Text);
		
		if(result.Error.Length == 0 && !isFBLoggedIn)
		{
			isFBLoggedIn	= true;
			
			PlayerPrefs.SetInt("isFBLoggedIn", 1);
		}
	}

	bool		isFBLoggedIn;
	void LogCallbackMe(FBResult response)
	{
		Debug.Log("Share:LogCallback");
		
		// MiniJSON parses the response text into a string-keyed dictionary; gender and birthday
		// are read only when present.
		var dict				= Json.Deserialize(response.Text) as Dictionary<string,object>;
		
		string userGender		= null;
		if (dict.ContainsKey("gender"))
		{
			userGender			= (string)dict["gender"];
		}
		
		string userBirthday		= null;
		if (dict.ContainsKey("birthday"))
		{
			userBirthday		= (string)dict["birthday"];
		}
		
		GameManager.SendAnalytics("Login:FB");
	}

    public void OnFBShared(FBResult result)
    {
        // Disables the share button so it cannot be pressed again on this screen.
        buttonShare.isEnabled = false;
        Debug.Log("Share:Done");
        GameManager.SendAnalytics("Result:Share:End");
    }

	#endregion
    
    public void Retry()
    {
	    GameManager.isRetry = true;
		
		LevelLoader.LoadLevelWithLoading("LaneTest");
		
		GameManager.SendAnalytics("Result:Retry");
    }
    
    /// <summary>
    /// If InitCamera finds no camera, the screen falls back to the result container and logs No
    /// Camera instead of Skip Photo.
    /// </summary>
    public void ShowPhotoScreen()
    {
        GameManager.SendAnalytics("Result:Taking Photo");
        
        containerResult.gameObject.SetActive(false);
        containerTakePhoto.gameObject.SetActive(false);
        containerCamera.gameObject.SetActive(true);
        
        cameraModule.InitCamera();
        if(!cameraModule.isCameraFound)
        {
            SkipPhoto(false);
            
            GameManager.SendAnalytics("Result:No Camera");
        }
    }
    
    public void ContinueWithCurrentSnap()
    {
        SkipPhoto(false);
    }
    
    public void SkipPhoto()
    {
        SkipPhoto(true);
    }
    
    /// <summary>
    /// Shows only the result container; log controls whether Skip Photo is sent to analytics.
    /// </summary>
    public void SkipPhoto(bool log)
    {
        if(log)
        {
            GameManager.SendAnalytics("Result:Skip Photo");
        }
        
    	containerResult.gameObject.SetActive(true);
        containerTakePhoto.gameObject.SetActive(false);
        containerCamera.gameObject.SetActive(false);
    }
    
    public void CapturePhoto()
    {
        // A new snap makes every theme shareable again.
        resetSharedPhoto();

		// The callback is assigned before SnapPicture so that completion reaches ImageCaptured.
		imageProcessor.onCompleteCallback		= ImageCaptured;
		imageProcessor.SnapPicture();
    }
	
	public void ImageCaptured()
	{
		Texture2D croppedTexture	= imageProcessor.croppedTexture;
		
		// The PNG and its size are saved so that Start can rebuild the snap on a later visit.
		PlayerPrefs.SetInt("snapWidth", croppedTexture.width);
		PlayerPrefs.SetInt("snapHeight", croppedTexture.height);
		File.WriteAllBytes(Application.persistentDataPath + PHOTO_PATH, croppedTexture.EncodeToPNG());
		
		// This relies on the processor having filled combiner.resultTexture by the time it calls
		// back.
		UpdatePhotoHolder(imageProcessor.combiner.resultTexture);
		
        isPhotoShare        = true;
        
        DoneCapturePhoto();
	}
    
    public void DoneCapturePhoto()
    {
    	containerResult.gameObject.SetActive(true);
        containerTakePhoto.gameObject.SetActive(false);
        containerCamera.gameObject.SetActive(false);
        
        // Plays the camera container's position tween forward, then stops the camera feed.
        containerCamera.GetComponent<TweenPosition>().PlayForward();

        imageProcessor.camFeed.StopCamera();
      
		GameManager.SendAnalytics("Result:Photo Captured");
    }
}
