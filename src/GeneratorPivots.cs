/*
 * Lays a chain of path points under parent in edit mode. Setting isGenerate deletes the existing
 * PathPoints, gives ground a temporary MeshCollider, and places pivotCount prefab copies. Each
 * copy turns incrementRotateOnY degrees from the previous one and moves distance units along its
 * new forward. Every point is then dropped onto the ground by a downward raycast and given its
 * loop index. Setting isDelete only removes the points.
 */
using UnityEngine;


[ExecuteInEditMode]
public class GeneratorPivots : MonoBehaviour {

	public	GameObject m_pathPointPrefab						= null;

	public	GameObject		parent								=	null;

	public	GameObject		ground								=	null;
	
	public	int				pivotCount							=	0;
	
	public	float			distance							=	50.0f;

	public	Vector3			offsetPosition						=	new Vector3(	0.0f,	0.0f,	0.0f	);

	public	float			incrementPositionX					=	0.0f;

	public	float			offsetOnYWhenRaycast				=	3.0f;

	public	float			startRotateOnY						=	0.0f;

	public	float			incrementRotateOnY					=	0.0f;

	public	bool			isGenerate							=	false;
	
	public	bool			isDelete							=	false;
	
	/// <summary>
	/// Position of the last placed point, before grounding; the next point starts here.
	/// </summary>
	private	Vector3			m_previewPosition					=	Vector3.zero;
	
	/// <summary>
	/// Running local yaw. Grounding tilts each point to the surface, so its yaw is reapplied from
	/// this value afterwards.
	/// </summary>
	private	float			localEulerY							=	0.0f;

	private	GameObject		m_path								=	null;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
		if (isGenerate) {
			Generate();
			isGenerate = false;
		}
		
		if (isDelete) {
			DeletePivots();
			isDelete = false;
		}

	}

	private	void DeletePivots() {
		
		PathPoint[] pathpoints = parent.GetComponentsInChildren<PathPoint>();
		
		foreach (PathPoint pathPoint in pathpoints) {
			
			DestroyImmediate(pathPoint.gameObject);
			
		}
		
	}
	
	public void Generate() {

		DeletePivots();

		// A fresh MeshCollider gives the raycasts the ground mesh to hit; it is destroyed again
		// after the loop.
		if (ground.collider != null) {

			DestroyImmediate(ground.collider);
		}

		ground.AddComponent<MeshCollider>();

		m_path = parent;

		m_previewPosition = Vector3.zero;
		
		m_previewPosition = m_path.transform.position + offsetPosition;

		Vector3	beforeRotation = Vector3.zero;

		Vector3	beforePosition = Vector3.zero;

		bool	isFirst	=	true;

		for (int i = 0; i < pivotCount; i++) {
			
			if (m_pathPointPrefab != null) {
				
				GameObject go = Instantiate(m_pathPointPrefab) as GameObject;

				go.transform.parent = m_path.transform;
				
				PathPoint pathPoint = go.GetComponent<PathPoint>();

				Vector3	rotation = pathPoint.transform.eulerAngles;

				Vector3	position = pathPoint.transform.position;

				if (isFirst) {

					rotation.y = startRotateOnY;

					pathPoint.transform.eulerAngles = rotation;

					pathPoint.transform.position = m_previewPosition;

				}
				else {

					pathPoint.transform.position = m_previewPosition;

					rotation = beforeRotation;

					if (incrementRotateOnY	!=	0.0f) {
						rotation.y += incrementRotateOnY;
					}

					pathPoint.transform.eulerAngles = rotation;
					
					// Example: with distance 50 and increment 10, the second point turns 10
					// degrees from the first and moves 50 units along its turned forward.
					Vector3 direction = pathPoint.transform.forward * distance;

					pathPoint.transform.position += direction;

				}

				// Position and rotation are stored before ReposOnGround, so the next step starts
				// from the ungrounded pose.
				m_previewPosition = pathPoint.transform.position;

				beforeRotation = pathPoint.transform.eulerAngles;

				ReposOnGround( go );

				if (isFirst) {
					localEulerY = pathPoint.transform.localEulerAngles.y;
				}
				else {

					if (incrementRotateOnY	!=	0.0f) {
						localEulerY	+=	incrementRotateOnY;
					}

					Vector3	localEulerAngles = pathPoint.transform.localEulerAngles;

					localEulerAngles.y = localEulerY;

					pathPoint.transform.localEulerAngles = localEulerAngles;

				}

				pathPoint.index = i;
			}
			
			// This is cleared even when no prefab is set, so only loop index 0 is treated as
			// first.
			isFirst = false;
		}

		DestroyImmediate(ground.collider);
		
	}
	
	public	void	ReposOnGround(GameObject go) {
		
		// Casts along the point's own down axis. On a hit it lifts the point offsetOnYWhenRaycast
		// above the hit and aligns its up with the surface normal; on a miss the point stays where
		// it was placed.
		Ray	ray = new Ray(go.transform.position, go.transform.up * -1.0f);
		
		RaycastHit	hitInfo;
		
		if (Physics.Raycast(ray, out hitInfo)) {
			
			Vector3	tempPosition = go.transform.position;
			
			tempPosition.y = hitInfo.point.y	+	offsetOnYWhenRaycast;
			
			go.transform.position	=	tempPosition;
			
			go.transform.up = hitInfo.normal;
			
		}
		
	}


}
