/*
 * Gives out obstacles for left, middle and right tracks by comparing a shared step counter with
 * each track's SchemeComponent index values. Init must run once to gather and sort the components,
 * BeginInit resets the cursors before each run, and Increment advances the step. Each Get*Obstacle
 * call then returns the next obstacle once its index is reached, and IsEndScheme waits for all
 * three tracks to finish plus a delay in steps.
 */
using UnityEngine;

public class ObstacleScheme : MonoBehaviour {
	
	public GameObject left;
	public GameObject middle;
	public GameObject right;
	
	[HideInInspector]
	public int count;
	
	private SchemeComponent[] m_shemeLeftComponents;
	private SchemeComponent[] m_shemeMiddleComponents;
	private SchemeComponent[] m_shemeRightComponents;
	
	private int m_leftCurrtenIndex;
	private int m_middleCurrtenIndex;
	private int m_rightCurrtenIndex;
	
	private bool IsCompletedLeftTrack ;
	private bool IsCompletedMiddleTrack ;
	private bool IsCompletedRightTrack ;
	
	public int whenCompletedDelayCount;
	int m_whenCompletedCount ;
	
	public void Init()
	{
		m_shemeLeftComponents = left.GetComponents<SchemeComponent>();
		m_shemeMiddleComponents = middle.GetComponents<SchemeComponent>();
		m_shemeRightComponents = right.GetComponents<SchemeComponent>();
		
		Sorting(ref m_shemeMiddleComponents);
		Sorting(ref m_shemeLeftComponents);
		Sorting(ref m_shemeRightComponents);
	}
	
	/// <summary>
	/// Sorts in place by ascending index: for each slot i, any later element with a smaller index
	/// is swapped in, so slot i ends with the smallest remaining one; indexes 5, 2, 8 become 2, 5,
	/// 8.
	/// </summary>
	public void Sorting(ref SchemeComponent[] array)
	{
		if(array.Length>0)
		{
			for(int i=0;i<array.Length;i++)
			{
				if(i<array.Length-1)
				{
					var arr = array[i];
					for(int j=i+1;j<array.Length ;j++)
					{
						if(arr.index > array[j].index)
						{
							var arr2 = array[j];
							array[j] = arr;
							array[i] = arr2;
							arr = arr2;
						}
					}
				}
			}
		}
	}
	
	//Условие окончания схемы
	public bool IsEndScheme{
		get{
		if(IsCompletedLeftTrack && IsCompletedMiddleTrack && IsCompletedRightTrack)
		{
			// A negative value means completion has not been recorded yet, so the first read after
			// all tracks finish stores the current count.
			if(m_whenCompletedCount < 0)
			{
				m_whenCompletedCount = count;
				if((count - m_whenCompletedCount) > whenCompletedDelayCount)
					return true;
				else
					return false;
			}
			else
			{
				// With completion recorded at count 40 and whenCompletedDelayCount 5, this returns
				// true from count 46 onward.
				if((count - m_whenCompletedCount) > whenCompletedDelayCount)
				return true;
				else
					return false;
			}
		}
		return false;
	}	
	}
	
	public void BeginInit()
	{
		count = 0;
		
		IsCompletedLeftTrack 		= false;
		IsCompletedMiddleTrack  	= false;
		IsCompletedRightTrack  		= false;
		
		m_leftCurrtenIndex 			= 0;
		m_middleCurrtenIndex 		= 0; 
		m_rightCurrtenIndex 		= 0; 
		
		// -1 marks that no completion count has been recorded for IsEndScheme.
		m_whenCompletedCount 		= -1;
	}
	
	public void Increment()
	{
		count++;
	}
	
	public Obstacle GetLeftObstacle()
	{
		// After the cursor has passed every component this branch is skipped and the track is
		// marked completed, so completion is noticed on the call after the last obstacle was given
		// out.
		if(m_leftCurrtenIndex < m_shemeLeftComponents.Length)
		{
			// Only the cursor's entry is checked, so at most one obstacle is returned per call
			// even if several indexes have already been reached.
			if(count >= m_shemeLeftComponents[m_leftCurrtenIndex].index)
			{
				if(!IsCompletedLeftTrack)
				{
					int tmp = m_leftCurrtenIndex;
					m_leftCurrtenIndex++;			
					if(m_leftCurrtenIndex > m_shemeLeftComponents.Length)
					{
						IsCompletedLeftTrack = true;
					}
					else
					{
						return m_shemeLeftComponents[tmp].ObstaclePrefabWithInitSpeed;
					}
				}
			}
		}
		else
		{
			IsCompletedLeftTrack = true;
		}
		
		return null;
	}
	
	public Obstacle GetMiddleObstacle()
	{	
		if(m_middleCurrtenIndex < m_shemeMiddleComponents.Length)
		{
			if(count >= m_shemeMiddleComponents[m_middleCurrtenIndex].index)
			{
				if(!IsCompletedMiddleTrack)
				{
					int tmp = m_middleCurrtenIndex;
					m_middleCurrtenIndex++;			
					if(m_middleCurrtenIndex > m_shemeMiddleComponents.Length)
					{
						IsCompletedMiddleTrack = true;
					}
					else
					{
						return m_shemeMiddleComponents[tmp].ObstaclePrefabWithInitSpeed;
					}
				}
			}
		}
		else
		{
			IsCompletedMiddleTrack = true;
		}
		
		return null;
	}
	
	public Obstacle GetRightObstacle()
	{
		if(m_rightCurrtenIndex < m_shemeRightComponents.Length)
		{
			if(count >= m_shemeRightComponents[m_rightCurrtenIndex].index)
			{
				if(!IsCompletedRightTrack)
				{
					int tmp = m_rightCurrtenIndex;
					m_rightCurrtenIndex++;					
					if(m_rightCurrtenIndex > m_shemeRightComponents.Length)
					{
						IsCompletedRightTrack = true;
					}
					else
					{
						return m_shemeRightComponents[tmp].ObstaclePrefabWithInitSpeed;
					}
				}
			}
		}
		else
		{
			IsCompletedRightTrack = true;
		}
		
		return null;
	}
}
