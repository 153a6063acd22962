/*
 * Marks a point on the running path, records which of three rows allow obstacles, and collects the
 * obstacles currently checked against it for collision.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathPoint : MonoBehaviour 
{
	public int index;
	public bool isAllowObstacle = true;
	public bool[] isAllowOnRow = new bool[3];
	[HideInInspector]
	public bool[] isInternalAllowOnRow = new bool[3];
	public bool isAllowMoveObstacle ;
	
	private Transform cachedTransform;
	[HideInInspector]
	public List<Obstacle> obstacles = new List<Obstacle>();
	
	 public float current_distance { get; set; }
	
	public float _current_distance=0;
	
	void Update()
	{
		_current_distance = current_distance;
	}
	
	/// <summary>
	/// Caches base.transform on first access and returns the cache after that.
	/// </summary>
	new public Transform transform
	{
		get{
			if(cachedTransform == null)
			{
				cachedTransform = base.transform;
			}
			
			return cachedTransform;
		}
	}
	
	/// <summary>
	/// index must lie within isAllowOnRow, which is 0 to 2 for the default three-row array.
	/// </summary>
	public bool IsAllowOnRowByIndex(int index)
	{
		if(isAllowOnRow[index])
			return true;
		return false;
	}
	
	//Очистить список объектов, которые обрабатываются для колизии
	public void FreeObstacles()
	{
		obstacles.Clear();
	}
}
