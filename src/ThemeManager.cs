/*
 * Holds the themes and which one is active, exposes them through a static instance, and keeps the
 * choice across sessions in PlayerPrefs under theme_idx. CycleTheme advances to the next theme and
 * rebuilds ObstacleManager's tables for it.
 */
using UnityEngine;

public class ThemeManager : MonoBehaviour {
    public static int themeNum = 5;

    private static ThemeManager _instance;
    public static ThemeManager instance {
		get {
            if(_instance == null) {
                Debug.LogError("Calling ThemeManager when not instantiated");
            }
		    return _instance;
		}
	}
    void Awake() {
        _instance = this;
        // Replaces the static default of 5 with the actual theme count.
        themeNum = themes.Length;
    }

	public ThemeSet[] themes;
    public int activeIndex = 0;
    public ThemeSet activeTheme {
        get {
            return themes[activeIndex];
        }
    }

	void Start () {
        // Restores the saved index, or 0 if none was saved.
        activeIndex = PlayerPrefs.GetInt("theme_idx", 0);
	}

    void Update () {
	}

    public void CycleTheme() {
        // Wraps after the last theme; e.g. with 5 themes index 4 goes to 0.
        activeIndex = (activeIndex + 1) % themes.Length;
        ObstacleManager.instance.FilterObstacle();

        PlayerPrefs.SetInt("theme_idx", activeIndex);
    }
}
