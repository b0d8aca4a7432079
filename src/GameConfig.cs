/*
 * Central store of game-wide settings, with no instance needed: version and platform strings,
 * short string keys, lane dimensions, and public static tuning values. Because the tuning fields
 * are static and writable, any code can change them at run time, and every later reader sees the
 * new value for the rest of the process.
 */
using UnityEngine;

public class GameConfig
{
    public const string    APP_VERSION                                  = "1.5";
	public const string    GA_PLATFORM                                  = "android:";

    /// <summary>
    /// Short key strings, one per tunable below, with the suffix abbreviating the matching field;
    /// for example, esd_tw goes with trackWidth and esd_sim with speedIncreaseMax.
    /// </summary>
    public const string    EDITOR_SAVE_DATA_SLOW_MOTION_SPEED           = "esd_sms";
    public const string    EDITOR_SAVE_DATA_TRACK_WIDTH                 = "esd_tw";
    public const string    EDITOR_SAVE_DATA_SPEED_INCREASE              = "esd_si";
    public const string    EDITOR_SAVE_DATA_SPEED_INCREASE_TIME         = "esd_sit";
    public const string    EDITOR_SAVE_DATA_SPEED_INCREASE_MAX          = "esd_sim";
    public const string    EDITOR_SAVE_DATA_BAR_LIMIT                   = "esd_bl";
    public const string    EDITOR_SAVE_DATA_COMBO_TIME_LIMIT            = "esd_ctl";
    public const string    EDITOR_SAVE_DATA_AVATAR_RUN_SPEED            = "esd_avs";
    public const string    EDITOR_SAVE_DATA_MULTIPLIER_MAX              = "esd_mm";

    /// <summary>
    /// Integer lane geometry constants, fixed at compile time, unlike the mutable static fields
    /// that follow.
    /// </summary>
    public const int       LANE_OFFSET_MAX                              = 1;
    public const int       LANE_LENGTH                                  = 30;
    public const int       LANE_CURVE_LENGTH                            = 19;

    /// <summary>
    /// This has no initializer, so it starts at 0f until some code assigns it.
    /// </summary>
    public static float    slowMotionSpeed;

    public static float    trackWidth                                   = 1f;

    public static float    speedIncrease                                = 0.0025f;
    public static float    speedIncreaseTime                            = 2f;
    public static float    speedIncreaseMax                             = 2.5f;

    /// <summary>
    /// These are unsigned, so neither limit can ever hold a negative value.
    /// </summary>
    public static uint     barAspirationLimit                           = 200;
    public static uint     multiplierMax                                = 99;

    public static float    objectDestroyDelay                           = 12;
    public static float    comboTimeLimit                               = 0.5f;

    public static float    avatarRunSpeed                               = 9;

    public static bool     showGizmos                                   = true;
}
