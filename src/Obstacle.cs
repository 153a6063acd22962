/*
 * Drives one obstacle on the track. Static obstacles stay where ObstacleGenerator put them. Moving
 * obstacles are walked from the end of a path list toward its start by a RunPathController, whose
 * segment-end event reaches OnOverPath. Each Update hides or destroys the obstacle once its
 * current_pos falls five below the character's currentPathPoint. A moving obstacle with a
 * trailerPrefab asks the generator for a trailer 1.25 seconds after Init.
 */
using UnityEngine;
using System.Collections;

public class Obstacle : MonoBehaviour 
{
	public enum MoveType
	{
		MT_STATIC,
		MT_MOVE,
	}
	
	public enum Type
	{
		T_UP,
		T_DOWN,
		T_UPDOWN,
		T_FULL,
		T_CAN_RUNUP,
		T_SPECIAL,
		T_POWERUP,
		T_CHECKPOINT,
	}
	
	public MoveType moveType;
	public Type type;
	public GameObject model;
	public float rndSpeed;
	public Obstacle trailerPrefab;
	public float speed;
	public int addFillCount;
	public float horizontalOffset = 1.0f;
	
	public bool blockTraffic = true;
	
	public GameObject pivotForPrize;
	public int specialCount;
	public GameObject effectPrefab;
	
	[HideInInspector]
	public int trailerPathCount;
	
	[HideInInspector]
	public int trackIndex;
	
	[HideInInspector]
	public PathPoint pathPoint;
	
	
	/// <summary>
	/// Copied from current_pos on every Update.
	/// </summary>
	public float current_position;
	
	public float current_pos{get;set;}
	
	public bool Delete;
	
	
	/// <summary>
	/// True whenever a RunPathController is attached, whatever moveType says.
	/// </summary>
	public bool IsMove
	{
		get 
		{
			if(m_runPathController != null)
			{
				return true;	
			}
			return false;			
		}
	}
	
	/// <summary>
	/// The getter needs a RunPathController; the setter does nothing without one.
	/// </summary>
	public float Speed
	{
		get
		{
			return m_runPathController.speed;
		}
		
		set
		{
			if(m_runPathController != null)
			{
				m_runPathController.speed = value;
			}
		}
	}
	
	Transform cachedTransform;
	
	public new Transform transform
	{
		get
		{
			if(cachedTransform == null)
			{
				cachedTransform = base.transform;
			}
			return cachedTransform;
		}
	}
	
	Vector3 tempRot;
	
	
	public GameObject[] fireworks;
	
	Transform[] m_paths;
	int m_pathIndex;
	
	RunPathController m_runPathController;
	
	bool m_isPassedCharacter;

	float m_previewDistanceToCharacter;
	
	Obstacle m_trailerObstacle;
	
	void Awake()
	{
		m_runPathController = GetComponent<RunPathController>();	
		if(m_runPathController!=null)
		m_runPathController.eventOnOverPath += OnOverPath;
		
		if(moveType == MoveType.MT_MOVE)
		{
			Speed = speed;
			
		
		}
		
		current_pos = 0;
	}
	Character olen;
	/// <summary>
	/// Update compares against the Character found here by scene object name.
	/// </summary>
	void Start()
	{
	 olen = GameObject.Find("Desher").GetComponent<Character>();
	}

	// Update is called once per frame
	void Update ()
	{
		if(moveType == MoveType.MT_MOVE)
		{
			m_runPathController.UpdateRun();	
			// Moving obstacles count down at twice their speed per second.
			current_pos-=m_runPathController.speed*Time.deltaTime * 2;
		}
		current_position = current_pos;
		// For example, with the character at point 20, a current_pos of 15 or less removes the
		// obstacle. Deactivating instead of destroying lets the generator pool reuse it.
		if(current_pos <= olen.currentPathPoint -5)	{
			if(Delete){
			Destroy(this.gameObject);
			}else{
				this.gameObject.SetActive(false);
		}
		}
	}
	
	

	public Obstacle nextObs;
	public Obstacle prevObs;
	
	
	public void SetDistance(float _current_pos)
	{
		current_pos = _current_pos;
	}
	public GameObject Wagon;
	public int delayWagon;
	
	
	public void BoardFall()
	{
	// Single & and | evaluate every operand, so fall must be set even on obstacles of other types.
	// Only standing boards start falling, and never while the animation is already playing.
	if(moveType == MoveType.MT_STATIC &(type==Type.T_UP | type ==Type.T_UPDOWN | type ==Type.T_DOWN) & !fall.isPlaying)
		{
		fall.Play("Fall");
		
		StartCoroutine("BoardFallToward", 1.5f);
		}
		
	}
	
	IEnumerator BoardFallToward(float timefall){
		yield return new WaitForSeconds(timefall);
		gameObject.SetActive(false);
	}
	
	void OnEnable()
	{
		if(moveType == MoveType.MT_STATIC &(type==Type.T_UP | type ==Type.T_UPDOWN | type ==Type.T_DOWN))
		{
			// Resets to the SourceState clip so a pooled board reused after a fall stands again.
			fall.Play(fall.GetClip("SourceState").name);
		}
	}
	
	public Animation fall;
	
	
	public virtual void Init(Transform[] path, PathPoint pathPoint = null)
	{
		if(moveType == MoveType.MT_MOVE)
		{			
			m_paths = path;
			
			// Starts at the last path entry and walks toward index 0, so path needs at least two
			// entries.
			m_pathIndex = m_paths.Length - 1;
			Vector3 p1 = m_paths[m_pathIndex].position;
			Vector3 p2 = m_paths[m_pathIndex-1].position;	
			
			float distance = Vector3.Distance(p1,p2);			
			
			m_runPathController.RunOnPath(m_paths[m_pathIndex], m_paths[m_pathIndex-1], 0.0f, distance);		
		
			// Baseline for the moving-away check in OnOverPath.
			m_previewDistanceToCharacter = Vector3.Distance(Singleton<CharController>.Instance.character.transform.position, transform.position);
			
			this.pathPoint = pathPoint;
			
			gameObject.SetActive(true);

			if(trailerPrefab!=null)
			StartCoroutine("CreateTrailerCoroutine");
		}
	}
	
	IEnumerator CreateTrailerCoroutine()
	{
		yield return new WaitForSeconds(1.25f);
		
		// The trailer shares this obstacle's path and start point and copies its speed.
		m_trailerObstacle = Singleton<ObstacleGenerator>.Instance.GetTrailerObstacle(this);
		if(m_trailerObstacle == null)
			yield break;
		
		m_trailerObstacle.transform.position = pathPoint.transform.position;
		m_trailerObstacle.transform.rotation = pathPoint.transform.rotation;
		
		m_trailerObstacle.Init(m_paths, pathPoint);
		m_trailerObstacle.Speed = Speed;
		
		yield break;	
	}

	/// <summary>
	/// Runs at each segment end with the length already travelled past it. RunOnPath starts the
	/// next segment only when CalculateOverPath returns false.
	/// </summary>
	public void OnOverPath(float overLength)
	{
		bool isPause = false;
		
		m_pathIndex--;

		if(m_pathIndex > 0)
		{
			Vector3 p1 = m_paths[m_pathIndex].position;
			Vector3 p2 = m_paths[m_pathIndex-1].position;	
			
			float distance = Vector3.Distance(p1,p2);
			if(!m_runPathController.CalculateOverPath(distance, overLength))
			m_runPathController.RunOnPath(m_paths[m_pathIndex], m_paths[m_pathIndex-1], overLength, distance);	
		}
		else
		{
			// At index 0 the path has no segment left.
			isPause = true;	
		}
		
		// In the last 40 segments, m_previewDistanceToCharacter keeps the smallest distance seen.
		// Moving more than 1 unit past it, e.g. from 10 to 11.5, frees the obstacle.
		if(m_pathIndex < 40)
		{
			float distanceToCharacter = Vector3.Distance(Singleton<CharController>.Instance.character.transform.position, transform.position);
			
			if(distanceToCharacter > m_previewDistanceToCharacter)
			{
				if(distanceToCharacter - m_previewDistanceToCharacter > 1.0f)
				{
					isPause = true;	
				}
			}
			else
			{
			m_previewDistanceToCharacter = distanceToCharacter;
			}
		}
		
		if(isPause)
		{
			Free();
		}
	}
	
	/// <summary>
	/// Detaches and hides only the first prize child of pivotForPrize; the obstacle itself stays
	/// active.
	/// </summary>
	public void Free()
	{
		if(pivotForPrize != null && pivotForPrize.transform.GetChildCount() > 0)
		{
			GameObject prize = pivotForPrize.transform.GetChild(0).gameObject;
			prize.SetActive(false);
			prize.transform.parent = null;
		}
	}
}
