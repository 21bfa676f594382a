/*
 * Builds the endless road as a chain of spline pieces: each new piece is placed at the end point
 * of the previous one and turned to face along that piece's last segment, and `list` keeps the
 * chain in play order with the piece being run at index 0. `LoadMaps` clones the configured arrays
 * once into pooled pieces, `Init` resets the chain to the origin, and `Generate` draws pooled
 * pieces from five per-level pools. A cycle of level, lap and set counters decides which pool and
 * set comes next. The challenge and stage routines instead make fresh copies in a fixed order and
 * choose a goal-line prefab by game mode. `DisablePassedMap` drops the finished head piece and
 * hides it a second later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Dreamteck.Splines;
using UnityEngine;

public class StageManager: MonoSingleton<StageManager>
{
	/// <summary>
	/// Which of the five level pools the next endless piece comes from; runs 1 to 5 and wraps to 1,
	/// starting a new lap.
	/// </summary>
	private int generateLevel = 1;
	/// <summary>
	/// Which group of arrays (`endless_1_*` or `endless_2_*`) refills the pools; alternates 1 and 2
	/// every two laps.
	/// </summary>
	private int curSet = 1;
	/// <summary>
	/// Lap counter within a set, 1 or 2; after the second lap the set flips and the pools are
	/// emptied.
	/// </summary>
	private int curLap = 1;
	/// <summary>
	/// Pieces currently in play, in road order; index 0 is the piece being run, the last entry
	/// equals `lastGenerateMap`.
	/// </summary>
	private List<SplineComputer> list = new List<SplineComputer>();
	/// <summary>
	/// Per-level draw pools holding pooled instances not yet handed out; each is refilled from the
	/// current set only once it is empty.
	/// </summary>
	private List<SplineComputer> mapList1 = new List<SplineComputer>();
	private List<SplineComputer> mapList2 = new List<SplineComputer>();
	private List<SplineComputer> mapList3 = new List<SplineComputer>();
	private List<SplineComputer> mapList4 = new List<SplineComputer>();
	private List<SplineComputer> mapList5 = new List<SplineComputer>();
	/// <summary>
	/// Random draw bag for test mode, refilled from `testMaps` whenever it runs empty.
	/// </summary>
	private List<SplineComputer> testMapList = new List<SplineComputer>();
	/// <summary>
	/// In-order queue of challenge prefabs, refilled with the full prefab array each time it
	/// empties.
	/// </summary>
	private List<SplineComputer> challengeMapList = new List<SplineComputer>();

	public DEVMODE devMode;
	public bool testMode;
	public SplineComputer origin;
	public SplineComputer originNormal;
	public SplineComputer originTest;

	//TEST
	public SplineComputer[] testMaps;

	public SplineComputer[] endless_gate1_1;
	public SplineComputer[] endless_gate1_2;
	public SplineComputer[] endless_gate1_3;
	public SplineComputer[] endless_gate1_4;
	public SplineComputer[] endless_gate1_5;
	public SplineComputer[] endless_gate2_1;
	public SplineComputer[] endless_gate2_2;
	public SplineComputer[] endless_gate2_3;
	public SplineComputer[] endless_gate2_4;

	public SplineComputer[] endless_coin1_1;
	public SplineComputer[] endless_coin1_2;
	public SplineComputer[] endless_coin1_3;
	public SplineComputer[] endless_coin1_4;
	public SplineComputer[] endless_coin1_5;

	public SplineComputer[] endless_coinmore1_1;
	public SplineComputer[] endless_coinmore1_2;

	/// <summary>
	/// Working arrays filled by `LoadMaps` from the serialized arrays above; after cloning they
	/// hold scene instances, not prefabs.
	/// </summary>
	SplineComputer[] endless_1_1;
	SplineComputer[] endless_1_2;
	SplineComputer[] endless_1_3;
	SplineComputer[] endless_1_4;
	SplineComputer[] endless_1_5;
	SplineComputer[] endless_2_1;
	SplineComputer[] endless_2_2;
	SplineComputer[] endless_2_3;
	SplineComputer[] endless_2_4;
	SplineComputer[] endless_2_5;
	public SplineComputer lastGenerateMap;
	/// <summary>
	/// Number of pieces placed since `Init`; the origin is not counted, so the first placed piece
	/// sees 0 and gets no goal line.
	/// </summary>
	private int generateCount;

	/// <summary>
	/// Index into `goalline` for endless pieces, cycling 0 to 3 and advancing each time
	/// `generateLevel` wraps.
	/// </summary>
	private int curGoalLine;
	public int guideArrowCount;
	public GameObject guideArrow;
	public GameObject[] goalline;

	public StageInfo[] stageModeList;

	public GameObject minimaps;
	public SplineComputer[] minimapList;

	public int challengeLastStage;
	public bool bChallengeClear;

	public Camera newMainUICamera;

	public GameObject crossPromo;
	public GameObject[] uiBtns;

	void Awake()
	{
		// Keeps the manager and its pooled child pieces alive across scene loads.
		DontDestroyOnLoad(this.transform.gameObject);

		// When the player cohort string matches this value, the animated origin variant replaces
		// the normal one before any run starts.
		if (DalmevanSauce.GetPlayerCohort() == "CHANGE_UI_SKIN")
		{
			SetOriginAnimation();
		}
	}

	/// <summary>
	/// `origin` is what `Init` puts at the head of `list`, so this must be called before `Init` to
	/// take effect for a run.
	/// </summary>
	public void SetOriginNormal()
	{
		origin = originNormal;
		origin.gameObject.SetActive(true);
		originTest.gameObject.SetActive(false);
	}

	public void SetOriginAnimation()
	{
		origin = originTest;
		originNormal.gameObject.SetActive(false);
		originTest.gameObject.SetActive(true);
	}

	//------------------------------------------------------------------------------
	public void LoadMaps()
	{
		dcUtil.Log("StageManager::LoadMaps");

		// Picks which serialized arrays back the two sets; outside test mode both sets point at
		// the same arrays, so sets 1 and 2 draw from identical content.
		if (devMode == DEVMODE.TESTMAP)
		{
			endless_1_1 = testMaps;
			endless_1_2 = testMaps;
			endless_1_3 = testMaps;
			endless_1_4 = testMaps;
			endless_1_5 = testMaps;
			endless_2_1 = testMaps;
			endless_2_2 = testMaps;
			endless_2_3 = testMaps;
			endless_2_4 = testMaps;
			endless_2_5 = testMaps;
		}
		else if (DalmevanSauce.GetPlayerCohort() == "COINS:Add more coins")
		{
			endless_1_1 = endless_coinmore1_1;
			endless_1_2 = endless_coinmore1_2;
			endless_1_3 = endless_coin1_3;
			endless_1_4 = endless_coin1_4;
			endless_1_5 = endless_coin1_5;
			endless_2_1 = endless_coinmore1_1;
			endless_2_2 = endless_coinmore1_2;
			endless_2_3 = endless_coin1_3;
			endless_2_4 = endless_coin1_4;
			endless_2_5 = endless_coin1_5;
		}
		else
		{
			endless_1_1 = endless_coin1_1;
			endless_1_2 = endless_coin1_2;
			endless_1_3 = endless_coin1_3;
			endless_1_4 = endless_coin1_4;
			endless_1_5 = endless_coin1_5;
			endless_2_1 = endless_coin1_1;
			endless_2_2 = endless_coin1_2;
			endless_2_3 = endless_coin1_3;
			endless_2_4 = endless_coin1_4;
			endless_2_5 = endless_coin1_5;
		}

		// The hash set holds each array reference once, so an array shared by several slots is
		// cloned a single time rather than once per slot, which would replace clones with clones
		// of clones.
		HashSet<SplineComputer[]> mapSets = new HashSet<SplineComputer[]>();
		mapSets.Add(endless_1_1);
		mapSets.Add(endless_1_2);
		mapSets.Add(endless_1_3);
		mapSets.Add(endless_1_4);
		mapSets.Add(endless_1_5);
		mapSets.Add(endless_2_1);
		mapSets.Add(endless_2_2);
		mapSets.Add(endless_2_3);
		mapSets.Add(endless_2_4);
		mapSets.Add(endless_1_5);

		foreach (SplineComputer[] mapSet in mapSets)
		{
			for (int i = 0; i < mapSet.Length; i++)
			{
				// Each element is overwritten in place with its clone parented under this object,
				// so the arrays now hold pooled instances; calling `LoadMaps` again would clone
				// those instances a second time.
				SplineComputer clone = Instantiate(mapSet[i], this.transform, false);
				mapSet[i] = clone;

				if(mapSet[i].GetComponent<Map>())
				{
					// `minimapId` is 1-based: an id of 1 picks `minimapList[0]`.
					mapSet[i].GetComponent<Map>().minimap = minimapList[mapSet[i].GetComponent<Map>().minimapId - 1];
				}
			}
		}
	}

	//------------------------------------------------------------------------------
	public void InitMaps()
	{
		// Every pooled piece is released and hidden, and every copied piece (challenge and test
		// pieces) destroyed, so a new run starts with nothing visible but the origin.
		SplineComputer[][] mapSets = new[] { endless_1_1, endless_1_2, endless_1_3, endless_1_4, endless_1_5, endless_2_1 , endless_2_2, endless_2_3, endless_2_4, endless_2_5};
		// Requires `LoadMaps` to have run, since every working array is dereferenced here.
		for (int j = 0; j < mapSets.Length; j++)
		{
			for (int i = 0; i < mapSets[j].Length; i++)
			{
				if (mapSets[j][i].GetComponent<Map>())
				{
					mapSets[j][i].GetComponent<Map>().ReleaseTemp();
				}
				mapSets[j][i].gameObject.SetActive(false);
			}
		}
		foreach (SplineComputer map in list)
		{
			// A piece found in none of the pooled arrays and not the origin is a copy made by a
			// challenge or test routine, so it is destroyed rather than hidden.
			if (map != null && map != origin && Array.TrueForAll(mapSets, set => Array.IndexOf(set, map) < 0))
			{
				if (map.GetComponent<Map>())
				{
					map.GetComponent<Map>().ReleaseTemp();
				}
				Destroy(map.gameObject);
			}
		}

		list.Clear();
		mapList1.Clear();
		mapList2.Clear();
		mapList3.Clear();
		mapList4.Clear();
		mapList5.Clear();
		challengeMapList.Clear();
	}
	//------------------------------------------------------------------------------
	public void Init()
	{
		dcUtil.Log("StageManager::Start");
		// Stops any generation or delayed hide still pending from a previous run before the pieces
		// are reset.
		StopAllCoroutines();

		InitMaps();

		this.generateLevel = 1;
		this.generateCount = 0;
		this.curSet = 1;
		this.curLap = 1;
		this.curGoalLine = 0;

		// The guide arrow count is only set here, in level mode, while the stored `ShowGuideArrow`
		// value is 3 or less; otherwise it keeps whatever value it had.
		if (GameLogic.gameMode == GameMode.LEVEL && PlayerPrefs.GetInt("ShowGuideArrow", 0) <= 3)
		{
			this.guideArrowCount = 2;
		}


		// The origin becomes the anchor the first generated piece attaches to.
		this.lastGenerateMap = origin;

		list.Clear();
		list.Add(origin);

		if (DalmevanSauce.GetPlayerCohort() == "CHANGE_ROAD_SKIN(FIX_ORDER)")
		{
			RoadManager.Instance.ResetNextRoad();
		}
		
		origin.GetComponent<Map>().UpdateMaterial(false);

		// Empties then refills the pools, so they start from set 1 (curSet was just reset) rather
		// than leftovers of the last run.
		ClearMaplist();
		RefillMaplist();
	}

	//------------------------------------------------------------------------------
	public void Generate(int count, float delay = 0)
	{
		// Generates only while at most two pieces are in play; with origin plus one piece (count
		// 2) it runs, with three it does nothing, which limits how far ahead the road is built.
		if (list.Count <= 2)
		{
			StartCoroutine(GenerateMap(count, delay));
		}
	}

	//------------------------------------------------------------------------------
	IEnumerator GenerateMap(int count, float delay)
	{
		if (lastGenerateMap == null)
		{
			dcUtil.Log("lastGenerateMap is null");
		}

		if (delay > 0)
		{
			yield return new WaitForSeconds(delay);
		}

		// A null prefab skips the placement but still counts toward `count`, so fewer pieces than
		// requested may be added.
		for (int i = 0; i < count; i++)
		{
			dcUtil.Log("GenerateMap!");
			SplineComputer prefab = null;
			if (testMode)
			{
				prefab = GetTestPrefab();
			}
			else
			{
				prefab = GetPrefab();
			}

			if (prefab == null)
			{
				continue;
			}

			GenerateMapEndlessTransitionJump(prefab);
			// Each piece is placed one at a time with a short wait between them rather than all in
			// one frame.
			yield return new WaitForSeconds(0.001f);
		}
	}

	//------------------------------------------------------------------------------
	void GenerateMapEndless(SplineComputer prefab)
	{
		SplineComputer map = null;
		if (testMode)
		{
			map = Instantiate(prefab);
		}
		else
		{
			// Outside test mode the "prefab" is already a pooled instance from `LoadMaps`, so it
			// is moved and reused rather than copied.
			map = prefab;
		}
		map.gameObject.SetActive(true);

		// Needs at least two points on the previous spline; the new piece starts at its last point
		// facing along the last segment, e.g. points (0,0,8) and (0,0,10) give position (0,0,10)
		// facing +Z.
		SplinePoint last = lastGenerateMap.GetPoint(lastGenerateMap.pointCount - 1);
		SplinePoint secondLast = lastGenerateMap.GetPoint(lastGenerateMap.pointCount - 2);
		map.transform.position = last.position;
		Vector3 direction = (last.position - secondLast.position).normalized;
		map.transform.rotation = Quaternion.LookRotation(direction);

		Map curMap = map.GetComponent<Map>();
		if (curMap != null)
		{
			if (!testMode)
			{
				curMap.Init();
			}

			if (generateCount > 0)
			{
				GameObject goal = Instantiate(goalline[curGoalLine], map.transform);
				if (goal)
				{
					curMap.goalLine = goal;

					// `Vector3.back * -100` is (0,0,100) in world space; one second later
					// `SetPercent(0)` snaps the goal line to the start of this piece.
					goal.transform.position = Vector3.back * -100;
					goal.GetComponent<SplinePositioner>().computer = map;
					goal.GetComponent<GoalLine>().SetMaterial(curMap.line);

					DOTween.Sequence().AppendInterval(1.0f).AppendCallback(() => {
						goal.GetComponent<SplinePositioner>().SetPercent(0.0);
					});
				}
			}
		}

		// Ten pieces make one set (5 levels × 2 laps): piece 5 wraps level to 1 and starts lap 2,
		// piece 10 also resets lap to 1, flips the set and clears the pools so the next
		// `GetPrefab` refills from the other set.
		this.generateLevel++;
		if (this.generateLevel > 5)
		{
			this.generateLevel = 1;
			this.curLap++;
			if (this.curLap > 2)
			{
				this.curLap = 1;

				this.curSet++;
				if (this.curSet > 2)
				{
					this.curSet = 1;
				}

				ClearMaplist();
			}

			// The goal-line prefab changes every five pieces: indexes 0, 1, 2, 3, then back to 0.
			this.curGoalLine++;
			if (curGoalLine > 3)
			{
				curGoalLine = 0;
			}
		}

		this.generateCount++;
		list.Add(map);
		this.lastGenerateMap = map;
	}


	void GenerateMapEndlessTransitionJump(SplineComputer prefab)
	{
		SplineComputer map = null;
		if (testMode)
		{
			map = Instantiate(prefab);
		}
		else
		{
			map = prefab;
		}
		map.gameObject.SetActive(true);

		SplinePoint last = lastGenerateMap.GetPoint(lastGenerateMap.pointCount - 1);
		SplinePoint secondLast = lastGenerateMap.GetPoint(lastGenerateMap.pointCount - 2);
		map.transform.position = last.position;
		Vector3 direction = (last.position - secondLast.position).normalized;
		map.transform.rotation = Quaternion.LookRotation(direction);

		// Every piece after the first is pushed 100 units ahead along the travel direction and 10
		// units down, leaving a gap and a drop that the ball must jump from the previous piece's
		// end.
		if (generateCount > 0)
		{
			map.transform.position += direction * 100;
			map.transform.position += Vector3.down * 10f;
		}
		
		// `Init` and the jump object wait 0.5 s, while the counters, `list` and `lastGenerateMap`
		// below are updated at once, so a following piece can be placed before this one is
		// initialised.
		DOTween.Sequence().AppendInterval(0.5f).AppendCallback(() => {
			Map curMap = map.GetComponent<Map>();
			if (curMap != null)
			{
				if (!testMode)
				{
					curMap.Init();
				}

				if (curMap.levelJumpPrefab != null)
				{
					GameObject goal = Instantiate(curMap.levelJumpPrefab, map.transform);
					if (goal)
					{
						curMap.goalLine = goal;
						// Roads 2.5 wide or more get a jump object stretched to 1.3 on its local X
						// axis.
						if (curMap.roadWidth >= 2.5f)
						{
							goal.transform.localScale = new Vector3(1.3f, 1.0f, 1.0f);
						}
						goal.GetComponent<SplinePositioner>().computer = map;
						// Percent 1 puts the jump object at the end of this piece's spline.
						goal.GetComponent<SplinePositioner>().SetPercent(1f);
					}
				}
			}
		});


		this.generateLevel++;
		if (this.generateLevel > 5)
		{
			this.generateLevel = 1;
			this.curLap++;
			if (this.curLap > 2)
			{
				this.curLap = 1;

				this.curSet++;
				if (this.curSet > 2)
				{
					this.curSet = 1;
				}

				ClearMaplist();
			}

			this.curGoalLine++;
			if (curGoalLine > 3)
			{
				curGoalLine = 0;
			}
		}

		this.generateCount++;
		list.Add(map);
		this.lastGenerateMap = map;
	}

	/// <summary>
	/// Always makes a new copy and leaves the level, lap and set counters alone, so endless pool
	/// order is not advanced; endless pieces use `curGoalLine`, this one always uses `goalline[0]`.
	/// </summary>
	public void GenerateChallengeMap(SplineComputer prefab)
	{
		SplineComputer map = null;
		map = Instantiate(prefab);
		map.gameObject.SetActive(true);

		dcUtil.Log(lastGenerateMap.name);

		SplinePoint last = lastGenerateMap.GetPoint(lastGenerateMap.pointCount - 1);
		SplinePoint secondLast = lastGenerateMap.GetPoint(lastGenerateMap.pointCount - 2);
		map.transform.position = last.position;
		Vector3 direction = (last.position - secondLast.position).normalized;
		map.transform.rotation = Quaternion.LookRotation(direction);

		Map curMap = map.GetComponent<Map>();
		if (curMap != null)
		{
			curMap.Init();

			if (generateCount > 0)
			{
				GameObject goal = Instantiate(goalline[0], map.transform);
				if (goal)
				{
					curMap.goalLine = goal;

					goal.transform.position = Vector3.back * -100;
					goal.GetComponent<SplinePositioner>().computer = map;
					goal.GetComponent<GoalLine>().SetMaterial(curMap.line);

					DOTween.Sequence().AppendInterval(1.0f).AppendCallback(() => {
						goal.GetComponent<SplinePositioner>().SetPercent(0.0);
					});
				}
			}
		}

		this.generateCount++;
		list.Add(map);
		this.lastGenerateMap = map;
	}

	public void GenerateChallengeMap(SplineComputer[] prefabs, int count, Action callback = null)
	{
		dcUtil.Log(string.Format("GenerateChallengeMap - prefabs:{0}, count:{1}", prefabs.Length, count));
		// Pieces are added one physics step apart; `callback` runs only after all `count` pieces
		// are placed.
		StartCoroutine(GenerateChallengeMapRoutine(prefabs, count, callback));
	}

	IEnumerator GenerateChallengeMapRoutine(SplineComputer[] prefabs, int count, Action callback)
	{
		dcUtil.Log("GenerateChallengeMapRoutine");

		for (int i = 0; i < count; i++)
		{
			SplineComputer map = null;

			// Prefabs are queued in array order and the queue is refilled when it empties, so
			// `count` larger than the array wraps: 3 prefabs and a count of 5 give A, B, C, A, B.
			// The queue persists between calls until `InitMaps` clears it.
			if (challengeMapList.Count == 0)
			{
				for (var j = 0; j < prefabs.Length; j++)
				{
					challengeMapList.Add(prefabs[j]);
				}
			}

			// 順番通りに
			SplineComputer prefab = challengeMapList[0];
			challengeMapList.RemoveAt(0);

			map = Instantiate(prefab);
			map.gameObject.SetActive(true);

			dcUtil.Log(lastGenerateMap.name);

			SplinePoint last = lastGenerateMap.GetPoint(lastGenerateMap.pointCount - 1);
			SplinePoint secondLast = lastGenerateMap.GetPoint(lastGenerateMap.pointCount - 2);
			map.transform.position = last.position;
			Vector3 direction = (last.position - secondLast.position).normalized;
			map.transform.rotation = Quaternion.LookRotation(direction);

			Map curMap = map.GetComponent<Map>();
			if (curMap != null)
			{
				curMap.Init();

				if (generateCount > 0)
				{
					// Goal-line choice: default index 3; speed mode uses 4 when `generateCount`
					// equals the speed target; race uses 4 only when `generateCount` equals the
					// stage list length and no goal line otherwise; two-track likewise against the
					// prefab count; word mode always uses 1. Later checks override earlier ones.
					int goallineIdx = 3;
					if (GameLogic.gameMode == GameMode.SPEED && MonoSingleton<SpeedManager>.Instance.curInfo.value == generateCount)
					{
						goallineIdx = 4;
					}
					if (GameLogic.gameMode == GameMode.RACE)
					{
						if (MonoSingleton<RaceManager>.Instance.GetStageListLength() == generateCount)
						{
							goallineIdx = 4;
						}
						else
						{
							goallineIdx = -1;
						}
					}
					if (GameLogic.gameMode == GameMode.TWOTRACK)
					{
						// With 3 prefabs, the pieces made at counts 1 and 2 get no goal line and
						// the one made at count 3 gets index 4; the piece at count 0 never gets
						// one.
						if (prefabs.Length == generateCount)
						{
							goallineIdx = 4;
						}
						else
						{
							goallineIdx = -1;
						}
					}
					if (GameLogic.gameMode == GameMode.WORD)
					{
						goallineIdx = 1;
					}

					if (goallineIdx >= 0)
					{
						GameObject goal = Instantiate(goalline[goallineIdx], map.transform);
						if (goal)
						{
							curMap.goalLine = goal;

							goal.transform.position = Vector3.back * -100;
							if (GameLogic.gameMode == GameMode.RACE)
							{
								goal.transform.localScale = Vector3.one* 1.5f;
							}

							goal.GetComponent<SplinePositioner>().computer = map;
							goal.GetComponent<GoalLine>().SetMaterial(curMap.line);

							DOTween.Sequence().AppendInterval(1.0f).AppendCallback(() => {
								goal.GetComponent<SplinePositioner>().SetPercent(0.0);
							});
						}
					}
				}
			}

			generateCount++;
			list.Add(map);
			lastGenerateMap = map;

			// Waits one fixed update before placing the next piece.
			yield return new WaitForFixedUpdate();
		}

		if (callback != null)
		{
			callback();
		}
	}

	/// <summary>
	/// Same placement and goal-line rules as the coroutine, but all pieces are made in the calling
	/// frame, stage mode is treated like two-track, and the goal line is snapped to the start at
	/// once instead of after one second.
	/// </summary>
	public void GenerateChallengeMapImmediately(SplineComputer[] prefabs, int count)
	{
		dcUtil.Log("GenerateChallengeMapImmediately");

		for (int i = 0; i < count; i++)
		{
			SplineComputer map = null;

			if (challengeMapList.Count == 0)
			{
				for (var j = 0; j < prefabs.Length; j++)
				{
					challengeMapList.Add(prefabs[j]);
				}
			}

			// 順番通りに
			SplineComputer prefab = challengeMapList[0];
			challengeMapList.RemoveAt(0);

			map = Instantiate(prefab);
			map.gameObject.SetActive(true);

			dcUtil.Log(lastGenerateMap.name);

			SplinePoint last = lastGenerateMap.GetPoint(lastGenerateMap.pointCount - 1);
			SplinePoint secondLast = lastGenerateMap.GetPoint(lastGenerateMap.pointCount - 2);
			map.transform.position = last.position;
			Vector3 direction = (last.position - secondLast.position).normalized;
			map.transform.rotation = Quaternion.LookRotation(direction);

			// 直後に location と bounds を更新されたいため
			map.RebuildImmediate();

			Map curMap = map.GetComponent<Map>();
			if (curMap != null)
			{
				curMap.Init();

				if (generateCount > 0)
				{
					int goallineIdx = 3;
					if (GameLogic.gameMode == GameMode.SPEED && MonoSingleton<SpeedManager>.Instance.curInfo.value == generateCount)
					{
						goallineIdx = 4;
					}
					if (GameLogic.gameMode == GameMode.RACE)
					{
						if (MonoSingleton<RaceManager>.Instance.GetStageListLength() == generateCount)
						{
							goallineIdx = 4;
						}
						else
						{
							goallineIdx = -1;
						}
					}
					if (GameLogic.gameMode == GameMode.TWOTRACK || GameLogic.gameMode == GameMode.STAGEMODE)
					{
						if (prefabs.Length == generateCount)
						{
							goallineIdx = 4;
						}
						else
						{
							goallineIdx = -1;
						}
					}
					if (GameLogic.gameMode == GameMode.WORD)
					{
						goallineIdx = 1;
					}

					if (goallineIdx >= 0)
					{
						GameObject goal = Instantiate(goalline[goallineIdx], map.transform);
						if (goal)
						{
							curMap.goalLine = goal;
							goal.transform.position = Vector3.back * -100;
							if (GameLogic.gameMode == GameMode.RACE)
							{
								goal.transform.localScale = Vector3.one * 1.5f;
							}
							goal.GetComponent<SplinePositioner>().computer = map;
							goal.GetComponent<GoalLine>().SetMaterial(curMap.line);
							goal.GetComponent<SplinePositioner>().SetPercent(0.0);
						}
					}
				}
			}

			generateCount++;
			list.Add(map);
			lastGenerateMap = map;
		}
	}

	/// <summary>
	/// Adds one closing piece; in race, two-track and stage mode it always gets index 4 with no
	/// count check, unlike the challenge routines.
	/// </summary>
	public void GenerateStageEndImmediately(SplineComputer prefab)
	{
		dcUtil.Log("GenerateMapImmediately");

		SplineComputer map = null;

		map = Instantiate(prefab);
		map.gameObject.SetActive(true);

		dcUtil.Log(lastGenerateMap.name);

		SplinePoint last = lastGenerateMap.GetPoint(lastGenerateMap.pointCount - 1);
		SplinePoint secondLast = lastGenerateMap.GetPoint(lastGenerateMap.pointCount - 2);
		map.transform.position = last.position;
		Vector3 direction = (last.position - secondLast.position).normalized;
		map.transform.rotation = Quaternion.LookRotation(direction);

		// 直後に location と bounds を更新されたいため
		map.RebuildImmediate();

		Map curMap = map.GetComponent<Map>();
		if (curMap != null)
		{
			curMap.Init();

			if (generateCount > 0)
			{
				int goallineIdx = 3;
				if (GameLogic.gameMode == GameMode.SPEED && MonoSingleton<SpeedManager>.Instance.curInfo.value == generateCount)
				{
					goallineIdx = 4;
				}
				if (GameLogic.gameMode == GameMode.RACE)
				{
					goallineIdx = 4;
				}
				if (GameLogic.gameMode == GameMode.TWOTRACK || GameLogic.gameMode == GameMode.STAGEMODE)
				{
					goallineIdx = 4;
				}
				if (GameLogic.gameMode == GameMode.WORD)
				{
					goallineIdx = 1;
				}

				if (goallineIdx >= 0)
				{
					GameObject goal = Instantiate(goalline[goallineIdx], map.transform);
					if (goal)
					{
						curMap.goalLine = goal;

						goal.transform.position = Vector3.back * -100;
						if (GameLogic.gameMode == GameMode.RACE)
						{
							goal.transform.localScale = Vector3.one * 1.5f;
						}
						goal.GetComponent<SplinePositioner>().computer = map;
						goal.GetComponent<GoalLine>().SetMaterial(curMap.line);
						goal.GetComponent<SplinePositioner>().SetPercent(0.0);
					}
				}
			}
		}

		generateCount++;
		list.Add(map);
		lastGenerateMap = map;
	}

	//------------------------------------------------------------------------------
	public void ChangeOriginSize()
	{
		// `list[1]` is the piece right after the head; with fewer than two entries there is
		// nothing to copy from.
		if (list.Count < 2)
		{
			return;
		}

		if (origin != null && list[1] != null && origin.GetComponent<PathGenerator>() != null && list[1].GetComponent<PathGenerator>() != null)
		{
			origin.GetComponent<PathGenerator>().size = list[1].GetComponent<PathGenerator>().size;
		}
	}

	//------------------------------------------------------------------------------
	SplineComputer GetTestPrefab()
	{
		// Draws without replacement, so each test map is used once before any repeats; the bag
		// refills only when fully drained.
		if (testMapList.Count == 0)
		{
			for (var i = 0; i < testMaps.Length; i++)
			{
				testMapList.Add(testMaps[i]);
			}
		}
		var idx = UnityEngine.Random.Range(0, testMapList.Count);
		SplineComputer prefab = testMapList[idx];
		testMapList.RemoveAt(idx);
		return prefab;
	}

	//------------------------------------------------------------------------------
	SplineComputer GetPrefab()
	{
		List<SplineComputer> pool = null;
		// Level 1 and any out-of-range level fall to the first pool.
		switch (generateLevel)
		{
			case 2:
				pool = mapList2;
				break;
			case 3:
				pool = mapList3;
				break;
			case 4:
				pool = mapList4;
				break;
			case 5:
				pool = mapList5;
				break;
			default:
				pool = mapList1;
				break;
		}

		// Refills only pools that are empty, so the pool chosen above is never empty when indexed
		// unless its source array is empty, in which case Random.Range returns 0 and indexing
		// throws.
		RefillMaplist();

		// Removing the drawn entry means a pooled instance is not handed out again until its pool
		// has been emptied and refilled, or cleared at a set change.
		var idx = UnityEngine.Random.Range(0, pool.Count);
		SplineComputer prefab = pool[idx];
		pool.RemoveAt(idx);
		return prefab;
	}

	void ClearMaplist()
	{
		mapList1.Clear();
		mapList2.Clear();
		mapList3.Clear();
		mapList4.Clear();
		mapList5.Clear();
	}

	void RefillMaplist()
	{
		// Slot k of each group feeds `mapList{k+1}`, e.g. `endless_2_3` feeds `mapList3` while
		// `curSet` is 2.
		SplineComputer[][] endless_1 = new[] { endless_1_1, endless_1_2, endless_1_3, endless_1_4, endless_1_5 };
		SplineComputer[][] endless_2 = new[] { endless_2_1, endless_2_2, endless_2_3, endless_2_4, endless_2_5 };

		List<SplineComputer>[] sortedmap = new[] { mapList1, mapList2, mapList3, mapList4, mapList5 };

		// Any `curSet` other than 1 or 2 falls back to set 1.
		SplineComputer[][] maplist = endless_1;
		switch (this.curSet)
		{
			case 1:
				maplist = endless_1;
				break;
			case 2:
				maplist = endless_2;
				break;

		}

		for (int k = 0; k < 5; k++)
		{
			if (sortedmap[k].Count == 0)
			{
				for (int i = 0; i < maplist[k].Length; i++)
				{
					sortedmap[k].Add(maplist[k][i]);
				}
			}
		}
	}

	//------------------------------------------------------------------------------
	public SplineComputer GetNextMap()
	{
		// Drops the current head and returns the new one, so it needs at least two entries in
		// `list` or the index throws.
		DisablePassedMap();
		return list[0];
	}

	/// <summary>
	/// Returns the piece `level` places ahead of the head, or null when the chain is not that long
	/// yet.
	/// </summary>
	public SplineComputer GetNextMap(int level)
	{
		if (!IsExistNextMap(level))
		{
			return null;
		}
		return list[level];
	}

	public bool IsExistNextMap(int index)
	{
		if (list.Count <= index)
		{
			return false;
		}
		return true;
	}

	//------------------------------------------------------------------------------
	public void DisablePassedMap()
	{
		SplineComputer map = list[0];
		// Removed from `list` at once so lookups see the next piece, while the hide waits in the
		// coroutine below.
		this.list.RemoveAt(0);

		StartCoroutine(OnDisablePassedMap(map));
	}

	//------------------------------------------------------------------------------
	IEnumerator OnDisablePassedMap(SplineComputer map)
	{
		// The passed piece stays visible for one second before its temporary objects are released
		// and it is deactivated.
		yield return new WaitForSeconds(1.0f);
		Map mapScript = map.GetComponent<Map>();
		if (mapScript != null)
		{
			mapScript.ReleaseTemp();
		}
		map.gameObject.SetActive(false);
	}

	//------------------------------------------------------------------------------

	public void ApplyRoadMaterial()
	{
		if (origin && origin.GetComponent<Map>())
		{
			origin.GetComponent<Map>().UpdateMaterial(false);
		}

		// Only pooled pieces that are currently active are updated, along with the origin; copies
		// made by the challenge routines are not in these arrays.
		SplineComputer[][] mapSets = new[] { endless_1_1, endless_1_2, endless_1_3, endless_1_4, endless_1_5, endless_2_1, endless_2_2, endless_2_3, endless_2_4, endless_2_5 };
		for (int j = 0; j < mapSets.Length; j++)
		{
			for (int i = 0; i < mapSets[j].Length; i++)
			{
				if (mapSets[j][i].gameObject.activeSelf && mapSets[j][i].GetComponent<Map>())
				{
					mapSets[j][i].GetComponent<Map>().UpdateMaterial(false);
				}
			}
		}
	}

	public void InitMinimap()
	{
		// Uses the piece after the head; assumes it has a `Map` component.
		if (list.Count >= 2)
		{
			list[1].GetComponent<Map>().SetMiniMap();
		}
	}

	public void PushMinimap(GameObject minimap)
	{
		minimap.transform.SetParent(minimaps.transform);
	}

	public void ChangeCityColor(string colorName)
	{
		// Every piece in `list` must carry a `Map`; pieces without a city object are skipped, and
		// a colour name not listed leaves the material unchanged.
		foreach (var current in list)
		{
			if (current.GetComponent<Map>().city == null) continue;

			var mr = current.GetComponent<Map>().city.GetComponent<MeshRenderer>();

			switch (colorName)
			{
				case "Red":
                    mr.material = MonoSingleton<SkinManager>.Instance.curSkinInfo.city_mat1;
					break;
				// Yellow takes `city_mat3` and Green `city_mat2`, so material numbers do not
				// follow the case order.
				case "Yellow":
                    mr.material = MonoSingleton<SkinManager>.Instance.curSkinInfo.city_mat3;
					break;
				case "Green":
                    mr.material = MonoSingleton<SkinManager>.Instance.curSkinInfo.city_mat2;
					break;
				case "Purple":
                    mr.material = MonoSingleton<SkinManager>.Instance.curSkinInfo.city_mat4;
					break;
			}
		}
	}

	//------------------------------------------------------------------------------
	public void ShowMapsList()
	{
		// Only pieces in the current chain are affected; pooled pieces not in `list` keep their
		// state.
		for (int i = 0; i < list.Count; i++)
		{
			list[i].gameObject.SetActive(true);
		}
	}

	//------------------------------------------------------------------------------
	public void HideMapsList()
	{
		for (int i = 0; i < list.Count; i++)
		{
			list[i].gameObject.SetActive(false);
		}
	}

	public void OnClickChallengeBtn()
	{
		dcUtil.Log("OnClickChallengeBtn");
		MonoSingleton<UI>.Instance.ready.OnChallenges();
	}

	public void OnClickShopBtn()
	{
		dcUtil.Log("OnClickShopBtn");
		MonoSingleton<UI>.Instance.ready.OnShop();
	}

	public void OnClickSkinBtn()
	{
		dcUtil.Log("OnClickSkinBtn");
		MonoSingleton<UI>.Instance.ready.OnBalls();
	}

	public void ShowCrossPromoAndUIBtns()
	{
		// Shows the cross-promo object together with every UI button; hiding mirrors this.
		this.crossPromo.SetActive(true);
		for (int i = 0; i < uiBtns.Length; i++)
		{
			uiBtns[i].SetActive(true);
		}
	}

	public void HideCrossPromoAndUIBtns()
	{
		this.crossPromo.SetActive(false);
		for (int i = 0; i < uiBtns.Length; i++)
		{
			uiBtns[i].SetActive(false);
		}
	}
}
