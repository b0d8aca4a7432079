// Stands in for the UI half of the "LaneTest" scene as the editor built it: the menu, the options and
// pause pop-ups, the in-game HUD, the tutorial prompt and UIIngameManager, with their widgets, named
// buttons and tweens wired as the inspector did. Placeholder art only.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LaneTestUI
{
    // What the gameplay side points at (Avatar.m_uiTutorialScript, Avatar.m_uiSWindowCrack).
    public static UITutorials Tutorials;
    public static UISprite WindowCrack;

    // Stands in for the tutorial's hand picture: names the input the prompt asks for.
    class TutorialCaption : MonoBehaviour
    {
        public UILabel label;
        public UITweener[] tweens;
        public string[] texts;

        void Update()
        {
            for (int i = 0; i < tweens.Length; i++)
                if (tweens[i].enabled) label.text = texts[i];
        }
    }

    public static void Build()
    {
        var root = Scenes.Make("UI Root");
        var utilities = root.AddComponent<UIUtilityManager>();
        utilities.uiList = new List<UIUtility>();
        Func<string, GameObject> panel = name =>
        {
            var go = Scenes.Make(name, root.transform);
            var utility = go.AddComponent<UIUtility>();
            utility.initialActiveState = UIUtility.ActiveState.DEACTIVATE;
            utilities.uiList.Add(utility);
            return go;
        };

        var menuGo = Scenes.Make("MainMenu", root.transform);
        var menu = menuGo.AddComponent<UIMainMenu>();
        var options = panel("PopUpOptions").AddComponent<UIPopUpOptions>();
        var pause = panel("PopUpPause").AddComponent<UIPopUpPause>();
        var inGame = panel("InGame").AddComponent<UIInGame>();
        var tutorials = panel("Tutorials").AddComponent<UITutorials>();

        // Main menu: the balloon fades in after a delay; the other parts slide in from where Start puts them.
        menu.m_avatarSelectMaleScript = Host.Find("Runner Male").GetComponent<AvatarSelect>();
        menu.m_avatarSelectFemaleScript = Host.Find("Runner Female").GetComponent<AvatarSelect>();
        menu.m_uiInGameScript = inGame;
        menu.m_uiPUOptionsScript = options;
        var balloon = Sprite("Balloon", menuGo.transform);
        Scenes.Label("LabelBalloon", balloon.transform, "Choose your runner");
        menu.m_uiWBalon = balloon;
        menu.m_uiTBalon = Fade(balloon.gameObject, 0, 1, new EventDelegate(menu, "OnAnimFadeFinishNGUI"));
        menu.m_uiTBalon.delay = 1f;
        var top = Sprite("Top", menuGo.transform);
        menu.m_uiWTweenTop = top;
        menu.m_uiTTweenTop = Move(top.gameObject, V(0, 375), V(0, 0));
        var play = Button("ButtonPlay", menuGo.transform,
            new EventDelegate(menu.m_avatarSelectMaleScript, "OnBtnPlayClickNGUI"), new EventDelegate(menu.m_avatarSelectFemaleScript, "OnBtnPlayClickNGUI"));
        menu.m_uiWBtnPlay = play.GetComponent<UISprite>();
        menu.m_uiTBtnPlay = Move(play.gameObject, V(0, -654), V(0, -400), new EventDelegate(menu, "OnAnimFinishNGUI"));
        var costume = Button("ButtonCostume", menuGo.transform, new EventDelegate(menu, "SwitchCostume"));
        menu.m_uiWCostume = costume.GetComponent<UISprite>();
        menu.m_uiTCostume = Move(costume.gameObject, V(350, -654), V(350, -400));
        var footer = Sprite("Footer", menuGo.transform);
        menu.m_uiWFooter = footer;
        menu.m_uiTFooter = Move(footer.gameObject, V(0, -63), V(0, 100));
        var optionsButton = Button("ButtonOptions", top.transform, new EventDelegate(menu, "OnBtnOptionsClickNGUI"));
        menu.m_uiWBtnOptions = optionsButton.GetComponent<UISprite>();
        menu.m_uiBtnAll = new[] { play, costume, optionsButton,
            Button("ButtonCredits", top.transform, new EventDelegate(menu, "OnBtnInfoClickNGUI")),
            Button("ButtonLeft", footer.transform, new EventDelegate(menu, "OnBtnAvatarLeftClickNGUI")),
            Button("ButtonRight", footer.transform, new EventDelegate(menu, "OnBtnAvatarRightClickNGUI")) };

        // Options pop-up: a dimming backdrop and a panel that drops in from y = 870.
        options.m_uiMainMenu = menu;
        PopUp(options, "Options", 870, out options.m_uiWAlpha, out options.m_uiWOptions, out options.m_uiTAlpha,
            out options.m_uiTOptions, out options.m_btnBGMOn, out options.m_btnBGMOff, out options.m_btnSFXOn,
            out options.m_btnSFXOff, out options.m_uiBtnAll, "ButtonClose");

        // Pause pop-up: the same, from y = 1444.4441, with resume and main menu.
        pause.m_uiInGame = inGame;
        PopUp(pause, "Paused", 1444.4441f, out pause.m_uiWAlpha, out pause.m_uiWOptions, out pause.m_uiTAlpha,
            out pause.m_uiTOptions, out pause.m_btnBGMOn, out pause.m_btnBGMOff, out pause.m_btnSFXOn,
            out pause.m_btnSFXOff, out pause.m_uiBtnAll, "ButtonClose", "ButtonResume", "ButtonMainMenu");

        // In-game HUD: slides down from y = 220; score, aspiration slider and multiplier bar with their effects.
        inGame.m_uiPUPauseScript = pause;
        inGame.m_laneCurveManagerScript = Host.FindAll<LaneCurveManager>()[0];
        var hud = Sprite("HUD", inGame.transform);
        inGame.m_uiWInGame = hud;
        inGame.m_uiTInGame = Move(hud.gameObject, V(0, 220), V(0, 0), new EventDelegate(inGame, "OnAnimFinish"));
        inGame.m_uiBtnAll = new[] { Button("ButtonPause", hud.transform, new EventDelegate(inGame, "OnBtnPauseClickNGUI")) };
        var bars = root.AddComponent<UIIngameManager>();
        bars.labelScore = Scenes.Label("LabelScore", hud.transform, "0");
        bars.barAspiration = Scenes.Make("BarAspiration", hud.transform).AddComponent<UISlider>();
        bars.barAspirationEffect = Fade(Sprite("AspirationGlow", bars.barAspiration.transform).gameObject, 1, 0);
        bars.barMultiplier = Sprite("BarMultiplier", hud.transform);
        bars.barMultiplier.type = UISprite.Type.Filled;
        bars.barMultiplier.fillAmount = 0;
        bars.barMultiplierEffect = Fade(Sprite("MultiplierGlow", bars.barMultiplier.transform).gameObject, 1, 0);
        var bounce = Tween<TweenScale>(bars.barMultiplier.gameObject, 0.15f, new EventDelegate(bars, "OnAnimBounceFinishNGUI"));
        bounce.from = Vector3.one;
        bounce.to = new Vector3(1.3f, 1.3f, 1f);
        bars.barMultiplierBounceEffect = bounce;
        bars.labelMultiplier = Scenes.Label("LabelMultiplier", bars.barMultiplier.transform, "x1");

        // Tutorial prompt: a hand that swipes one way; its own swipe detector reads the answer.
        Tutorials = tutorials;
        tutorials.m_inputSwipeScript = tutorials.gameObject.AddComponent<InputSwipeDetector>();
        var hand = Sprite("Hand", tutorials.transform);
        tutorials.m_uiWHand = hand;
        var caption = tutorials.gameObject.AddComponent<TutorialCaption>();
        caption.label = Scenes.Label("LabelTutorial", tutorials.transform, "");
        caption.texts = new[] { "Swipe up to jump", "Swipe down to slide", "Swipe left", "Swipe right" };
        caption.tweens = new UITweener[] {
            tutorials.m_uiTPSwipeUp = Move(hand.gameObject, V(0, -200), V(0, 200)),
            tutorials.m_uiTPSwipeDown = Move(hand.gameObject, V(0, 200), V(0, -200)),
            tutorials.m_uiTPSwipeLeft = Move(hand.gameObject, V(200, 0), V(-200, 0)),
            tutorials.m_uiTPSwipeRight = Move(hand.gameObject, V(-200, 0), V(200, 0)) };

        WindowCrack = Sprite("WindowCrack", root.transform);
        foreach (var avatar in Host.FindAll<Avatar>())
        {
            avatar.m_uiTutorialScript = tutorials;
            avatar.m_uiSWindowCrack = WindowCrack;
        }
    }

    // Both pop-ups: backdrop and sliding panel (its tween's end calls OnAnimFinishNGUI), title, the BGM/SFX
    // on/off pairs and the named buttons, each wired to On<name without "Button">ClickNGUI.
    static void PopUp(MonoBehaviour script, string title, float fromY, out UIWidget alpha, out UIWidget panel,
        out UITweener alphaTween, out UITweener panelTween, out GameObject bgmOn, out GameObject bgmOff,
        out GameObject sfxOn, out GameObject sfxOff, out UIButton[] all, params string[] buttons)
    {
        alpha = Sprite("Backdrop", script.transform);
        alphaTween = Fade(alpha.gameObject, 0, 0.7f);
        var box = Sprite("Panel", script.transform);
        panel = box;
        panelTween = Move(box.gameObject, V(0, fromY), V(0, 0), new EventDelegate(script, "OnAnimFinishNGUI"));
        Scenes.Label("LabelTitle", box.transform, title);
        var list = new List<UIButton>();
        Func<string, string, GameObject> add = (name, method) =>
        {
            list.Add(Button(name, box.transform, new EventDelegate(script, method)));
            return list[list.Count - 1].gameObject;
        };
        bgmOn = add("ButtonBGMOn", "OnBtnBGMClickNGUI");
        bgmOff = add("ButtonBGMOff", "OnBtnBGMClickNGUI");
        sfxOn = add("ButtonSFXOn", "OnBtnSFXClickNGUI");
        sfxOff = add("ButtonSFXOff", "OnBtnSFXClickNGUI");
        foreach (string name in buttons)
            add(name, "OnBtn" + name.Substring(6) + "ClickNGUI");
        all = list.ToArray();
    }

    static UISprite Sprite(string name, Transform parent)
    {
        return Scenes.Add<UISprite>(name, parent);
    }

    static UIButton Button(string name, Transform parent, params EventDelegate[] onClick)
    {
        var button = Sprite(name, parent).gameObject.AddComponent<UIButton>();
        button.onClick = new List<EventDelegate>(onClick);
        return button;
    }

    // Tweens start disabled, as the scripts play them; NGUI's default of ignoring timeScale stays.
    static T Tween<T>(GameObject go, float duration, params EventDelegate[] onFinished) where T : UITweener
    {
        var tween = go.AddComponent<T>();
        tween.duration = duration;
        tween.onFinished = new List<EventDelegate>(onFinished);
        tween.enabled = false;
        return tween;
    }

    static TweenAlpha Fade(GameObject go, float from, float to, params EventDelegate[] onFinished)
    {
        var tween = Tween<TweenAlpha>(go, 0.5f, onFinished);
        tween.from = from;
        tween.to = to;
        return tween;
    }

    static TweenPosition Move(GameObject go, Vector3 from, Vector3 to, params EventDelegate[] onFinished)
    {
        var tween = Tween<TweenPosition>(go, 0.5f, onFinished);
        tween.from = from;
        tween.to = to;
        return tween;
    }

    static Vector3 V(float x, float y)
    {
        return new Vector3(x, y, 0);
    }
}
