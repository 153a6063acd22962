/*
 * Holds one segment's path. Init reads the PathPoint children of pathObject and stores their
 * positions, transforms and components in lists ordered by each PathPoint's index.
 * GeneratorLocation then appends these points to its shared path.
 */
using UnityEngine;

using System.Collections.Generic;

public class Location : MonoBehaviour 
{
public Transform pathObject;
public Transform target;


int m_pointCount;

/// <summary>
/// These three lists run in parallel, indexed by PathPoint index.
/// </summary>
List<Vector3> m_points = new List<Vector3>();
List<Transform> m_transforms = new List<Transform>();
List<PathPoint> m_pathPoints = new List<PathPoint>();

[HideInInspector]
public List<GameObject> obstacles;

Transform cachedTransform;

/// <summary>
/// GeneratorLocation writes this segment's path offset and point count here as strings.
/// </summary>
public Dictionary<string, string> parametres = new Dictionary<string, string>();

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

	// Use this for initialization
	void Awake () 
	{
		parametres.Add("index", string.Empty);
		parametres.Add("count", string.Empty);		
	}
	
	void Start () 
	{
		
	}
	
	void Update ()
	{
		
	}
	
	public void Init()
	{
		m_pointCount = pathObject.childCount;
		
		m_points.Clear();
		m_transforms.Clear();
		m_pathPoints.Clear();
		
		// Placeholders size the lists so the next loop can assign by index. A slot that no child
		// claims keeps the location's own transform and a null point.
		for(int i = 0; i < m_pointCount; ++i)
		{
			m_points.Add(Vector3.zero);
			m_transforms.Add(transform);
			m_pathPoints.Add(null);
		}
		
		for(int i = 0; i < m_pointCount; ++i)
		{
			Transform t = pathObject.GetChild(i);
			PathPoint pp = t.GetComponent<PathPoint>();
			
			// Each child needs a PathPoint whose index is below the child count. Positions are
			// world positions captured now; moving the location later does not update m_points.
			m_points[pp.index] = t.position;	
			m_transforms[pp.index] = t;
			m_pathPoints[pp.index] = pp;
		}
	}
	
	public int GetPointCount()
	{
		return m_pointCount;
	}
	
	public List<Vector3> GetPoints()
	{
		return m_points;
	}
	
	/// <summary>
	/// Needs at least one path child.
	/// </summary>
	public Vector3 GetLastPoint()
	{
		return m_points[m_points.Count - 1];
	}
	
	public List<Transform> GetTransforms()
	{
		return m_transforms;
	}
	
	public Transform GetLastTransform()
	{
		return m_transforms[m_transforms.Count-1];
	}
	
	public List<PathPoint> GetPathPoints()
	{
		return m_pathPoints;
	}
	
	public PathPoint GetLastPathPoint()
	{
		return m_pathPoints[m_pathPoints.Count-1];
	}
}
