/*
 * Runs in edit mode: ticking isSetUp applies up to the transform and reads back forward,
 * isSetForward does the reverse, and each flag clears itself.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AxisTest : MonoBehaviour {

	public Vector3 forward;
	public Vector3 up;
	
	public bool isSetUp = false;
	public bool isSetForward = false;

	void Start () {
	}
	
	void Update () {
		if(isSetUp)
		{
			isSetUp = false;
			transform.up = up;
			forward = transform.forward;
		}
		
		if(isSetForward)
		{
			isSetForward = false;
			transform.forward = forward;
			up = transform.up;
		}
	}
}
