/*
 * Describes one obstacle prefab: which moves clear it, which lanes it may appear in, its hazard
 * kind and size, and it plays its attached sounds at the game's effect volume. On Awake it records
 * each AudioSource's starting volume, then stops the sounds in a special lane or scales them by
 * GameManager.volPercentage otherwise. It subscribes to GameManager's volume and enable events and
 * unsubscribes in OnDestroy. In the editor it draws its bounds, facing arrow and a not-jumpable
 * mark.
 */
using UnityEngine;

public class Obstacle : MonoBehaviour
{
	public bool isSlideable = false;
	public bool isJumpable = true;
	public bool isFrontHazard = true;
	public bool isMoving = false;

	public float obstacleHeight = 1;
	public float obstacleLength = 1;

    public bool isLeftLane = true;
    public bool isMiddleLane = true;
    public bool isRightLane = true;

    public bool isFullBodyHazard = false;
    public bool onlyAfterJokowiShowed = false;

    public ObstacleModel obstacleModel = ObstacleModel.STATIC;

	AudioSource[] audioSources;
	/// <summary>
	/// Starting volume of each AudioSource by index, so repeated volume changes scale from it
	/// instead of compounding.
	/// </summary>
	float[] defVol;

    void Awake() {
        audioSources = this.GetComponents<AudioSource>();
        defVol = new float[audioSources.Length];
        for (int i = 0; i < audioSources.Length; i++) {
            defVol[i] = audioSources[i].volume;
        }

        if (LaneGenerator.Instance.isSpecialLane) {
            EnableSFXObstacle(false);
        } else {
            SetVolSFXObstacle(GameManager.volPercentage);
        }

		// Paired with the removals in OnDestroy, so the static events never call into a destroyed
		// obstacle.
		GameManager.setVolSFX += SetVolSFXObstacle;
		GameManager.enableSFXObstacle += EnableSFXObstacle;
    }

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void OnDestroy() {
		GameManager.setVolSFX -= SetVolSFXObstacle;
		GameManager.enableSFXObstacle -= EnableSFXObstacle;
	}

	/// <summary>
	/// Volume is always the fraction times the recorded default; e.g. 0.5 on a default of 0.8 gives
	/// 0.4.
	/// </summary>
	void SetVolSFXObstacle(float volPercentage) {
		for(int i=0;i<audioSources.Length;i++)
			audioSources[i].volume = volPercentage * defVol[i];
	}

	void EnableSFXObstacle(bool isEnable) {
		for(int i=0;i<audioSources.Length;i++)
			if(isEnable)
				audioSources[i].Play();
			else
				audioSources[i].Stop();
	}

	void OnDrawGizmos () {
		if(GameConfig.showGizmos) {
			Gizmos.color = Color.white;
		
			// Box centre: half the height up and shifted back so the front face stays half a unit
			// ahead of the origin; e.g. length 3 centres it 1 unit back, spanning +0.5 to -2.5.
			Vector3 pos = transform.position + transform.up*obstacleHeight/2f - transform.forward*((obstacleLength/2f) - 0.5f);
			Gizmos.DrawWireCube(pos, new Vector3(1,obstacleHeight, obstacleLength));
			if(isSlideable)
				pos.y += 0.4f;
			// Second box marks the solid part: a slideable obstacle loses 0.8 of height and its
			// centre rises 0.4, leaving a 0.8 gap at the bottom.
			Gizmos.DrawWireCube(pos, new Vector3(1,obstacleHeight-(isSlideable? 0.8f : 0),obstacleLength));
		
			// Arrow pointing along the obstacle's forward axis.
			Vector3 startDir = transform.position + transform.up*0.5f + transform.forward*0.7f;
			Gizmos.DrawLine(startDir, startDir+transform.forward*0.6f);
			Gizmos.DrawLine(startDir, startDir+transform.forward*0.2f + transform.right*0.1f);
			Gizmos.DrawLine(startDir, startDir+transform.forward*0.2f - transform.right*0.1f);
		
			// Red cross above the obstacle when it cannot be jumped.
			if(!isJumpable) {
				Gizmos.color = Color.red;
				
				Vector3 startX = transform.position + transform.up*1.5f + transform.forward*0.6f;
				Gizmos.DrawLine(startX + transform.up*0.5f + transform.right*0.5f, startX - transform.up*0.5f - transform.right*0.5f);
				Gizmos.DrawLine(startX - transform.up*0.5f + transform.right*0.5f, startX + transform.up*0.5f - transform.right*0.5f);
			}
	   }
	}
}
