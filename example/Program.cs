// The example host: plays Unity's part for the runner game. It registers the scene stand-ins,
// loads "Splash" and runs frames between commands read one a line from stdin.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Loads the first scene, then runs one typed command at a time until the game asks to quit,
    /// input ends, or a command returns false.
    /// </summary>
    public static void Main()
    {
        Scenes.RegisterAll();
        Host.LoadFirstScene("Splash");
        string line;
        // The quit flag is checked before each read, so a quit raised by the previous command's
        // frames stops reading at once; a null line at the end of input also ends the loop.
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            if (!Commands.Run(line)) break;
        }
        // When input simply runs out, the game still gets a quit here; this is skipped if a quit
        // was already requested.
        if (!Host.QuitRequested) Application.Quit();
    }
}

/// <summary>The typed commands; tests drive the same code.</summary>
public static class Commands
{
    public const string Usage =
        "commands: wait S | key Jump|Slide|Left|Right|Escape | swipe up|down|left|right | click NAME | screen | quit";

    static readonly Vector3 Centre = new Vector3(540f, 960f, 0f);

    /// <summary>Runs one command; false once the game should stop.</summary>
    public static bool Run(string line)
    {
        // A split count of 2 keeps everything after the first word as one argument, so "click
        // Button Play" gives arg "Button Play".
        string[] parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        // A blank line runs no frame and only reports whether the game is still running.
        if (parts.Length == 0) return !Host.QuitRequested;
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        float seconds;
        switch (parts[0])
        {
            // A failed when guard falls through to default, so "wait abc" prints the usage. The
            // invariant culture makes "0.5" parse the same in every locale.
            case "wait" when float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds):
                Host.RunSeconds(seconds);
                break;
            case "key" when arg == "Escape":
                Host.PressKey(KeyCode.Escape);
                // One frame follows each press so the game reads the key before the next command
                // arrives.
                Host.Frame();
                break;
            case "key" when arg == "Jump" || arg == "Slide" || arg == "Left" || arg == "Right":
                Host.PressButton(arg);
                Host.Frame();
                break;
            // Swipe returns false for an unknown direction, which drops to default and prints the
            // usage; on success it has already run its own frames.
            case "swipe" when Swipe(arg):
                break;
            case "click" when arg.Length > 0:
                Click(arg);
                break;
            case "screen":
                foreach (string text in Screen()) Console.WriteLine(text);
                break;
            case "quit":
                Application.Quit();
                // Returns false directly rather than relying on the quit flag being set by
                // Application.Quit.
                return false;
            default:
                Console.Error.WriteLine(Usage);
                break;
        }
        // Any command, such as a click on a quit button, can end the loop here when its frames
        // requested a quit.
        return !Host.QuitRequested;
    }

    /// <summary>Mouse down at the centre, four moves of 50 pixels (past InputSwipeDetector's
    /// 1080 / 15 = 72), then up.</summary>
    static bool Swipe(string direction)
    {
        Vector3 step;
        switch (direction)
        {
            case "up": step = new Vector3(0f, 50f, 0f); break;
            case "down": step = new Vector3(0f, -50f, 0f); break;
            case "left": step = new Vector3(-50f, 0f, 0f); break;
            case "right": step = new Vector3(50f, 0f, 0f); break;
            default: return false;
        }
        Host.SetMouse(true, Centre);
        Host.Frame();
        // Each step is measured from the centre, so the pointer ends 4 × 50 = 200 pixels away. A
        // frame per move lets the detector see each intermediate position.
        for (int i = 1; i <= 4; i++)
        {
            Host.SetMouse(true, Centre + step * i);
            Host.Frame();
        }
        Host.SetMouse(false, Centre + step * 4);
        Host.Frame();
        return true;
    }

    static void Click(string name)
    {
        foreach (UIButton button in Host.FindAll<UIButton>())
        {
            // The first active button with that name wins, so a same-named button under a hidden
            // pop-up is skipped.
            if (button.gameObject.name == name && button.gameObject.activeInHierarchy)
            {
                button.Click();
                Host.Frame();
                return;
            }
        }
        Console.Error.WriteLine("no active button " + name);
        // A frame still runs when nothing matched, so time advances the same either way.
        Host.Frame();
    }

    /// <summary>The text stand-in for the renderer: scene name, then the active widgets (labels,
    /// sliders, filled sprites, textures shown, buttons).</summary>
    public static List<string> Screen()
    {
        var lines = new List<string> { "scene " + Host.LoadedLevelName };
        foreach (GameObject go in Host.Objects())
        {
            if (!go.activeInHierarchy) continue;
            // Each active object lists its labels, sliders, filled sprites, textures and buttons
            // in that order. Newlines in label text become spaces so each widget stays on one
            // output line.
            foreach (UILabel label in go.transform.GetComponents<UILabel>())
                lines.Add("label " + go.name + ": " + (label.text ?? "").Replace('\n', ' ') + Faded(label));
            foreach (UISlider slider in go.transform.GetComponents<UISlider>())
                lines.Add("slider " + go.name + ": " + slider.value.ToString("0.00", CultureInfo.InvariantCulture));
            foreach (UISprite sprite in go.transform.GetComponents<UISprite>())
                if (sprite.type == UISprite.Type.Filled)
                    lines.Add("fill " + go.name + ": " + sprite.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
            foreach (UITexture texture in go.transform.GetComponents<UITexture>())
                if (texture.mainTexture != null)
                    lines.Add("texture " + go.name + ": " + texture.mainTexture.width + "x" + texture.mainTexture.height);
            foreach (UIButton button in go.transform.GetComponents<UIButton>())
                lines.Add("button " + go.name + ": " + (button.isEnabled ? "enabled" : "disabled"));
        }
        return lines;
    }

    /// <summary>Marks a label that NGUI would draw invisible (its own or a parent widget's alpha 0).</summary>
    static string Faded(UIWidget widget)
    {
        // Walks from the label up through every ancestor. The first widget at alpha 0.001 or below
        // marks the label, so a fade tween that stops just above zero still counts as invisible.
        for (Transform t = widget.transform; t != null; t = t.parent)
        {
            UIWidget w = t.GetComponent<UIWidget>();
            if (w != null && w.alpha <= 0.001f) return " (invisible)";
        }
        return "";
    }
}
