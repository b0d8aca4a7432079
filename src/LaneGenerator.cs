/*
 * Builds an endless track row by row, where each row is three side-by-side LaneComponent columns
 * (left, middle, right) made from prefab pools, linked to their neighbours front, back and
 * sideways, and grouped under one environment from environmentGenerator. Update adds a row
 * whenever the avatar comes within minGenerateRange of the middle current lane. It can instead
 * insert a three-way curve, and once the avatar enters one of the two turn lanes, the first row of
 * the other branch is marked as disposed. currentLanes holds the newest row and nextLanes holds
 * far halves left by split lanes, which the next row reuses instead of spawning. Each new row also
 * gets one traced collectible path that may switch column once, with its items queued and
 * instantiated by a coroutine at most one per frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LaneGenerator : MonoBehaviour {

	private static LaneGenerator _instance = null;
	/// <summary>
	/// Set in Awake, so it is null until an instance has awoken and refers to the most recently
	/// awoken one if several exist.
	/// </summary>
	public static LaneGenerator Instance { get { return _instance; } }

	private void Awake() {
		_instance = this;
	}

	private void Start() {
		// Copied here and cleared by StartTutorial, so the tutorial rows are built at most once
		// per instance.
		isTutorial = GameManager.IsTutorial;

		// A replacement array holds only nulls, so the first generated row spawns a fresh prefab
		// in every column.
		if(nextLanes.Length < 3) {
			nextLanes = new LaneComponent[3];
		}

		//Create first environment 
		EnvironmentComponent env = environmentGenerator.CreateEnvirontment();
		for(int i=0;i<3;i++) {
			currentLanes[i].environmentLink = env;
			env.RegisterLane(currentLanes[i]);
			// Initialize receives -1, 0 and 1 for the left, middle and right columns.
			currentLanes[i].Initialize(i-1); // set track position neighbor
		}
		env.transform.position = currentLanes[1].transform.position;
		env.transform.rotation = currentLanes[1].transform.rotation;
		env.Generate();

		//set track neighbor
		currentLanes[0].neighborRight = currentLanes[1];
		currentLanes[1].neighborLeft  = currentLanes[0];
		currentLanes[1].neighborRight = currentLanes[2];
		currentLanes[2].neighborLeft  = currentLanes[1];

		// The collectible path begins in the middle column at grid 0.
		collectibleLane = currentLanes[1];
		collectibleGrid = 0;

		// setup tutorial
		StartTutorial();

		// The coroutine runs for the life of the component and drains the collectible queues
		// filled by PlaceCollectible.
		StartCoroutine(PlaceCollectibleUpdate());
	}

	private void StartTutorial() {
		if(isTutorial) {
			// Clearing the flag first makes the recursive call below take the else branch.
			isTutorial = false; // tutorial can only run once

			//setup obstacle shoe tutorial
			ObstacleManager.instance.FilterObstacle(tutorialObstacles);

			//setup small lane first 
			int setLength = tutorialLanesSet.Length;
			// Each set is built as a custom row without collectibles; GenerateLanes uses a set's
			// prefabs only when it holds exactly three.
			for(int i=0;i<setLength;i++) {
				GenerateLanes(true, false, false, tutorialLanesSet[i].lanes);
			}

			//setup colelctible lane
			collectibleLane = currentLanes [0];

			//setup NPC
			LaneComponent targetLane = currentLanes[1].neighborBack;

			GameObject[] npc = ThemeManager.instance.activeTheme.npc;
			// The NPC goes on the lane behind the current middle lane, 2 units to its right and 35
			// units along it, at the prefab's own height.
			Vector3 pos = targetLane.transform.position + targetLane.transform.right * 2.0f + targetLane.transform.forward * 35f;

			int type = Random.Range(0,npc.Length);
			int direction = -1;

			pos.y = npc[type].transform.position.y;
			GameObject npcInstance = (GameObject)Instantiate(npc[type],pos,targetLane.transform.rotation);
			npcInstance.name = "NPC tutorial";
			// A direction of -1 flips the NPC to face against the lane, and m_isRight matches the
			// +2 right offset.
			npcInstance.transform.forward *= direction;
			npcInstance.transform.parent = targetLane.transform;
			npcInstance.GetComponent<CollectibleSpecial>().m_isRight = true;

			//regenerate the lane above
			StartTutorial();
		} else {
			ObstacleManager.instance.FilterObstacle();
			SetDifficultyEasy();
			// The starting row skips collectibles, uses the empty prefab and predicts every column
			// passable.
			GenerateLanes(true,true,true);
		}
	}

	public void GameStart() {
		// With the defaults the pool switches to medium after 120 seconds and to hard after 180;
		// Invoke finds these methods by their name strings.
		Invoke("SetDifficultyMedium", easyTimeSpan);
		Invoke("SetDifficultyHard", easyTimeSpan + mediumTimeSpan);
	}

	/// <summary>
	/// Sorts a prefab pool into passable and unpassable lists per column; a prefab flagged for
	/// several columns joins each of them. Passable single-lane prefabs go to their own list and
	/// never reach passableLanePrefabs, while unpassable prefabs are sorted by column flags
	/// whatever their single-lane flag.
	/// </summary>
	private void InitializeLanes(GameObject[] lanes) {
		int length = lanes.Length;
		List<GameObject> listPassableRight = new List<GameObject>();
		List<GameObject> listUnPassableRight = new List<GameObject>();
		List<GameObject> listPassableMid = new List<GameObject>();
		List<GameObject> listUnPassableMid = new List<GameObject>();
		List<GameObject> listPassableLeft = new List<GameObject>();
		List<GameObject> listUnPassableLeft = new List<GameObject>();
		List<GameObject> listPassableSingle = new List<GameObject>();

		for(int i=0; i<length; i++) {
			LaneComponent thisLane = lanes[i].GetComponent<LaneComponent>();
			if(thisLane.isPassable) {
				if(thisLane.isSingleLane) {
					listPassableSingle.Add(lanes[i]);
				} else {
					if(thisLane.isLeftLane) {
						listPassableLeft.Add(lanes[i]);
					}
					if(thisLane.isMidLane) {
						listPassableMid.Add(lanes[i]);
					}
					if(thisLane.isRightLane) {
						listPassableRight.Add(lanes[i]);
					}
				}
			} else {
				if(thisLane.isLeftLane) {
					listUnPassableLeft.Add(lanes[i]);
				}
				if(thisLane.isMidLane) {
					listUnPassableMid.Add(lanes[i]);
				}
				if(thisLane.isRightLane) {
					listUnPassableRight.Add(lanes[i]);
				}
			}
		}

		GameObject[] listPassableRightArr = listPassableRight.ToArray();
		GameObject[] listUnPassableRightArr = listUnPassableRight.ToArray();
		GameObject[] listPassableMidArr = listPassableMid.ToArray();
		GameObject[] listUnPassableMidArr = listUnPassableMid.ToArray();
		GameObject[] listPassableLeftArr = listPassableLeft.ToArray();
		GameObject[] listUnPassableLeftArr = listUnPassableLeft.ToArray();

		// Index 0 is left, 1 middle and 2 right, the same column index GenerateLanes uses to pick
		// from these arrays.
		passableLanePrefabs = new GameObject[][]{listPassableLeftArr,listPassableMidArr,listPassableRightArr};
		unPassableLanePrefabs = new GameObject[][]{listUnPassableLeftArr,listUnPassableMidArr,listUnPassableRightArr};
	}

	private void SetDifficultyEasy() {
		Debug.Log("Difficulty set to easy");
		InitializeLanes(laneComponentEasyPrefabs);
	}

	private void SetDifficultyMedium() {
		Debug.Log("Difficulty set to medium");
		InitializeLanes(laneComponentMediumPrefabs);
	}

	private void SetDifficultyHard() {
		Debug.Log("Difficulty set to hard");
		InitializeLanes(laneComponentPrefabs);
	}

	private void Update() {
		//Generate turn
		if (isGenerateTurn) {
			// Clearing generate stops regular rows from being added past the curve until a branch
			// is chosen below.
			generate = false;
			isGenerateTurn = false;
			GenerateCurveLane();
			GameManager.isWaitingForTurn = true;
		} else if (leftTurnLane != null && rightTurnLane != null) {
			// A branch counts as chosen only when the avatar's current lane is one of the two turn
			// lanes.
			if (GameManager.avatar.m_currLane == leftTurnLane) {
				rightTurnLane.neighborFront.MarkAsDisposed ();
				// GenerateCurveLane built the left branch's row so that the left turn lane feeds
				// its right column, which is why the path continues in currentLanes[2].
				currentLanes[1] = leftTurnLane.neighborFront.GetMiddleLane();
				currentLanes[0] = currentLanes [1].neighborLeft;
				currentLanes[2] = currentLanes [1].neighborRight;
				collectibleLane = currentLanes[2];
				leftTurnLane = null;
				rightTurnLane = null;
				generate = true;
				GameManager.isWaitingForTurn = false;
				// The delay keeps the curve in place for 10 more seconds while the avatar is still
				// leaving it.
				GameObject.Destroy (curveSet, 10);

			} else if (GameManager.avatar.m_currLane == rightTurnLane) {
				leftTurnLane.neighborFront.MarkAsDisposed ();
				currentLanes[1] = rightTurnLane.neighborFront.GetMiddleLane();
				currentLanes[0] = currentLanes [1].neighborLeft;
				currentLanes[2] = currentLanes [1].neighborRight;
				// The right turn lane feeds the left column of its branch row, so the path
				// continues in currentLanes[0].
				collectibleLane = currentLanes[0];
				leftTurnLane = null;
				rightTurnLane = null;
				generate = true;
				GameManager.isWaitingForTurn = false;
				GameObject.Destroy (curveSet, 10);
			}
		}

		if(GameManager.avatar != null && generate) {
			// player already near the end 
			if((GameManager.avatar.transform.position - currentLanes[1].transform.position).magnitude < minGenerateRange) {
				//Generate lanes 

				//change Generation Logic
				if(isSpecialLane || isSpecialTagging) {
					// A special or tagging phase ends once the aspiration bar drops below 1.
					if(GameManager.BarAspiration < 1) {
						if (isSpecialLane) {
							// Ending a special lane restores laneComponentPrefabs whatever
							// difficulty stage was active before it.
							InitializeLanes (laneComponentPrefabs);
							ObstacleManager.instance.FilterObstacle ();
							GameManager.enableSFXObstacle.Invoke (true);
							GameManager.audioManager.StopAmbient ();
						}
						isSpecialLane = false;
						isSpecialTagging = false;
					} 
				} else if (!isSpecialLane && !isSpecialTagging) {
					// Example: with aspirationSpecialTrigger 0.8 and a limit of 100, the phase
					// starts once the bar reaches 80.
					if (GameManager.BarAspiration >= aspirationSpecialTrigger * GameConfig.barAspirationLimit) {
						// Random.Range(0,100) returns 0 to 99, so with specialLaneProb 30 the
						// special lane wins 30 of 100 draws; without special lanes in the theme
						// tagging is chosen.
						isSpecialLane = ThemeManager.instance.activeTheme.specialLanes.Length > 0 && Random.Range (0, 100) < specialLaneProb;
						isSpecialTagging = !isSpecialLane;
						if (isSpecialLane) {
							ObstacleManager.instance.FilterObstacle (ThemeManager.instance.activeTheme.specialObstacles);
							GameManager.enableSFXObstacle.Invoke (false);
							GameManager.audioManager.PlayAmbient (ThemeManager.instance.activeTheme.specialAmbient);
						}
					}
				}

				if(!GameManager.IsLanlaViaWActive 
					&& !isForceEmpty 
					&& GameManager.BarAspiration < 0.5f*GameConfig.barAspirationLimit
					&& Random.Range (0, 100) < generateTurnChance) {
					// No row is added this frame; the next Update sees the flag and builds the
					// curve.
					isGenerateTurn = true;
				} else if (isSpecialLane) {
					// A random special set of the active theme is used as a custom row, with
					// collectibles enabled.
					GenerateLanes (false, false, false, ThemeManager.instance.activeTheme.specialLanes [Random.Range (0, ThemeManager.instance.activeTheme.specialLanes.Length)].lanes);
				} else {
					GenerateLanes ();
				}
			}
		}
	}

	public void GenerateLanes() {
		// Only this overload refreshes collectiblePrefab from the active theme.
		collectiblePrefab = ThemeManager.instance.activeTheme.collectible;
		// The field isForceEmpty drives both skipping collectibles and forcing empty rows.
		GenerateLanes (isForceEmpty, isForceEmpty, false);
	}
	public void GenerateLanes(bool isSkipCollectible, bool isForceEmpty, bool isForcePassable) {
		GenerateLanes (isSkipCollectible, isForceEmpty, isForcePassable, null);
	}
	/// <summary>
	/// Builds one row: predicts passability per column, spawns or reuses a lane in each column,
	/// links it to the row behind and to its side neighbours, traces collectibles, then promotes
	/// the row to currentLanes. The parameter isForceEmpty hides the field of the same name inside
	/// this method.
	/// </summary>
	private void GenerateLanes(bool isSkipCollectible, bool isForceEmpty, bool isForcePassable, GameObject[] customLanePrefab) {

		LaneComponent[] splittedLane = new LaneComponent[3];

		bool[] passablePrediction = new bool[3];
		if(isForcePassable) {
			for(int i=0;i<3;i++) {
				passablePrediction[i] = true;
			}
		} else {
			bool isAtleastOne = false;
			for(int i=0;i<3;i++) {
				if(nextLanes[i] == null) {
					// Example: with unPassableChance 50, draws 50 to 99 predict passable and 0 to
					// 49 unpassable.
					passablePrediction[i] = Random.Range(0,100) >= unPassableChance;
				} else {
					passablePrediction[i] = nextLanes[i].isPassable;
				}

				if (passablePrediction[i]) {
					isAtleastOne = true;
				}
			}

			// there must be at least one possible lane along this path that passable from left to right
			passablePrediction[1] = true;
			// The guarantee is drawn only among columns that will get a fresh prefab; when all three
			// reuse split halves there is none to draw, and they stay as they are.
			if(!isAtleastOne && (nextLanes[0] == null || nextLanes[1] == null || nextLanes[2] == null)) {
				// The loop always ends because the condition above ensures at least one null
				// column to draw.
				int guaranteeId = 0;
				do {
					guaranteeId = Random.Range (0, 3);
				} while(nextLanes[guaranteeId] != null);
				passablePrediction[guaranteeId] = true;
			}
		}

		EnvironmentComponent env = environmentGenerator.CreateEnvirontment();

		//find  transition lane
		LaneComponent transitionLane = null;
		int id = -1;
		// Requires at least one non-null entry in currentLanes; id becomes that column's index and
		// serves as the base for side offsets.
		while(transitionLane == null) {
			transitionLane = currentLanes[++id];
		}
		transitionLane = transitionLane.GetMiddleLane();

		for(int i=0;i<3;i++) {

			// populate new lanes
			if(nextLanes[i] == null) { // is move forward
				GameObject laneToSpawn;

				if(customLanePrefab != null && customLanePrefab.Length == 3) {
					laneToSpawn = customLanePrefab[i];
				} else if (isForceEmpty) {
					laneToSpawn = emptyLanePrefabs;
				} else if (passablePrediction [i] || unPassableLanePrefabs [i].Length == 0) {
					laneToSpawn = passableLanePrefabs [i] [Random.Range (0, passableLanePrefabs [i].Length)];
				} else {
					laneToSpawn = unPassableLanePrefabs [i] [Random.Range (0, unPassableLanePrefabs [i].Length)]; //at least it is unpassable

					// handle pit lane
					bool enablePit = ThemeManager.instance.activeTheme.enablePit;
					// A pit is refused while the current lane in the same column has any moving
					// obstacle.
					if (enablePit) {
						ObstacleTemplate[] currentObstacles = currentLanes [i].obstacles;
						for (int j = 0; j < currentObstacles.Length; j++) {
							if (currentObstacles [j].isMoving) {
								enablePit = false;
							}
						}
					}
					bool isPitAccepted = !laneToSpawn.GetComponent<LaneComponent> ().isPit || enablePit; 
					// After 100 repicks the last pick is kept even if it is a refused pit, and an
					// error is logged.
					int maxRepick = 100;
					while (!isPitAccepted && maxRepick > 0) {
						maxRepick--;
						laneToSpawn = unPassableLanePrefabs [i] [Random.Range (0, unPassableLanePrefabs [i].Length)];
						isPitAccepted = !laneToSpawn.GetComponent<LaneComponent> ().isPit || enablePit; ;
					}
					if (maxRepick <= 0) {
						Debug.LogError("Could not find valid pit");
					}
				}
				GameObject nextLaneGameObject = (GameObject)Instantiate(laneToSpawn);
				// laneIdx increases with every spawned lane, so names carry a running count.
				nextLaneGameObject.name = "Lane "+laneIdx++ +" - "+ laneToSpawn.name;

				if(currentLanes[i] != null) {
					// A lane continues from the end point and direction of the current lane in its
					// column.
					nextLaneGameObject.transform.position = currentLanes[i].targetDestination;
					nextLaneGameObject.transform.rotation = Quaternion.LookRotation(currentLanes[i].targetForward);
				} else {
					nextLaneGameObject.transform.position = transitionLane.targetDestination;
					// With no current lane in this column, it is offset from the transition lane
					// by whole track widths; for example id 2 and i 0 shift it two widths to the
					// left.
					nextLaneGameObject.transform.position += transitionLane.targetTransform.right*(i - id)*GameConfig.trackWidth;
					nextLaneGameObject.transform.rotation = Quaternion.LookRotation(transitionLane.targetForward);
				}

				nextLaneGameObject.transform.parent = transform;

				LaneComponent laneComponent = nextLaneGameObject.GetComponent<LaneComponent>();
				// A split's back half is kept in splittedLane and becomes this column's nextLanes
				// entry for the next row, so that row reuses it instead of spawning.
				LaneComponent laneBack = laneComponent.SplitLane();
				if(laneBack != null) {
					splittedLane[i] = laneBack;
					laneComponent.neighborFront = laneBack;
					laneBack.neighborBack = laneComponent;
				}
				nextLanes[i] = laneComponent;

				//assign environment to prop
				nextLanes[i].environmentLink = env;
				env.RegisterLane(nextLanes[i]);

				if(i == 1) {
					//set position and rot so transition is smooth
					env.transform.position = nextLanes[i].transform.position;
					env.transform.rotation = nextLanes[i].transform.rotation;
				}
			}// reuse older lanes, stay or trawl back
			else {
				// A reused far half has no environment of its own; it links this one as an extension.
				nextLanes[i].environmentExtLink = env;
				env.RegisterLane(nextLanes[i]);

				if(i == 1) {
					//set position and rot so transition is smooth
					env.transform.position = nextLanes[i].transform.position;
					env.transform.rotation = nextLanes[i].transform.rotation;
				}
			}
		}

		//set track neighbor
		for(int i=0; i<3; i++) {
			// A reused half already has its back link to its front half, so only newly spawned
			// lanes are linked to the row behind.
			if(nextLanes[i] != currentLanes[i]) {
				nextLanes[i].neighborBack = currentLanes[i];
				if(currentLanes[i] != null) {
					currentLanes[i].neighborFront = nextLanes[i];
				}
			}
			nextLanes[i].Initialize(i - 1);
		}
		nextLanes[0].neighborRight = nextLanes[1];
		nextLanes[1].neighborLeft  = nextLanes[0];
		nextLanes[1].neighborRight = nextLanes[2];
		nextLanes[2].neighborLeft  = nextLanes[1];

		//intermediate lane has collectible
		GenerateCollectibles(isSkipCollectible);
		env.Generate();

		// splittedLane is a fresh array on every call, so currentLanes and nextLanes never share
		// one array after this swap.
		currentLanes = nextLanes;
		nextLanes = splittedLane;

		// collectible somehow not set, doing a re assignment
		if(collectibleLane == null) {
			// Fallback order is middle, then left, then right; the right column is taken even when
			// it is not passable.
			collectibleLane = currentLanes[1];
			if(!collectibleLane.isPassable) {
				collectibleLane = currentLanes[0];
			}
			if(!collectibleLane.isPassable) {
				collectibleLane = currentLanes[2];
			}
		}

		// Random.Range(0, 101) returns 0 to 100, so with the default 50 the chance is 50 of 101.
		if(!isSkipCollectible && Random.Range(0, 100 + 1) < changeToSpawnSpecial) {
			int[] laneNumberSpecialized = new int[maxSpecialPerLane];
			for(int i=0; i<laneNumberSpecialized.Length; i++) {
				laneNumberSpecialized[i] = -1;
			}
			for(int i=0; i<maxSpecialPerLane; i++) {
				// Draws 0 to 30 and drops odd values, leaving even distances along the middle
				// lane.
				int pos = Random.Range(0, 31);

				// only even positions are used
				if(pos % 2 == 1) continue;
				bool isDuplicated = false;
				for(int j=0; j<laneNumberSpecialized.Length; j++) {
					if(laneNumberSpecialized[j] == pos || laneNumberSpecialized[j] >= 0) {
						isDuplicated = true;
						break;
					}
				}
				if(isDuplicated) continue;

				float sideOffset = Random.Range(0, 2) == 0 ? -2f : 2f;
				// A side whose column is a pit gets no NPC on this attempt.
				if ((sideOffset < 0 && currentLanes [0].isPit) || (sideOffset > 0 && currentLanes [2].isPit)) {
					continue;
				}
					
				GameObject[] npc = ThemeManager.instance.activeTheme.npc;
				Vector3 pos2 = currentLanes[1].transform.position + currentLanes[1].transform.right*sideOffset + currentLanes[1].transform.forward * pos;
				
				//add variation
				int type = Random.Range(0,npc.Length);
				// Each NPC faces along or against the lane at random, and m_isRight records which
				// side it stands on.
				int direction = Random.Range(0,2) == 0 ? 1 : -1;

				pos2.y = npc[type].transform.position.y;
				GameObject npcInstance = (GameObject)Instantiate(npc[type],pos2,currentLanes[1].transform.rotation);
				npcInstance.transform.forward *= direction;
				npcInstance.transform.parent = env.transform;
				npcInstance.GetComponent<CollectibleSpecial>().m_isRight = sideOffset > 0;
			}
		}
	}

	//GenerateNPC
	public void GenerateNPCBaricade(LaneComponent lane) {
		// Builds ten NPCs, three units apart, along the middle lane of the row holding the given
		// lane.
		if(lane.isCurveLane) return; //skip generating on curve

		// the npc lane always lane 1
		lane = lane.GetMiddleLane();

		for(int i=0;i<10;i++) {
			int pos = 3*i;
			// pos runs 0, 3, ..., 27, so even positions stand at +2 and odd ones at -2,
			// alternating sides.
			float sideOffset = pos % 2 == 1 ? -2f : 2f;

			GameObject[] npc = ThemeManager.instance.activeTheme.npc;
			Vector3 pos2 = lane.transform.position + lane.transform.right*sideOffset + lane.transform.forward * pos;

			//add variation
			int type = Random.Range(0,npc.Length);
			// Every NPC faces against the lane.
			Vector3 direction = -lane.transform.forward;

			pos2.y = npc[type].transform.position.y;
			GameObject npcInstance = (GameObject)Instantiate(npc[type],pos2,lane.transform.rotation);
			npcInstance.transform.forward = direction;
			// The far half of a split lane is linked to its segment only as an extension.
			npcInstance.transform.parent = (lane.environmentLink != null ? lane.environmentLink : lane.environmentExtLink).transform;
			CollectibleSpecial npcComponent = npcInstance.GetComponent<CollectibleSpecial>();
			npcComponent.m_isRight = sideOffset > 0;
			// These NPCs are flagged for tagging, unlike the ones placed by GenerateLanes.
			npcComponent.m_isSpecialTagging = true;
		}
	}

	// generate tikungan
	private void GenerateCurveLane() {
		// Builds a passable row without collectibles, places the curve after it, then builds one
		// empty row for each branch.
		GenerateLanes (true, false, true);

		LaneComponent midLane = currentLanes [1].GetMiddleLane ();

		//generate curve
		curveSet = (GameObject)Instantiate (ThemeManager.instance.activeTheme.laneCurve, midLane.targetDestination, midLane.transform.rotation);

		// The curve prefab must have children named "Lane 1", "Lane 2" and "Lane 3", read as left,
		// middle and right.
		LaneComponent leftTurnLane = curveSet.transform.FindChild("Lane 1").GetComponent<LaneComponent>();
		LaneComponent middleTurnLane = curveSet.transform.FindChild("Lane 2").GetComponent<LaneComponent>();
		LaneComponent rightTurnLane = curveSet.transform.FindChild("Lane 3").GetComponent<LaneComponent>();

		this.leftTurnLane = leftTurnLane;
		this.rightTurnLane = rightTurnLane;

		leftTurnLane.neighborBack = currentLanes [0];
		middleTurnLane.neighborBack = currentLanes [1];
		rightTurnLane.neighborBack = currentLanes [2];

		currentLanes [0].neighborFront = leftTurnLane;
		currentLanes [1].neighborFront = middleTurnLane;
		currentLanes [2].neighborFront = rightTurnLane;
		// Leaving only the left turn lane in column 2 makes GenerateLanes offset the branch row
		// from it, so the left turn lane feeds that row's right column.
		currentLanes [0] = null;
		currentLanes [1] = null;
		currentLanes [2] = leftTurnLane;
		// Clearing nextLanes makes every column of the branch row spawn fresh.
		nextLanes [0] = nextLanes [1] = nextLanes [2] = null;

		GenerateLanes (true, true, false);

		// Mirrors the left branch: the right turn lane in column 0 feeds the left column of its
		// row.
		currentLanes [0] = rightTurnLane;
		currentLanes [1] = null;
		currentLanes [2] = null;
		nextLanes [0] = nextLanes [1] = nextLanes [2] = null;

		GenerateLanes (true, true, false);
	}

	/// <summary>
	/// Traces where the collectible path runs through the row just built and queues items along it,
	/// then moves collectibleLane and collectibleGrid to where the next row continues. Placement
	/// works only while generateCollectibles is true, which this sets from skip.
	/// </summary>
	private void GenerateCollectibles(bool skip) {

		if(collectibleLane == null) return; // not properly initialized yet

		generateCollectibles = !skip;

		//Generate collectible trigger location
		spawnNumSet = Random.Range(2, 4);
		spawnPos = new int[spawnNumSet];
		for(int i = 0; i < spawnNumSet; i++){
			spawnPos[i] = Random.Range(0, GameConfig.LANE_LENGTH); // there are max 30 grids in a lane
		}

		//Find transition 
		LaneComponent transitionCheckLane = collectibleLane.isLongLane && collectibleGrid >= GameConfig.LANE_LENGTH ? collectibleLane : collectibleLane.neighborFront;
		bool transitionCheck = collectibleLane.isPassable && transitionCheckLane != null && !transitionCheckLane.isPit;
		bool transitionRight = true;
		bool transitionLeft = true;

		LaneComponent laneRight = null;
		LaneComponent laneLeft  = null;

		// A side is open when the neighbour exists, is passable and the lane in front of it is not
		// a pit.
		transitionRight = collectibleLane.neighborRight != null && collectibleLane.neighborRight.isPassable;
		transitionRight = transitionRight && !collectibleLane.neighborRight.neighborFront.isPit;
		if(transitionRight) {
			laneRight = collectibleLane.neighborRight;
		}
		transitionLeft = collectibleLane.neighborLeft != null && collectibleLane.neighborLeft.isPassable; 
		transitionLeft = transitionLeft && !collectibleLane.neighborLeft.neighborFront.isPit;
		if(transitionLeft) {
			laneLeft = collectibleLane.neighborLeft;
		}

		// determine possible transition direction of player
		int transition = -999;
		// The path stays straight only when it can continue forward and neither side is open.
		if(transitionCheck && !transitionRight && !transitionLeft) {
			transition = 0;
		}
		int length = 0;
		if(transition == -999) {
			// A closed right forces left, a closed left forces right, and when both are open the
			// side is drawn at random.
			if(!transitionRight) {
				transition = -1;
			} else if(!transitionLeft) {
				transition = 1;
			} else {
				transition = Random.Range(0, 2) == 0 ? 1 : -1;
			}
			LaneComponent transitionLane = transition == 1 ? laneRight : laneLeft;
			// A chosen side with no open lane, as when both sides are closed, falls back to
			// straight.
			if (transitionLane == null) {
				Debug.Log ("transition null");
				transition = 0;
			}else {
				// see upcoming obstacle to restric movement trigger position
				int maxPos = 29;
				if (collectibleLane.obstacles.Length > 0) {
					maxPos = (int)(collectibleLane.obstacles [0].transform.localPosition.z - 0.5f); // minus half because of rounding numbers
				}
				int maxPos2 = 29;
				if (transitionLane.obstacles.Length > 0) {
					maxPos2 = (int)(transitionLane.obstacles [0].transform.localPosition.z - 0.5f);
				}
				maxPos -= 3;
				maxPos2 -= 3;
				length = maxPos < maxPos2 ? maxPos : maxPos2;
				// Under two grids there is no room to switch, so the path stays straight.
				if (length < 2) {
					transition = -999;
					Debug.Log ("transition found to near to initial position ("+length+"  "+maxPos+" - "+maxPos2+")");
				}
			}
		}

		if(transition == -999) {
			transition = 0;
		}

		//Generate collectible
		if(collectibleLane.isPassable) {

			if(transition == 0) {
				for(int i = 0; i < GameConfig.LANE_LENGTH; i++){
					int thisGridPos = collectibleGrid + i;
					PlaceCollectible(collectibleLane, thisGridPos, collectibleLane.collectibleComponent.gridTypes[thisGridPos]);
				}
			} else {
				LaneComponent towardsLane;
				if(transition == 1) {
					towardsLane = laneRight;
				} else {
					towardsLane = laneLeft;
				}

				// The switch grid is drawn from 0 up to the limit, inclusive.
				length = Random.Range(0, length + 1); 

				bool isPlaced = false;
				// Example with length 6: grids 0 to 4 go on the current lane, grid 5 sits midway
				// between lanes, grid 6 on the target lane, and grids 7 onward continue below.
				for(int i = 0; i < length-1 && i < GameConfig.LANE_LENGTH; i++) {
					isPlaced = PlaceCollectible(collectibleLane, i, collectibleLane.collectibleComponent.gridTypes[i]);
				}

				if(length < GameConfig.LANE_LENGTH) {
					// isPlaced combines only the loop's last placement with the target grid, so
					// the midway item needs both of those grids placed.
					isPlaced = PlaceCollectible(towardsLane,  length, towardsLane.collectibleComponent.gridTypes[length]) && isPlaced;
				} else {
					isPlaced = false;
				}
				if(isPlaced) {
					PlaceCollecticleSwitchLane(collectibleLane, towardsLane, length);
				}
				// The rest of this row's path runs on the target lane.
				collectibleLane = towardsLane;
				transitionCheckLane = towardsLane.neighborFront;

				// continue next lane , ignore gap because the transition only for 30 grids
				collectibleGrid = length;
				for(int i = collectibleGrid + 1; i < GameConfig.LANE_LENGTH; i++){
					PlaceCollectible(collectibleLane, i, collectibleLane.collectibleComponent.gridTypes[i]);
				}
			}


		} else if (!collectibleLane.isCurveLane) { // collectible lane is not passable, find the passable lane to spawn the collectible
			// A blocked lane gets no items; the path moves to the next row's middle lane or, when
			// that is blocked, its right neighbour if passable and otherwise its left.
			if(transition == -999 || transition == 0) {
				Debug.Log("Cannot generate collectible on unpassable lane "+collectibleLane.name +" ("+collectibleLane.isPassable+")");

				transitionCheckLane = collectibleLane.neighborFront;
				if(transitionCheckLane != null) {
					transitionCheckLane = transitionCheckLane.GetMiddleLane();
					if(!transitionCheckLane.isPassable) {
						if(transitionCheckLane.neighborRight.isPassable) {
							transitionCheckLane = transitionCheckLane.neighborRight;
						} else {
							transitionCheckLane = transitionCheckLane.neighborLeft;
						}
					}
				}
			}else {
				// Switches off the blocked lane with the same pattern as the passable branch
				// above.
				LaneComponent towardsLane;
				if(transition == 1) {
					towardsLane = laneRight;
				} else {
					towardsLane = laneLeft;
				}

				length = Random.Range(0, length + 1);

				bool isPlaced = false;
				for(int i = 0; i < length-1 && i < GameConfig.LANE_LENGTH; i++) {
					isPlaced = PlaceCollectible(collectibleLane, i, collectibleLane.collectibleComponent.gridTypes[i]);
				}

				if(length < GameConfig.LANE_LENGTH) {
					isPlaced = PlaceCollectible(towardsLane, length, towardsLane.collectibleComponent.gridTypes[length]) && isPlaced;
				} else {
					isPlaced = false;
				}
				if(isPlaced) {
					PlaceCollecticleSwitchLane(collectibleLane, towardsLane, length);
				}
				collectibleLane = towardsLane;
				transitionCheckLane = towardsLane.neighborFront;

				// continue next lane , ignore gap because the transition only for 30 grids
				collectibleGrid = length;
				for(int i = collectibleGrid + 1; i < GameConfig.LANE_LENGTH; i++){
					PlaceCollectible(collectibleLane, i, collectibleLane.collectibleComponent.gridTypes[i]);
				}
			}
		}

		// The next row's path starts at grid 0 of transitionCheckLane.
		collectibleGrid = 0;
		collectibleLane = transitionCheckLane;
	}

	/// <summary>
	/// Places one plain collectible immediately, not queued, halfway between two lanes at the
	/// switch grid, and only if that grid falls in a spawn window.
	/// </summary>
	private bool PlaceCollecticleSwitchLane(LaneComponent lane, LaneComponent nextLane, int transitionGrid) {

		bool isPlaced = false;

		if(!generateCollectibles) {
			return isPlaced;
		}

		bool isInSpawnLengthProp = false;
		for(int i = 0; i < spawnNumSet; i++){
			if(transitionGrid >= spawnPos[i] && transitionGrid < spawnPos[i] + SPAWN_COUNT){
				isInSpawnLengthProp = true;
			}
		}

		if(isInSpawnLengthProp){
			GameObject collectibleInstance = (GameObject)Instantiate(collectiblePrefab);
			collectibleInstance.name = "Item";
			collectibleInstance.transform.parent = lane.collectiblesContainer.transform;
			// The item sits at the centre of grid transitionGrid - 1, 0.5 units up, then shifts
			// half the distance toward nextLane.
			collectibleInstance.transform.localPosition =  Vector3.forward*(transitionGrid - 1 + 0.5f) + Vector3.up*0.5f;
			collectibleInstance.transform.position += (nextLane.transform.position - lane.transform.position)*0.5f;
			collectibleInstance.transform.localRotation = Quaternion.identity;

			isPlaced = true;
		}

		return isPlaced;
	} 

	/// <summary>
	/// Three parallel queues are filled and drained together, so their items stay aligned.
	/// </summary>
	private System.Collections.Generic.Queue<LaneComponent> queueColLane = new System.Collections.Generic.Queue<LaneComponent>(); 
	private System.Collections.Generic.Queue<int> queueColPos = new System.Collections.Generic.Queue<int>();
	private System.Collections.Generic.Queue<CollectibleComponent.CollectibleGridType> queueColType = new System.Collections.Generic.Queue<CollectibleComponent.CollectibleGridType>();

	private bool PlaceCollectible(LaneComponent lane, int gridPos, CollectibleComponent.CollectibleGridType type) {
		return PlaceCollectible (lane, gridPos, type, 1);
	}
	private bool PlaceCollectible(LaneComponent lane, int gridPos, CollectibleComponent.CollectibleGridType type, int length) {

		bool isPlaced = false;

		if(!generateCollectibles) {
			return isPlaced;
		}

		// Grids marked NOT_AVAILABLE are never queued.
		if(type == CollectibleComponent.CollectibleGridType.NOT_AVAILABLE) {
			return isPlaced;
		}

		bool isInSpawnLengthProp = false;

		if(type == CollectibleComponent.CollectibleGridType.JUMPABLE){
			// During a special lane, JUMPABLE grids are queued even outside the spawn windows.
			isInSpawnLengthProp = isSpecialLane;
		}

		// Example: spawnPos {4, 20} accepts grids 4 to 8 and 20 to 24.
		for(int i = 0; i < spawnNumSet && !isInSpawnLengthProp; i++){
			// A grid is inside a window when it is in [start, start + SPAWN_COUNT).
			if(gridPos >= spawnPos[i] && gridPos < spawnPos[i] + SPAWN_COUNT) {
				isInSpawnLengthProp = true;
			}
		}

		if(isInSpawnLengthProp){

			queueColLane.Enqueue (lane);
			queueColPos.Enqueue (gridPos);
			queueColType.Enqueue (type);

			isPlaced = true;
		}

		return isPlaced;
	}

	private IEnumerator PlaceCollectibleUpdate() {
		while(true) {
			// Waits one frame before each step, so at most one collectible is instantiated per
			// frame.
			yield return 0;
			if (queueColLane.Count > 0) {
				ProcessPlaceCollectible (queueColLane.Dequeue (), queueColPos.Dequeue (), queueColType.Dequeue ());
			} else {
				// An empty queue is checked again every half second.
				yield return new WaitForSeconds (0.5f);
			}
		}
	} 

	/// <summary>
	/// JUMPABLE and SLIDEABLE grids get the matching prefab, PASSABLE grids draw either one at
	/// random, and any other type gets the plain collectiblePrefab.
	/// </summary>
	private void ProcessPlaceCollectible(LaneComponent lane, int gridPos, CollectibleComponent.CollectibleGridType type) {
		GameObject collectibleInstance;
		if(type == CollectibleComponent.CollectibleGridType.JUMPABLE) {
			collectibleInstance = (GameObject)Instantiate(collectibleJumpPrefab);
			collectibleInstance.name = "Item Jump";
		} else if(type == CollectibleComponent.CollectibleGridType.SLIDEABLE) {
			collectibleInstance = (GameObject)Instantiate(collectibleSlidePrefab);
			collectibleInstance.name = "Item Slide";
		} else if (type == CollectibleComponent.CollectibleGridType.PASSABLE) {
			bool isJumpable = Random.Range (0, 2) == 0;
			collectibleInstance = (GameObject)Instantiate(isJumpable ? collectibleJumpPrefab : collectibleSlidePrefab);
			collectibleInstance.name = isJumpable ? "Item Jump" : "Item Slide";
		}
		else {
			collectibleInstance = (GameObject)Instantiate(collectiblePrefab);
			collectibleInstance.name = "Item";
		}
		collectibleInstance.transform.parent = lane.collectiblesContainer.transform;
		collectibleInstance.transform.localPosition = Vector3.forward*(gridPos + 0.5f);
		RaycastHit hit;
		// Casts down from 100 units above the item, up to 200 units, against collectibleHitLayer,
		// and sets the item 0.5 units above the hit; with no hit it is only raised by 0.5.
		if (Physics.Raycast (collectibleInstance.transform.position + Vector3.up * 100f, Vector3.down, out hit, 200f, collectibleHitLayer)) {
			Vector3 targetPos = collectibleInstance.transform.position;
			targetPos.y = hit.point.y;
			collectibleInstance.transform.position = targetPos + Vector3.up * 0.5f;
		} else {
			collectibleInstance.transform.position += Vector3.up*0.5f;
		}
		collectibleInstance.transform.localRotation = Quaternion.identity;
	}

	/// <summary>
	/// Returns the first obstacle in array order whose local z lies past gridPos, or null when
	/// there is none; it is the nearest only if obstacles are sorted by z.
	/// </summary>
	private ObstacleTemplate GetNearestObstacleGrid(LaneComponent lane, int gridPos) {
		if(lane.obstacles.Length == 0) return null;

		int id = -1;
		for(int i = 0; id == -1 && i < lane.obstacles.Length; i++) {
			if(lane.obstacles[i].transform.localPosition.z > gridPos) {
				id = i;
			}
		}
		if(id == -1) return null;

		// return nearest
		return lane.obstacles[id];
	}

	private int laneIdx = 0;
	/// <summary>
	/// Width in grids of each collectible spawn window that starts at a spawnPos entry.
	/// </summary>
	private const int SPAWN_COUNT = 5;

	public GameObject emptyLanePrefabs;

	public GameObject[] laneComponentEasyPrefabs;
	public GameObject[] laneComponentMediumPrefabs;
	public GameObject[] laneComponentPrefabs;
	public GameObject collectiblePrefab;
	public GameObject collectibleJumpPrefab;
	public GameObject collectibleSlidePrefab;

	/// <summary>
	/// The newest row, indexed left, middle, right; GenerateCurveLane fills it with nulls and turn
	/// lanes for a while.
	/// </summary>
	public LaneComponent[] currentLanes;
	/// <summary>
	/// Far halves of split lanes waiting for the next row, or null where a column must spawn fresh.
	/// </summary>
	public LaneComponent[] nextLanes;

	public bool generateCollectibles;
	/// <summary>
	/// Indexed by column first and then by prefab, as built by InitializeLanes.
	/// </summary>
	public GameObject[][] passableLanePrefabs;
	public GameObject[][] unPassableLanePrefabs;
	public EnvironmentGenerator environmentGenerator;
	/// <summary>
	/// The lane where the next row's collectible path starts; with null, GenerateCollectibles does
	/// nothing.
	/// </summary>
	public LaneComponent collectibleLane;
	public int collectibleGrid = 0;
	public LayerMask collectibleHitLayer;

	public bool isGenerateTurn;
	public LaneComponent leftTurnLane;
	public LaneComponent rightTurnLane;
	public GameObject curveSet;

	public float easyTimeSpan = 120;
	public float mediumTimeSpan = 60;
	public float unPassableChance = 50;
	/// <summary>
	/// Distance from the avatar to the middle current lane below which Update adds a row.
	/// </summary>
	public float minGenerateRange = 90;
	public bool generate = true;
	public int maxSpecialPerLane = 1;

	public int changeToSpawnSpecial = 50;
	public int generateTurnChance = 5;

	/// <summary>
	/// While true, GenerateLanes() builds empty rows without collectibles and Update adds no turns.
	/// </summary>
	public bool isForceEmpty = true;

	private int spawnNumSet = 0;

	private int[] spawnPos;

	public int specialLaneProb = 30;
	public bool isSpecialLane = false;
	public bool isSpecialTagging = false;
	public float aspirationSpecialTrigger = 0.8f;

	[System.Serializable]
	public class LaneSet {
		public GameObject[] lanes;
	}
	/// <summary>
	/// Each set's lanes array is one tutorial row, used as custom prefabs only when it holds
	/// exactly three.
	/// </summary>
	public LaneSet[] tutorialLanesSet;

	public GameObject[] tutorialObstacles;

	private bool isTutorial = false;
}
