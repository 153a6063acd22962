/*
 * Each frame eases the camera toward target's position, using a separate rate for the vertical
 * axis, and turns its facing toward target's forward.
 */
using UnityEngine;

public class CameraTranslate : MonoBehaviour
{	
	public Transform target;
	public float speedRotate = 1;
	public float speedMove = 1;
	public float speedMoveY = 1;
	
	public float minPositionX = 1;
	
	void Start () {
	}
	
	void Update () {
		
		
		Vector3 position = transform.position;
		// Time.deltaTime * speed is the share of the remaining gap closed this frame; with
		// speedMove 1 and a 0.02 s frame, that is 2%.
		position.x = Mathf.Lerp(transform.position.x, target.position.x, Time.deltaTime * speedMove);
		position.y = Mathf.Lerp(transform.position.y, target.position.y, Time.deltaTime * speedMoveY );
		position.z = Mathf.Lerp(transform.position.z, target.position.z, Time.deltaTime * speedMove);
		transform.position = position;
		
		
		
		
		
		Vector3 forward = Vector3.Lerp(transform.forward, target.forward, Time.deltaTime * 6);
		transform.forward = forward;
		
	}
}
