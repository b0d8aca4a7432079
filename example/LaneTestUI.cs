// Stands in for the UI half of the "LaneTest" scene as the editor built it: the menu, the options and
// pause pop-ups, the in-game HUD, the tutorial prompt and UIIngameManager, with their widgets, named
// buttons and tweens wired as the inspector did. Placeholder art only.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LaneTestUI
{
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

    /// <summary>runners: the menu's male and female, then the cameos (all point at the tutorial and the crack).</summary>
    public static void Build(LaneCurveManager curveManager, params Avatar[] runners)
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

        var menu = Scenes.Add<UIMainMenu>("MainMenu", root.transform);
        var options = panel("PopUpOptions").AddComponent<UIPopUpOptions>();
        var pause = panel("PopUpPause").AddComponent<UIPopUpPause>();
        var inGame = panel("InGame").AddComponent<UIInGame>();
        var tutorials = panel("Tutorials").AddComponent<UITutorials>();

        // Main menu: the balloon fades in after a delay; the other parts slide in from where Start puts them.
        menu.m_avatarSelectMaleScript = runners[0].GetComponent<AvatarSelect>();
        menu.m_avatarSelectFemaleScript = runners[1].GetComponent<AvatarSelect>();
        menu.m_uiInGameScript = inGame;
        menu.m_uiPUOptionsScript = options;
        var balloon = Scenes.Add<UISprite>("Balloon", menu.transform);
        Scenes.Label("LabelBalloon", balloon.transform, "Choose your runner");
        menu.m_uiWBalon = balloon;
        menu.m_uiTBalon = Scenes.Fade(balloon.gameObject, 0, 1, new EventDelegate(menu, "OnAnimFadeFinishNGUI"));
        menu.m_uiTBalon.delay = 1f;
        var top = Scenes.Add<UISprite>("Top", menu.transform);
        menu.m_uiWTweenTop = top;
        menu.m_uiTTweenTop = Scenes.Move(top.gameObject, 0, 375, 0, 0);
        var play = Scenes.Button("ButtonPlay", menu.transform, menu.m_avatarSelectMaleScript, "OnBtnPlayClickNGUI");
        play.onClick.Add(new EventDelegate(menu.m_avatarSelectFemaleScript, "OnBtnPlayClickNGUI"));
        menu.m_uiWBtnPlay = play.gameObject.AddComponent<UISprite>();
        menu.m_uiTBtnPlay = Scenes.Move(play.gameObject, 0, -654, 0, -400, new EventDelegate(menu, "OnAnimFinishNGUI"));
        var costume = Scenes.Button("ButtonCostume", menu.transform, menu, "SwitchCostume");
        menu.m_uiWCostume = costume.gameObject.AddComponent<UISprite>();
        menu.m_uiTCostume = Scenes.Move(costume.gameObject, 350, -654, 350, -400);
        var footer = Scenes.Add<UISprite>("Footer", menu.transform);
        menu.m_uiWFooter = footer;
        menu.m_uiTFooter = Scenes.Move(footer.gameObject, 0, -63, 0, 100);
        menu.m_uiBtnAll = new[] { play, costume,
            Scenes.Button("ButtonOptions", top.transform, menu, "OnBtnOptionsClickNGUI"),
            Scenes.Button("ButtonCredits", top.transform, menu, "OnBtnInfoClickNGUI"),
            Scenes.Button("ButtonLeft", footer.transform, menu, "OnBtnAvatarLeftClickNGUI"),
            Scenes.Button("ButtonRight", footer.transform, menu, "OnBtnAvatarRightClickNGUI") };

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
        inGame.m_laneCurveManagerScript = curveManager;
        var hud = Scenes.Add<UISprite>("HUD", inGame.transform);
        inGame.m_uiWInGame = hud;
        inGame.m_uiTInGame = Scenes.Move(hud.gameObject, 0, 220, 0, 0, new EventDelegate(inGame, "OnAnimFinish"));
        inGame.m_uiBtnAll = new[] { Scenes.Button("ButtonPause", hud.transform, inGame, "OnBtnPauseClickNGUI") };
        var bars = root.AddComponent<UIIngameManager>();
        bars.labelScore = Scenes.Label("LabelScore", hud.transform, "0");
        bars.barAspiration = Scenes.Add<UISlider>("BarAspiration", hud.transform);
        bars.barAspirationEffect = Scenes.Fade(Scenes.Add<UISprite>("AspirationGlow", bars.barAspiration.transform).gameObject, 1, 0);
        bars.barMultiplier = Scenes.Add<UISprite>("BarMultiplier", hud.transform);
        bars.barMultiplier.type = UISprite.Type.Filled;
        bars.barMultiplier.fillAmount = 0;
        bars.barMultiplierEffect = Scenes.Fade(Scenes.Add<UISprite>("MultiplierGlow", bars.barMultiplier.transform).gameObject, 1, 0);
        var bounce = Scenes.Tween<TweenScale>(bars.barMultiplier.gameObject, 0.15f, new EventDelegate(bars, "OnAnimBounceFinishNGUI"));
        bounce.to = new Vector3(1.3f, 1.3f, 1f);
        bars.barMultiplierBounceEffect = bounce;
        bars.labelMultiplier = Scenes.Label("LabelMultiplier", bars.barMultiplier.transform, "x1");

        // Tutorial prompt: a hand that swipes one way; its own swipe detector reads the answer.
        tutorials.m_inputSwipeScript = tutorials.gameObject.AddComponent<InputSwipeDetector>();
        var hand = Scenes.Add<UISprite>("Hand", tutorials.transform);
        tutorials.m_uiWHand = hand;
        var caption = tutorials.gameObject.AddComponent<TutorialCaption>();
        caption.label = Scenes.Label("LabelTutorial", tutorials.transform, "");
        caption.texts = new[] { "Swipe up to jump", "Swipe down to slide", "Swipe left", "Swipe right" };
        caption.tweens = new UITweener[] {
            tutorials.m_uiTPSwipeUp = Scenes.Move(hand.gameObject, 0, -200, 0, 200),
            tutorials.m_uiTPSwipeDown = Scenes.Move(hand.gameObject, 0, 200, 0, -200),
            tutorials.m_uiTPSwipeLeft = Scenes.Move(hand.gameObject, 200, 0, -200, 0),
            tutorials.m_uiTPSwipeRight = Scenes.Move(hand.gameObject, -200, 0, 200, 0) };

        var crack = Scenes.Add<UISprite>("WindowCrack", root.transform);
        foreach (var runner in runners)
        {
            runner.m_uiTutorialScript = tutorials;
            runner.m_uiSWindowCrack = crack;
        }
    }

    // Both pop-ups: backdrop and sliding panel (its tween's end calls OnAnimFinishNGUI), title, the BGM/SFX
    // on/off pairs and the named buttons, each wired to On<name without "Button">ClickNGUI.
    static void PopUp(MonoBehaviour script, string title, float fromY, out UIWidget alpha, out UIWidget panel,
        out UITweener alphaTween, out UITweener panelTween, out GameObject bgmOn, out GameObject bgmOff,
        out GameObject sfxOn, out GameObject sfxOff, out UIButton[] all, params string[] buttons)
    {
        alpha = Scenes.Add<UISprite>("Backdrop", script.transform);
        alphaTween = Scenes.Fade(alpha.gameObject, 0, 0.7f);
        panel = Scenes.Add<UISprite>("Panel", script.transform);
        panelTween = Scenes.Move(panel.gameObject, 0, fromY, 0, 0, new EventDelegate(script, "OnAnimFinishNGUI"));
        Scenes.Label("LabelTitle", panel.transform, title);
        var list = new List<UIButton>();
        Transform parent = panel.transform;
        Func<string, string, GameObject> add = (name, method) =>
        {
            list.Add(Scenes.Button(name, parent, script, method));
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
}
