using UnityEngine;

/// <summary>
/// What kind of item fits on each grid (one grid per unit of length) of its lane, read by
/// LaneGenerator when it lays the coin path: a coin on a free grid, a jump or slide item over an
/// obstacle, nothing over a pit or an obstacle that can be neither jumped nor slid under.
/// </summary>
public class CollectibleComponent : MonoBehaviour
{
	public enum CollectibleGridType
	{
		AVAILABLE, // free: a plain coin
		NOT_AVAILABLE,
		JUMPABLE,
		SLIDEABLE,
		PASSABLE // jumpable and slideable
	}

	[HideInInspector]
	public CollectibleGridType[] gridTypes;

	private LaneComponent m_lane;

	void Awake()
	{
		m_lane = GetComponent<LaneComponent>();
		// All free until Initialize; curve lanes never get it.
		gridTypes = FreeGrids();
	}

	private CollectibleGridType[] FreeGrids()
	{
		return new CollectibleGridType[(m_lane.isLongLane ? 2 : 1) * GameConfig.LANE_LENGTH];
	}

	/// <summary>
	/// Called by LaneComponent.Initialize(int) once the lane's obstacles are spawned.
	/// </summary>
	public void Initialize()
	{
		// Sized again: a long lane is split into two short ones before this.
		gridTypes = FreeGrids();
		if (m_lane.isPit) {
			for (int i = 0; i < gridTypes.Length; i++) {
				gridTypes[i] = CollectibleGridType.NOT_AVAILABLE;
			}
			return;
		}

		for (int i = 0; i < m_lane.obstacles.Length; i++) {
			ObstacleTemplate template = m_lane.obstacles[i];
			if (!template.replaced) {
				continue; // nothing spawned here
			}
			CollectibleGridType type;
			if (template.isJumpable) {
				type = template.isSlideable ? CollectibleGridType.PASSABLE : CollectibleGridType.JUMPABLE;
			} else {
				type = template.isSlideable ? CollectibleGridType.SLIDEABLE : CollectibleGridType.NOT_AVAILABLE;
			}

			// As the template's collider: the front face half a unit ahead of it, obstacleLength
			// long backwards (1 without an Obstacle). E.g. z 12.5, length 3: grids 10, 11, 12.
			Obstacle obst = template.GetComponentInChildren<Obstacle>();
			float length = (obst != null) ? obst.obstacleLength : 1f;
			float front = template.transform.localPosition.z + 0.5f;
			for (int g = (int)Mathf.Floor(front - length); g < front; g++) {
				if (g >= 0 && g < gridTypes.Length) {
					gridTypes[g] = type;
				}
			}
		}
	}
}
