/*
 * Spawns obstacles onto path points from pools built at Start: one list of copies per obstacle
 * prefab, keyed by name, plus fixed sets of 80 stars, 6 motorollers and 6 rokets. Lanes are
 * numbered 1 to 3 for left, middle and right, and per-lane arrays use trackIndex - 1.
 * GenerateFromScheme fills a whole row from the current scheme. Generate places at most one random
 * obstacle and defers some moving ones through per-lane countdowns. A copy returns to its pool
 * simply by becoming inactive.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObstacleGenerator : Singleton<ObstacleGenerator>
{
	public Obstacle[] obstaclePrefabs;
	public Obstacle[] moveObstaclePrefabs;
	public ObstacleScheme[] schemes;
	
	public Obstacle starPrefab;
		
	public Obstacle motorollerPrefab;
	public Obstacle roketPrefab;

	public float horizontalOffset = 1.0f;
	
	/// <summary>
	/// Per-lane countdown of stars to lay after a T_SPECIAL obstacle, decremented in
	/// OnCharacterOverPath.
	/// </summary>
	public int[] m_startCount = new int[3];
	
	[HideInInspector]
	public int trackId;
	
	/// <summary>
	/// The lane used last, so Generate can avoid repeating it; -1 means none.
	/// </summary>
	int previewRndTrack;
	
	/// <summary>
	/// Consecutive Generate calls that placed no obstacle.
	/// </summary>
	int notGenerateObstacleCount;
	
	ObstacleScheme m_currentSchemes;	
	
	List<Obstacle> m_moveObstacles = new List<Obstacle>();
	
	/// <summary>
	/// Per-lane delayed moving obstacle. A count of -1 means idle, and a positive count is the
	/// number of Generate calls left.
	/// </summary>
	ObstacleCreateInfo[] m_moveObstacleCreateInfo = new ObstacleCreateInfo[3];
	
	/// <summary>
	/// A copy counts as free when its GameObject is inactive.
	/// </summary>
	Dictionary<string, List<Obstacle> > m_obstaclePull = new Dictionary<string, List<Obstacle> >();
	
	GameObject[] m_stars = new GameObject[80];
	Obstacle[] m_motorollers = new Obstacle[6];
	Obstacle[] m_rokets = new Obstacle[6];

			
	public class ObstacleCreateInfo
	{
		public int trackIndex;
		public int count;
		public PathPoint pathPoint;
		public int obstacleIndex;
		
		public ObstacleCreateInfo()
		{			
			trackIndex = 0;
			count = -1;
			pathPoint = null;
		}
		
		public void CreateInit(int _obstacleIndex, int _count)
		{
			count = _count;
			obstacleIndex = _obstacleIndex;
		}
	}
	
	
	void Start()
	{
		previewRndTrack = -1;
		notGenerateObstacleCount = 0;
		
		m_moveObstacleCreateInfo[0] = new ObstacleCreateInfo();
		m_moveObstacleCreateInfo[1] = new ObstacleCreateInfo();
		m_moveObstacleCreateInfo[2] = new ObstacleCreateInfo();
		
		
		foreach(ObstacleScheme scheme in schemes)
		{
			scheme.Init();
		}
		
		// Each prefab gets the base count plus its addFillCount copies.
		FillPull(obstaclePrefabs, 7);
		FillPull(moveObstaclePrefabs, 8);
		
		for(int i = 0; i < m_stars.Length; ++i)
		{
			m_stars[i] = (GameObject)Instantiate(starPrefab.gameObject);
			m_stars[i].SetActive(false);
		}
					
		for(int i = 0; i < m_motorollers.Length; ++i)
		{
			m_motorollers[i] = ((GameObject)Instantiate(motorollerPrefab.gameObject)).GetComponent<Obstacle>();
			m_motorollers[i].gameObject.SetActive(false);
		}
		
		
		for(int i = 0;i < m_rokets.Length; ++i)
		{
			m_rokets[i] = ((GameObject)Instantiate(roketPrefab.gameObject)).GetComponent<Obstacle>();
			m_rokets[i].gameObject.SetActive(false);
		}
	}
	
	void FillPull(Obstacle[] prefabs, int count)
	{
		foreach(Obstacle o in prefabs)
		{
			List<Obstacle> prefab = new List<Obstacle>();
			
			// The bound i is reset after each copy to count plus that copy's addFillCount, so 7
			// plus 3 gives 10 copies. Two prefabs with the same name make Dictionary.Add throw.
			for(int i = count , k=0; k < i; ++k)
			{
				GameObject go = (GameObject)Instantiate(o.gameObject);
				
				Obstacle obstacle = go.GetComponent<Obstacle>();
				obstacle.gameObject.SetActive(false);
				
				prefab.Add(obstacle);
				
				i = count + obstacle.addFillCount;
			}
			
			m_obstaclePull.Add(o.name, prefab);
		}
	}
	
	public Obstacle GetObstacleFromPull(string name)
	{
		Obstacle _result = null;
		
		// An unknown name throws KeyNotFoundException; a list whose copies are all active yields
		// null.
		List<Obstacle> prefabs = m_obstaclePull[name];
		
		foreach(Obstacle o in prefabs)
		{
			if(!o.gameObject.activeSelf)
			{
				_result = o;
				break;
			}
		}
		
		return _result;
	}
	
	void Update()
	{
	}
	
	public void OnCharacterOverPath(PathPoint pathPoint)
	{
		for(int i = 0; i < m_startCount.Length; ++i)
		{
			if(m_startCount[i] > 0)
			{
				// For example, a specialCount of 6 gives counts 6, 5, 4, 3, 2 and 1. Stars appear
				// at 4 and 2, on lane i+1, because 6 is not below specialCount.
				if(m_startCount[i] % 2 == 0 && m_startCount[i] < starPrefab.specialCount)
				{
					ObstacleInit(starPrefab, pathPoint, i + 1);
				}
				
				m_startCount[i]--;
			}
		}
	}
	
	public void GenerateFromScheme(PathPoint pathPoint, ref Obstacle[] obstacles)
	{
		bool needNewScheme = false;
		
		if(m_currentSchemes == null)
		{
			needNewScheme = true;
		}
		else
		if(m_currentSchemes.IsEndScheme)
		{
			needNewScheme = true;
		}
		
		// A new scheme is drawn at random when none is set or the current one has ended, and
		// BeginInit restarts it.
		if(needNewScheme)
		{
			int rnd = Random.Range(0,schemes.Length);
			m_currentSchemes = schemes[rnd];
			m_currentSchemes.BeginInit();	
		}

		Obstacle o1 = m_currentSchemes.GetLeftObstacle();
		Obstacle o2 = m_currentSchemes.GetMiddleObstacle();
		Obstacle o3 = m_currentSchemes.GetRightObstacle();
		
		// Power-up slots never take pooled copies; each becomes a chance of a motoroller or roket
		// instead.
		if(o1 != null && o1.type == Obstacle.Type.T_POWERUP)
		{
			o1 = null;
			CreatePowerup(pathPoint, 1);
		}
		
		if(o2 != null && o2.type == Obstacle.Type.T_POWERUP)
		{
			o2 = null;
			CreatePowerup(pathPoint, 2);
		}
		
		if(o3 != null && o3.type == Obstacle.Type.T_POWERUP)
		{
			o3 = null;
			CreatePowerup(pathPoint, 3);
		}
		
		
		// obstacles must hold at least three slots; empty scheme slots give null.
		obstacles[0] = CreateObstacle(o1, pathPoint, 1);
		obstacles[1] = CreateObstacle(o2, pathPoint, 2);
		obstacles[2] = CreateObstacle(o3, pathPoint, 3);
		
		for(int i = 0; i < obstacles.Length; ++i)
		{
			// A special obstacle starts that lane's star countdown.
			if(obstacles[i] != null && obstacles[i].type == Obstacle.Type.T_SPECIAL)
			{
				m_startCount[i] = obstacles[i].specialCount;
			}
		}
		
		// Advances the scheme to its next row.
		m_currentSchemes.Increment();
	}
	
	public GameObject GetStar()
	{
		for(int i = 0; i < m_stars.Length; ++i)
		{
			if(!m_stars[i].activeSelf )
			{
				return m_stars[i];
			}
		}
		
		return null;
	}
	
	public Obstacle GetMotoroller()
	{
		for(int i = 0; i < m_motorollers.Length; ++i)
		{
			if(!m_motorollers[i].gameObject.activeSelf )
			{
				return m_motorollers[i];
			}
		}
		
		return null;
	}
	
	public Obstacle GetRoket()
	{
		for(int i = 0; i < m_rokets.Length; ++i)
		{
			if(!m_rokets[i].gameObject.activeSelf )
			{
				return m_rokets[i];
			}
		}
		
		return null;
	}

	
	
	Obstacle CreateObstacle(Obstacle prefab, PathPoint pathPoint, int trackIndex)
	{
		Obstacle _result = null;
		
		if(prefab != null)
		{
			_result = ObstacleInit(prefab, pathPoint, trackIndex);
		}
		
		return _result;
	}
	
	void CreatePowerup(PathPoint point, int trackIndex)
	{
		Obstacle power = null;
		
		// One chance in three of a power-up, then even odds between motoroller and roket. A set
		// with no free copy gives nothing.
		if(Random.Range(0,3) == 2)
		{
			int rnd = Random.Range(0,2);
			if(rnd == 0)
			{
				power = GetMotoroller();
			}
			else
			{
				power = GetRoket();
			}
		}
		
		if(power != null)
		{		
			power.gameObject.SetActive(true);		
			// isGetPull false makes ObstacleInit place this object itself instead of a pooled
			// copy.
			ObstacleInit(power, point, trackIndex, false);			
		}
	}
	
	public Obstacle Generate(PathPoint pathPoint)
	{
		// A disabled generator places nothing, deferred moving obstacles included.
		if(!enabled)
		{
			return null;
		}
		
		Obstacle _result = null;	
		
		int procent = Random.Range(2,4);
		// A notGenerateObstacleCount above 3 forces this branch.
		if(procent == 1 || notGenerateObstacleCount > 3)
		{
			if(pathPoint.isAllowObstacle)
			{
					int rnd = Random.Range(1,3);
					// Repeating the last lane shifts the obstacle one lane right, wrapping from 3
					// to 1.
					if(rnd == previewRndTrack)
					{
						if(rnd >= 3)
						{
							rnd = 1;
						}
						else
						{
							rnd += 1;
						}
					}
					trackId = rnd;

					if(pathPoint.IsAllowOnRowByIndex(rnd - 1))
					{ 
						notGenerateObstacleCount = 0;
						
						int rndStatic = Random.Range(0,2);
						
						bool isCreateStatic = true;
						
						rndStatic = 1;
						
						if(rndStatic == 1)
						{					
							_result = ObstacleInitFromArray(moveObstaclePrefabs, pathPoint, rnd, true);
							
							isCreateStatic = false;
						}
						
						if(isCreateStatic && m_moveObstacleCreateInfo[rnd-1].count < 0)
						{
							_result = ObstacleInitFromArray(obstaclePrefabs, pathPoint, rnd);
						}
					}		
			}
			else
			{
				// A point that forbids obstacles clears the remembered lane.
				previewRndTrack = -1;	
			}
		}
		else
		{
			notGenerateObstacleCount++;	
		}
		
		
		// A deferred moving obstacle that comes due here becomes the return value. Anything placed
		// above stays in the scene.
		Obstacle isAdditionalObstacle = UpdateCreateMoveObstacles(pathPoint);
		if(isAdditionalObstacle != null)
		{
			_result = isAdditionalObstacle;	
		}
		
		return _result;
	}
	
	public Obstacle UpdateCreateMoveObstacles(PathPoint pathPoint)
	{
		for(int i = 0; i < 3; ++i)
		{
			// For example, after CreateInit sets 30, the 30th call spawns the lane's moving
			// obstacle and resets the count to -1. The early return lets only one lane spawn per
			// call.
			if(m_moveObstacleCreateInfo[i].count>0)
			{
				m_moveObstacleCreateInfo[i].count --;
				
				if(m_moveObstacleCreateInfo[i].count == 0)
				{
					m_moveObstacleCreateInfo[i].count = -1;
					return ObstacleInitFromArray(moveObstaclePrefabs, pathPoint, i + 1, true);																				
				}
			}
		}
		
		return null;
	}
	
	public Obstacle ObstacleInitFromArray(Obstacle[] prefabs, PathPoint pathPoint, int trackIndex, bool isImmediatelyCreateMoveObstacle = false)
	{
		Obstacle _result = null;
		
		int obstacleIndex = Random.Range(0,prefabs.Length);
		
		// A moving prefab drawn without the immediate flag is not placed now; its lane waits 30
		// calls instead.
		if(prefabs[obstacleIndex].moveType != Obstacle.MoveType.MT_MOVE || isImmediatelyCreateMoveObstacle)
		{
			// The copy is taken from the pool; when every copy is active nothing is placed.
			_result = GetObstacleFromPull(prefabs[obstacleIndex].name);
			
			if(_result != null)
			{
			_result.gameObject.SetActive(true);
			_result.Speed = prefabs[obstacleIndex].speed;
			_result.transform.position = pathPoint.transform.position;				
			_result.transform.rotation = pathPoint.transform.rotation;
			
			// Recorded so that Generate steers the next obstacle to another lane.
			previewRndTrack = trackIndex;
			
			SetObstacleTrack(_result, trackIndex);
		
			if(_result.moveType == Obstacle.MoveType.MT_MOVE)
			{
				m_moveObstacles.Add(_result);	
			}
			else
			{
				pathPoint.obstacles.Add(_result);
			}
			}
		}
		else
		{
			m_moveObstacleCreateInfo[trackIndex - 1].CreateInit(obstacleIndex, 30);
		}
		
		return _result;
	}
	
	public Obstacle ObstacleInit(Obstacle obstaclePrefab, PathPoint pathPoint, int trackIndex, bool isGetPull = true)
	{
		Obstacle _result = null;
		
		// Pooled requests for T_POWERUP prefabs return null; power-ups arrive only with isGetPull
		// false.
		if(obstaclePrefab.type != Obstacle.Type.T_POWERUP || !isGetPull)
		{
		if(isGetPull)
		{		
			_result = GetObstacleFromPull(obstaclePrefab.name);
		}
		else
		{
			_result = obstaclePrefab;
		}
		
		if(_result != null)
		{			
			_result.gameObject.SetActive(true);	
			
			if(_result.model!=null && _result.model.renderer)
			_result.model.renderer.enabled=true;
				
				
			
			
			_result.transform.position = pathPoint.transform.position;				
			_result.transform.rotation = pathPoint.transform.rotation;
			
			_result.Speed = obstaclePrefab.speed;
		
			Singleton<PrizeManager>.Instance.GeneratePrize(_result);
			SetObstacleTrack(_result, trackIndex);
		
			// Moving obstacles are tracked for SetEnableMoveObstacles and FreeObstacle; static
			// ones are listed on their path point.
			if(_result.moveType == Obstacle.MoveType.MT_MOVE)
			{
				m_moveObstacles.Add(_result);	
			}
			else
			{
				pathPoint.obstacles.Add(_result);
			}
		}
		else
		{
			Debug.Log(obstaclePrefab.name);	
		}
		}
		return _result;
	}
	
	public void SetObstacleTrack(Obstacle obstacle, int trackIndex)
	{
		Transform model = null;
		Vector3 pos = Vector3.zero;
		
		// A lane shifts only the first child along local x, to -horizontalOffset, 0 or
		// +horizontalOffset. Any other index leaves the child in place but is still stored.
		switch(trackIndex)
		{
		case 1:
			model = obstacle.transform.GetChild(0);
			pos = model.localPosition;
			pos.x = -obstacle.horizontalOffset;
			model.localPosition = pos;
			break;
		case 2:
			model = obstacle.transform.GetChild(0);
			pos = model.localPosition;
			pos.x = 0.0f;
			model.localPosition = pos;
			break;
		case 3:
			model = obstacle.transform.GetChild(0);
			pos = model.localPosition;
			pos.x = obstacle.horizontalOffset;
			model.localPosition = pos;
			break;
		}
		
		obstacle.trackIndex = trackIndex;
	}
	
	/// <summary>
	/// The returned trailer stays inactive; Obstacle.Init activates it.
	/// </summary>
	public Obstacle GetTrailerObstacle(Obstacle obstacle)
	{
		Obstacle _result = null;
		
		if(obstacle.trailerPrefab != null)
		{
			// A trailer pool with no free copy gives no trailer.
			_result = GetObstacleFromPull(obstacle.trailerPrefab.name);	
			if(_result != null)
			{
			_result.Speed = obstacle.speed;
			SetObstacleTrack(_result, obstacle.trackIndex);
			}
		}
		
		return _result;
	}
	
	
	/// <summary>
	/// Deactivating returns the obstacle to its pool.
	/// </summary>
	public void FreeObstacle(Obstacle obstacle)
	{
		if(obstacle.moveType == Obstacle.MoveType.MT_MOVE)
		{
			m_moveObstacles.Remove(obstacle);	
		}
		
		obstacle.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// A disabled component gets no Update, so this freezes or resumes every tracked moving
	/// obstacle.
	/// </summary>
	public void SetEnableMoveObstacles(bool ostacleEnabled)
	{
		m_moveObstacles.ForEach(delegate(Obstacle o)
		{
			o.enabled = ostacleEnabled;	
		});
	}
	
	void OnGUI()
	{
	}


}
