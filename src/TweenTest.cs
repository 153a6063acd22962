/*
 * Starts one iTween move to (0,2,0) over 0.4 s. Pressing A only rewrites the stored target and
 * does not start a new move.
 */
using UnityEngine;
using System.Collections;

public class TweenTest : MonoBehaviour {

	private Hashtable m_argMove = new Hashtable();
	
	void Start () {
		m_argMove.Add("position", new Vector3(0,2,0));
		m_argMove.Add("easetype", iTween.EaseType.easeInCubic);
		m_argMove.Add("time", 0.4f);
		iTween.MoveTo(gameObject, m_argMove);
	}

	void Update () {
		if(Input.GetKeyDown(KeyCode.A))
		{
			m_argMove["position"] = new Vector3(0,2,0);
		}
	}	
}
