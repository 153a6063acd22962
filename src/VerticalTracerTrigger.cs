/*
 * Forwards every trigger entry to the VerticalTracer on its parent, found once in Awake, so the
 * parent must carry one.
 */
using UnityEngine;

public	class	VerticalTracerTrigger	:	MonoBehaviour {
	
	private	VerticalTracer		m_verticalTracer				=	null;
	
	private	Transform			m_cachedTransform				=	null;
	
	public	Transform					transform {
		get {
			if (m_cachedTransform == null) {
				m_cachedTransform = base.transform;
			}
			return	m_cachedTransform;
		}
	}
	
	void	Awake() {
		
		m_verticalTracer = transform.parent.GetComponent<VerticalTracer>();
		
	}

	void	OnTriggerEnter(Collider other) {
		
		m_verticalTracer.OnObstacleEnter(other);
		
	}
	
}
