/*
 * Moves this object toward a horizontal and a vertical target, either with iTween moves or by
 * copying the vertical target's position directly.
 */
using UnityEngine;
using System.Collections;

public class TargetTranslate : MonoBehaviour {
	public Transform horizontalTarget;
	public Transform verticalTarget;
	public iTween.EaseType easyType;
	public float time;
	public float marginPosX;
	
	public bool useTween = true;
	
	private Hashtable m_argMove = new Hashtable();
	
	void Start () {
		
		m_argMove.Add("islocal", true);
		m_argMove.Add("easetype", easyType);
		m_argMove.Add("time", time);
	}
	
	void Update () {
		if(useTween)
		{
			Vector3 v3 = horizontalTarget.localPosition;
			v3.x = horizontalTarget.localPosition.x;
			// A vertical target at world y 1 gives a local y of 1.4.
			v3.y = 0.7f+0.7f* verticalTarget.transform.position.y;
			v3.z = transform.localPosition.z;
			
			if(v3.x > marginPosX)
				v3.x = marginPosX;
			else if(v3.x < -marginPosX)
				v3.x = -marginPosX;
			
			
			if(v3.x != transform.localPosition.x | v3.y != transform.localPosition.y)
			{
				// A new move starts only when no tween is running on this object, so a target
				// change during a move waits until that move ends.
				if(iTween.Count(transform.gameObject) == 0)
				{
					m_argMove["position"] = v3;
					iTween.MoveTo(transform.gameObject, m_argMove);
				}
			}
		}
		else
		{
			Vector3 v3 = verticalTarget.position;
			v3.y = transform.localPosition.y;
			transform.position = v3;
		}
	}	
}
