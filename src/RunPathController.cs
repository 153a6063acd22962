/*
 * Moves the object along one straight segment at a time at speed units per second. RunOnPath sets
 * the two ends and the length, and UpdateRun, called each frame, advances through
 * TweenPath.PutOnPath. When the distance passes the end, the excess goes to eventOnOverPath, and
 * then eventLateOverPath fires.
 */
using UnityEngine;

public class RunPathController : MonoBehaviour {

	public delegate void delegateOnOverPath(float overLength);
	public delegateOnOverPath eventOnOverPath;
	
	public delegate void delegateLateOverPath();
	public delegateLateOverPath eventLateOverPath;
	
	private Transform m_transform;
	public float m_length;
	private float m_deltaSpeed;
	public float m_currLength;
	
	public float m_overLength;
	
	public float speed = 1;
	public float forwardRotateSpeed = 0.5f;
	
	private Transform[] m_currentPath = new Transform[2];
	public float all_distance_path=0;
	
	void Awake () {
		m_transform = transform;	
		all_distance_path = 0;
	}

	public void UpdateRun () {
		
		// Advancing stops once past the end and resumes only after RunOnPath resets the lengths.
		if(m_length <= m_currLength)
		{
			m_length += speed  * Time.deltaTime;
			all_distance_path += speed * Time.deltaTime;
			
			if(m_length <= m_currLength)
			{
				
				TweenPath.PutOnPath(m_transform, m_currentPath[0].position, m_currentPath[1].position, m_length, m_currLength);
			}
			else
			{
				// With length 10, position 9.8, speed 6 and a 0.05 s frame, the position becomes
				// 10.1, so 0.1 is reported.
				m_overLength = m_length - m_currLength;
				if(eventOnOverPath != null)
					eventOnOverPath(m_overLength);
				if(eventLateOverPath != null)
					eventLateOverPath();
			}
		}
		
		
		m_transform.forward = Vector3.Lerp(m_transform.forward, m_currentPath[1].forward, Time.deltaTime * speed * forwardRotateSpeed);
	}
	
	public void RunOnPath(Transform t1,Transform t2,float startLength = 0,float length = -1)
	{
		m_currentPath[0] = t1;
		m_currentPath[1] = t2;
		
		m_length = startLength ;
		
		// A negative length means the straight distance between the two ends is used.
		if(length < 0)
			m_currLength = Vector3.Distance (t1.position, t2.position);
		else
		 m_currLength = length;
		
		m_deltaSpeed = 1 / m_currLength;
		
		TweenPath.PutOnPath(m_transform, m_currentPath[0].position, m_currentPath[1].position, startLength, m_currLength);
	}
	
	//Логика перехода с одного отрезка на другой
	public bool CalculateOverPath(float length,float overLength)
	{
		if(overLength > length)
		{
			// With length 10 and overLength 25, c is 2, so the event fires with 15 and then 5, and
			// true is returned. An overLength equal to length returns false.
			int c = Mathf.FloorToInt(overLength/length);
			
			if(c> 0)
			{
				for(int i=0; i< c ; i++)
				{
					overLength = overLength - length;
					if(eventOnOverPath != null)
						eventOnOverPath(overLength);
				}
				
				return true;
			}
		}
		return false;
	}
}
