// Part of the social stand-ins (Android social plug-in, Facebook SDK): what a post or share would
// send is printed as one line to stdout, and its image is saved as a PNG under persistentDataPath.
using System.IO;
using UnityEngine;

internal static class ShareOutput
{
    internal static void Print(string service, string what)
    {
        System.Console.WriteLine("[" + service + "] " + what);
    }

    /// <summary>The link fields of a feed post, as FB.Feed and SPFacebook.Post print them.</summary>
    internal static string Link(string toId, string link, string name, string caption, string description, string picture)
    {
        return "to=\"" + toId + "\" link=\"" + link + "\" name=\"" + name + "\" caption=\"" + caption
            + "\" description=\"" + description + "\" picture=\"" + picture + "\"";
    }

    /// <summary>Writes the PNG bytes to persistentDataPath/fileName; returns the file's path.</summary>
    internal static string Save(string fileName, byte[] png)
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        string path = Path.Combine(Application.persistentDataPath, fileName);
        File.WriteAllBytes(path, png);
        return path;
    }

    internal static string Save(string fileName, Texture2D image)
    {
        return image == null ? "(none)" : Save(fileName, image.EncodeToPNG());
    }
}
