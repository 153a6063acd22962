using UnityEngine;

public class ResetTimeScale : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		// Time.timeScale is global and outlives scene loads, so it is set back to normal speed
		// here.
		Time.timeScale = 1;
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
