/// <summary>
/// Handler types of GameManager's static sound events: setVolSFX passes the new effects volume
/// (0 or 1), enableSFXObstacle turns the obstacles' own sounds on or off (off on special lanes).
/// </summary>
public delegate void SetVolSFX(float volPercentage);
public delegate void EnableSFXObstacle(bool isEnable);
