// Stands in for the Android social plug-in's services (SPFacebook, SPTwitter, SPInstagram,
// SPShareUtility, TWResult, InstaErrorCode): a plain stand-in with no network. Init and sign-in
// succeed at once and raise their events; posts and shares print what they would send (one line
// to stdout) and save their image as share_<service>.png under persistentDataPath.
using UnityEngine;

public class SPFacebook : Singleton<SPFacebook>
{
    public bool IsInited { get; private set; }
    public bool IsLoggedIn { get; private set; }

    public void Init()
    {
        IsInited = true;
        dispatch("facebook_inited");
    }

    public void Login()
    {
        IsLoggedIn = true;
        dispatch("authentication_succeeded");
    }

    public void PostImage(string caption, Texture2D image)
    {
        ShareOutput.Print("Facebook", "post image \"" + caption + "\" image " + ShareOutput.Save("share_facebook.png", image));
    }

    public void Post(string toId, string link, string linkName, string linkCaption, string linkDescription,
        string picture, string actionName, string actionLink, string reference)
    {
        ShareOutput.Print("Facebook", "post " + ShareOutput.Link(toId, link, linkName, linkCaption, linkDescription, picture)
            + " action=\"" + actionName + "\" " + actionLink);
    }
}

public class SPTwitter : Singleton<SPTwitter>
{
    public bool IsInited { get; private set; }

    public void Init(string consumerKey, string consumerSecret)
    {
        IsInited = true;
    }

    public void AuthenticateUser()
    {
        dispatch("authentication_succeeded");
    }

    public void Post(string status)
    {
        ShareOutput.Print("Twitter", "post \"" + status + "\"");
    }

    public void Post(string status, Texture2D image)
    {
        ShareOutput.Print("Twitter", "post \"" + status + "\" image " + ShareOutput.Save("share_twitter.png", image));
    }
}

public static class SPInstagram
{
    public static void Share(Texture2D image, string message)
    {
        ShareOutput.Print("Instagram", "share \"" + message + "\" image " + ShareOutput.Save("share_instagram.png", image));
    }

    /// <summary>A share here never fails, so no listener is ever called and none is kept.</summary>
    public static void addEventListener(string eventName, DataEventHandlerFunction handler) { }
}

public static class SPShareUtility
{
    /// <summary>The system share sheet.</summary>
    public static void ShareMedia(string caption, string message, Texture2D image)
    {
        ShareOutput.Print("Share", "media \"" + caption + "\" \"" + message + "\" image " + ShareOutput.Save("share_native.png", image));
    }
}

public class TWResult
{
    public string data { get; private set; }
}

public enum InstaErrorCode { }
