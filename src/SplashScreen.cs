/*
 * Runs once at app start. It logs start and version analytics, sets up the social login wrappers,
 * and loads the main scene after a fixed delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook;

public class SplashScreen : MonoBehaviour
{
	void Start()
	{
        GameManager.SendAnalytics("Start App");
        GameManager.SendAnalytics("Version:" + GameConfig.APP_VERSION);
        
        // SPTwitter & SPFacebook Static Class Initialization.
        StaticInitialization();

        StartCoroutine(DelayedLoadLevel());
	}

    // Singleton Class instance initialization.
    public static void StaticInitialization()
    {
        SPTwitter.instance.Init(UIResultManager.TWITTER_CONSUMER_KEY, UIResultManager.TWITTER_CONSUMER_SECRET);

        // The listener is added before Init, so the ready event is caught even if Init raises it
        // straight away. FBReady then reports the install.
        Singleton<SPFacebook>.instance.addEventListener("facebook_inited", FBReady);
		Singleton<SPFacebook>.instance.Init();
    }

    public static void FBReady(CEvent e)
    {
        if (Singleton<SPFacebook>.instance.IsInited)
        {
            FB.PublishInstall(null);
        }
    }

	private IEnumerator DelayedLoadLevel(){
        // WaitForSeconds counts scaled game time, so this splash lasts longer if Time.timeScale is
        // below 1.
        yield return new WaitForSeconds (4f);
        Application.LoadLevel ("LaneTest");
	}

}
