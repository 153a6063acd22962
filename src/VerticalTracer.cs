/*
 * Lifts a tracer onto obstacles it can run up. Its child VerticalTracerTrigger reports contacts to
 * OnObstacleEnter. For an object on layerObstacleCanRunUp, that method tweens the local height to
 * 0.5 over 0.25 seconds and starts a polling coroutine. The coroutine casts down from 13 units
 * above the trigger about every 0.039 seconds. Once nothing on layerMaskCheckRunUp lies below, it
 * stops the tween and snaps the height back to 0, and m_isRunUp blocks a second run-up until then.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class	VerticalTracer	:	MonoBehaviour {
	
	public enum	T_PLACEMENT {
		T_LEFT	=	0,
		T_CENTER,
		T_RIGHT
	}
	
	public	int									layerObstacleCanRunUp		=	0;
	
	public	LayerMask							layerMaskCheckRunUp;
	
	public			T_PLACEMENT			typePlacement					=	T_PLACEMENT.T_LEFT;
	
	public	LayerMask							layerMaskPickRoof;
	

	
	public	bool						IsRunUp {
		get {
			return	m_isRunUp;
		}
	}
	
	private	Transform					m_cachedTransform				=	null;
	
	private	VerticalTracerTrigger		m_trigger						=	null;

	public	bool						m_isRunUp						=	false;

	/// <summary>
	/// Shared iTween argument table: Awake fills the fixed entries, and each run-up only sets the
	/// target position.
	/// </summary>
	private Hashtable					m_argMoveVerticalTracer			=	new Hashtable();

	/// <summary>
	/// Hides Component.transform with a cached reference to the same transform.
	/// </summary>
	public	Transform							transform {
		get {
			if (m_cachedTransform == null) {
				m_cachedTransform = base.transform;
			}
			return	m_cachedTransform;
		}
	}
	
	void	Awake() {
		
		m_argMoveVerticalTracer.Add("islocal", true);
		
		m_argMoveVerticalTracer.Add("easetype", iTween.EaseType.linear);
		
		m_argMoveVerticalTracer.Add("time", 0.25f);
		
		m_trigger = GetComponentInChildren<VerticalTracerTrigger>();
	}

	void	Update() {
		
	}

	public	void	OnObstacleEnter(Collider other) {

		if (m_isRunUp == false) {
			
			if (other.gameObject.layer == layerObstacleCanRunUp) {
				
				Vector3	tempPosition = transform.localPosition;
				
				tempPosition.y = 0.5f;
				
				m_argMoveVerticalTracer["position"] = tempPosition;
				
				iTween.MoveTo(base.gameObject, m_argMoveVerticalTracer);
				
				StartCoroutine("PickingRoofRunUpCoroutine");
				
			}
		}
	}
	
	public	IEnumerator	PickingRoofRunUpCoroutine() {
		
		Ray				ray							=	new Ray();
		
		// StartCoroutine runs this body up to its first yield at once, so the flag is set before
		// OnObstacleEnter returns.
		m_isRunUp = true;

		while (true) {
			
			Vector3	origin = m_trigger.transform.position;
			
			origin.y += 13.0f;
			
			ray.origin = origin;
			
			ray.direction = Vector3.up * -1.0f;

			RaycastHit hitInfo;

			// A 100-unit ray starting 13 units up reaches 87 units below the trigger.
			if (!Physics.Raycast(ray, out hitInfo, 100.0f, layerMaskCheckRunUp)) {
				
				iTween tween = base.gameObject.GetComponent<iTween>();
				
				if (tween != null) {
					// The running MoveTo is removed first, or it would keep lifting the tracer
					// after the snap to 0.
					Destroy(tween);
				}
				
				Vector3	targetPosition = transform.localPosition;
				
				targetPosition.y = 0;
				
				gameObject.transform.localPosition = targetPosition;
				
				m_isRunUp = false;

				break;

			}
				
			yield return new WaitForSeconds(0.039f);
			
		}
		
		yield break;
		
	}

	public	void	StartPickingRoof() {
	
	}
	
	public	void	StopPickingRoof() {
		
	}
	
	/// <summary>
	/// A roof-following loop that never ends on its own. It sets height 0.5 over any
	/// layerMaskPickRoof hit. After a run-up, the first miss only clears m_isRunUp, and the height
	/// drops to 0 on the following miss.
	/// </summary>
	public	IEnumerator	PickingRoofCoroutine() {
		
		Ray				ray							=	new Ray();
		
		m_isRunUp = true;
		
		while (true) {
			
			Vector3	origin = m_trigger.transform.position;
			
			origin.y += 10.0f;
			
			ray.origin = origin;
			
			ray.direction = Vector3.up * -1.0f;

			RaycastHit	hitInfo;

			Debug.Log("ray hit: " + Physics.Raycast(ray, out hitInfo, 100.0f, layerMaskCheckRunUp));
			if (Physics.Raycast(ray, out hitInfo, 100.0f, layerMaskPickRoof)) {
				
				Vector3	targetPosition = transform.localPosition;
				
				targetPosition.y = 0.5f;
				
				gameObject.transform.localPosition = targetPosition;
				
			}
			else {
				
				if (!m_isRunUp) {
					Vector3	targetPosition = transform.localPosition;
					
					targetPosition.y = 0;
					
					gameObject.transform.localPosition = targetPosition;
				}
				
				m_isRunUp = false;
				
			}
				
			yield return new WaitForSeconds(0.039f);
			
		}
		
	}
	
}
