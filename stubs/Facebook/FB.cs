// Stands in for the Facebook SDK for Unity (namespace Facebook, FB, FBResult): a plain stand-in with
// no network. Init and Login succeed at once; API("me/photos") and Feed print what they would send
// (one line to stdout), the photo is saved as a PNG under persistentDataPath, and the callback gets
// a result whose Text is a small JSON answer.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isGameShown);
    public delegate void FacebookDelegate(FBResult result);

    public enum HttpMethod { POST }
}

public class FBResult
{
    public string Error { get; private set; }
    public string Text { get; private set; }

    internal FBResult(string text, string error = null)
    {
        Text = text;
        Error = error;
    }
}

public static class FB
{
    static bool inited;
    static int lastId;

    public static bool IsLoggedIn { get; private set; }

    public static void Init(Facebook.InitDelegate onInitComplete, Facebook.HideUnityDelegate onHideUnity = null)
    {
        inited = true;
        if (onInitComplete != null) onInitComplete();
    }

    public static void Login(string scope = "", Facebook.FacebookDelegate callback = null)
    {
        if (inited) IsLoggedIn = true;
        Answer(callback, inited ? "{\"is_logged_in\":true}" : null, inited ? null : "FB.Init has not been called");
    }

    /// <summary>Graph API call; this stand-in knows "me/photos" (POST with an "image" file).</summary>
    public static void API(string query, Facebook.HttpMethod method, Facebook.FacebookDelegate callback, WWWForm formData)
    {
        if (!IsLoggedIn) { Answer(callback, null, "not logged in"); return; }
        if (query != "me/photos" || formData == null)
        {
            Answer(callback, null, "the stand-in does not know " + method + " " + query);
            return;
        }
        string message = "", saved = "(none)";
        foreach (var field in formData.fields) if (field.Key == "message") message = field.Value;
        foreach (var file in formData.files)
        {
            if (file.name == "image") saved = file.fileName + " saved as " + ShareOutput.Save("facebook_photo.png", file.data);
        }
        ShareOutput.Print("Facebook", "photo upload \"" + message + "\" image " + saved);
        Answer(callback, "{\"id\":\"" + (++lastId) + "\"}", null);
    }

    public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "",
        string linkDescription = "", string picture = "", string mediaSource = "", string actionName = "",
        string actionLink = "", string reference = "", Dictionary<string, string[]> properties = null,
        Facebook.FacebookDelegate callback = null)
    {
        if (!IsLoggedIn) { Answer(callback, null, "not logged in"); return; }
        ShareOutput.Print("Facebook", "feed " + ShareOutput.Link(toId, link, linkName, linkCaption, linkDescription, picture));
        Answer(callback, "{\"post_id\":\"" + (++lastId) + "\"}", null);
    }

    public static void PublishInstall(Facebook.FacebookDelegate callback = null)
    {
        Answer(callback, "true", null);
    }

    static void Answer(Facebook.FacebookDelegate callback, string text, string error)
    {
        if (callback != null) callback(new FBResult(text, error));
    }
}
