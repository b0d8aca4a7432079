/// <summary>
/// What an obstacle is; picks the runner's bump sound and death animation.
/// </summary>
public enum ObstacleModel
{
	NONE,
	STATIC,
	KOPAJA,
	CAR
}
