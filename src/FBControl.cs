/*
 * Drives one sharing request through the Facebook SDK. A share call stores its payload and
 * optional callbacks, then starts initialization, and each SDK callback moves the request one step
 * further. The order is init, then login with email and publish permissions, then either a photo
 * upload or a feed dialog chosen by the stored request type, then the share result. At each stage
 * the matching caller callback, if one was given, receives the result first. Payload, callbacks
 * and request type live in fields, so a new share call replaces those of any request still in
 * progress.
 */
using UnityEngine;
using System.Collections;
using Facebook; 

public class FBControl : MonoBehaviour
{

    private static FBControl _instance;

    FBControl() {}

    private static Object _lock = new Object();
    
    /// <summary>
    /// Lazily creates the shared instance under a lock, so concurrent first reads get the same
    /// object. It stands on a game object of its own, which its coroutines need.
    /// </summary>
    public static FBControl Instance
    {
        get {
            lock (_lock) {
                // if creates a new one
                if (_instance == null)
                    _instance = new GameObject("FBControl").AddComponent<FBControl> ();

                return _instance;
        
            }
        }
    }

    /// <summary>
    /// These are the caller's callbacks for the current request. Any of them may be null, and each
    /// is checked before it is invoked.
    /// </summary>
    Facebook.InitDelegate	m_onInitComplete;
	Facebook.HideUnityDelegate	m_onHideUnity;
	Facebook.FacebookDelegate	m_onLogin;
	Facebook.FacebookDelegate	m_onShare;
    
    /// <summary>
    /// Payload for the current request. The texture, file name and message are used by the photo
    /// upload, and m_requestType picks the branch OnLogin takes after a successful login.
    /// </summary>
    Texture2D m_tex;
    string m_imgName, m_msg;
    bool m_isHiScore;
    RequestType m_requestType;

    enum RequestType
    {
        SHARE_PHOTO,
        POST
    }

    public void ShareResultWithPhoto(Texture2D tex, string imgName
                                    , string msg
                                     , Facebook.InitDelegate		onInitComplete = null
                                     , Facebook.HideUnityDelegate	onHideUnity = null
                                     , Facebook.FacebookDelegate	onLogin = null
                                     , Facebook.FacebookDelegate	onShare = null)
    {
        m_tex = tex;
        m_imgName = imgName;
        m_msg = msg;

        m_onInitComplete = onInitComplete;
        m_onHideUnity = onHideUnity;
        m_onLogin = onLogin;
        m_onShare = onShare;

        m_requestType = RequestType.SHARE_PHOTO;

        // Initialization is started on every call, and the rest of the flow runs from
        // OnInitComplete.
        FB.Init(OnInitComplete, OnHideUnity);
    }

     public void ShareResult(bool isHiScore
                                     , Facebook.InitDelegate		onInitComplete = null
                                     , Facebook.HideUnityDelegate	onHideUnity = null
                                     , Facebook.FacebookDelegate	onLogin = null
                                     , Facebook.FacebookDelegate	onShare = null)
    {
        m_isHiScore = isHiScore;
        
        m_onInitComplete = onInitComplete;
        m_onHideUnity = onHideUnity;
        m_onLogin = onLogin;
        m_onShare = onShare;
        
        m_requestType = RequestType.POST;
        
        FB.Init(OnInitComplete, OnHideUnity);
    }

    void OnInitComplete() 
    {
        if (m_onInitComplete != null)
            m_onInitComplete();
        
        // The caller's init callback runs before login is requested. Login always asks for both
        // permissions, and its outcome arrives in OnLogin.
        FB.Login("email,publish_actions", OnLogin);
    }
    
    void OnHideUnity(bool isGameShown) 
    {
        if (m_onHideUnity != null)
            m_onHideUnity(isGameShown);
    }

    void OnLogin(FBResult result) {
        if (m_onLogin != null)
            m_onLogin(result);

        // On a login error the request stops here, after the caller has already received the
        // failed result, so no share is sent.
        if (result.Error != null)
		{
            return;
		}

        // Only a logged-in session goes on to the share step. A result with no error that still
        // leaves the user logged out ends the request silently.
        if (FB.IsLoggedIn)
        {
            switch (m_requestType)
            {
            case RequestType.SHARE_PHOTO:
                StartCoroutine(TakeAndShareScreenshot());
                break;
                
            case RequestType.POST:
                StartCoroutine(RequestPost());
                break;
            }
        }
    }
    
    IEnumerator TakeAndShareScreenshot()
    {
        // The upload is deferred until the current frame has finished rendering.
        yield return new WaitForEndOfFrame();
        
        // The stored texture is encoded as it is. The name gets a .png extension, so imgName
        // "score" is sent as "score.png".
        byte[] screenshot = m_tex.EncodeToPNG();
        
        var wwwForm = new WWWForm();
        wwwForm.AddBinaryData("image", screenshot, m_imgName + ".png");
        wwwForm.AddField("message", m_msg);
        
        // Posts the form to the current user's photos through the Graph API, and the response goes
        // to OnShare.
        FB.API("me/photos", Facebook.HttpMethod.POST, OnShare, wwwForm);
    }

    IEnumerator RequestPost()
    {
        yield return new WaitForEndOfFrame();

        // Opens the feed dialog with fixed text and links. Only the caption depends on state, with
        // GameManager.score concatenated into it.
        FB.Feed(
            string.Empty,
            "http://www.campaign-game.example/main/content/game",
            "Pahlawan Go!",
            "Saya berhasil mendapatkan " + GameManager.score + " poin optimis",
            "Sebarkan Optimisme ke teman-teman bersama game Pahlawan GO!",
            "http://www.campaign-game.example/static/i/menu-game.png",
            string.Empty,
            "Mainkan gamenya!",
            "http://www.campaign-game.example/main/content/game",
            string.Empty,
            null,
            OnShare
        );
    }

    /// <summary>
    /// Final step of both share paths. The result is forwarded to the caller's share callback
    /// whether or not it carries an error.
    /// </summary>
    void OnShare(FBResult result)
    {
        if (m_onShare != null)
            m_onShare(result);

        if (!string.IsNullOrEmpty(result.Error))
        {
            return;
        }
        
    }
}
