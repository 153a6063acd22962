/*
 * Keeps a chain of level segments. At start every Location tagged "Location" is initialised and
 * hidden, then firstLocation is shown and its path points become the head of one shared path list.
 * GenerationNext attaches another hidden segment at the previous segment's target and appends its
 * points. FreeLast hides the oldest segment, so the active list works as a queue. Each segment
 * records in its parametres where its points start in path and how many it added.
 */
using UnityEngine;

using System.Collections.Generic;

public class GeneratorLocation : Singleton<GeneratorLocation>
{

public Location firstLocation;

/// <summary>
/// Every Location found in Awake, the pool that GenerationNext draws segments from.
/// </summary>
List<Location>		m_locations = new List<Location>();
/// <summary>
/// Shown segments in the order they were placed, with the oldest at index 0.
/// </summary>
List<Location>		m_activeLocations = new List<Location>();
public List<Location> activeLocation
{
	get { return m_activeLocations; }
}

/// <summary>
/// Path points of every segment placed so far, in order. FreeLast does not remove entries, so the
/// offsets stored in parametres stay valid.
/// </summary>
List<PathPoint> m_path = new List<PathPoint>();
public List<PathPoint> path
	{ 
		get { return m_path; }
	}

/// <summary>
/// The last segment placed; the next segment snaps to its target.
/// </summary>
Location m_previewLocation;


	public void Replay()
	{
		Debug.Log("ReplayGenerator");
		// The locations Awake found are kept; a tag search now would see only the active ones.
		m_activeLocations.Clear();
		m_path.Clear();
		
		m_locations.ForEach(delegate(Location l) 
		{						
		l.Init();	
		
		l.gameObject.active = false;
		l.gameObject.SetActiveRecursively(false);		
		});		
		
		firstLocation.gameObject.active = true;
		firstLocation.gameObject.SetActiveRecursively(true);
		
		m_previewLocation = firstLocation;
		
		m_activeLocations.Add(firstLocation);	
		
		firstLocation.parametres["index"] = m_path.Count.ToString();
		m_path.AddRange(firstLocation.GetPathPoints());
		
		firstLocation.parametres["count"] = firstLocation.GetPathPoints().Count.ToString();
		
		// Unlike Awake, this loop expects firstLocation to have a GeneratorPivots child.
		for(int i = 0; i < firstLocation.gameObject.GetComponentInChildren<GeneratorPivots>().pivotCount; ++i)
		{
			m_path[i].current_distance = i;
		}
		
		last_distance = firstLocation.GetComponentInChildren<GeneratorPivots>().pivotCount;
	}

float last_distance=0f;

	// Use this for initialization
	void Awake () 
	{
		GameObject[] gos = GameObject.FindGameObjectsWithTag("Location");
		foreach(GameObject go in gos)
		{
			Location location = go.GetComponent<Location>();
			m_locations.Add(location);
		}
	
		m_locations.ForEach(delegate(Location l) 
		{						
				l.Init();	
				
				l.gameObject.active = false;
				l.gameObject.SetActiveRecursively(false);		
		});		
		
		firstLocation.gameObject.active = true;
		firstLocation.gameObject.SetActiveRecursively(true);		
		
		m_previewLocation = firstLocation;
		
		m_activeLocations.Add(firstLocation);	
		
		// index is read before AddRange, so it is the offset of this segment's first point, which
		// is 0 here.
		firstLocation.parametres["index"] = m_path.Count.ToString();
		m_path.AddRange(firstLocation.GetPathPoints());
		
		firstLocation.parametres["count"] = firstLocation.GetPathPoints().Count.ToString();
		
		GeneratorPivots pivots = firstLocation.gameObject.GetComponentInChildren<GeneratorPivots>();	
		
		if(pivots!=null)
		{
		for(int i = 0; i < pivots.pivotCount; ++i)
		{
			// The first pivotCount entries get their own index as distance, e.g. 0 to 5 when
			// pivotCount is 6.
			m_path[i].current_distance = i;
		}
		
		last_distance = pivots.pivotCount;
		}
	}
	
	public Location GenerationNext()
	{
		// If the random pick is already shown, the first hidden location is used instead. When all
		// are shown, the random pick is moved anyway.
		int rnd = Random.Range(0, m_locations.Count);
		Location l = m_locations[rnd];
		if(l.gameObject.active)
		{
			for(int i = 0; i < m_locations.Count; ++i)
			{
				if(!m_locations[i].gameObject.active)
				{
					l = m_locations[i];
					break;
				}
			}
		}
		l.gameObject.active = true;
		l.gameObject.SetActiveRecursively(true);
		
		// Snapping to the previous segment's target transform makes the segments join end to end.
		l.transform.position = m_previewLocation.target.position;
		l.transform.rotation = m_previewLocation.target.rotation;				
		
		m_activeLocations.Add(l);

		l.parametres["index"] = m_path.Count.ToString();
		m_path.AddRange(l.GetPathPoints());
		
		l.parametres["count"] = l.GetPathPoints().Count.ToString();
		
		// Numbers the last pivotCount entries with their global path index. For example, with 10
		// points already present and 8 added and a pivotCount of 8, entries 10 to 17 get distances
		// 10 to 17.
		for(int i = m_path.Count - l.gameObject.GetComponentInChildren<GeneratorPivots>().pivotCount; i < m_path.Count; ++i)
		{
			m_path[i].current_distance = i;
		}
		
		m_previewLocation = l;
		
		return l;
	}
	
	public void FreeLast()
	{
		// Index 0 is the oldest active segment, so this throws when none are active.
		Location l = m_activeLocations[0];
		
		m_activeLocations.RemoveAt(0);
		l.gameObject.active = false;
		l.gameObject.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Returns the oldest active segment, the one FreeLast would hide next.
	/// </summary>
	public Location GetLast()
	{
		return m_activeLocations[0];
	}
	
	public Location GetLocation(int index)
	{
		return m_activeLocations[index];
	}
}
