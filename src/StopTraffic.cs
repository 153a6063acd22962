/*
 * Stops the RunPathController two levels above this trigger while a listed vehicle or board is
 * inside it, and restores the kept speed when that object leaves. Boards also receive BoardFall,
 * and the walk resumes 1.5 seconds later. Disabling resets speed to the Obstacle's speed read in
 * Start, when that speed is above zero.
 */
using UnityEngine;
using System.Collections;

public class StopTraffic : MonoBehaviour {

	private float temp_speed = 0;
	private float default_speed;
	private RunPathController tempRP;
	// Use this for initialization
	void Start () {
		// Both components come from the grandparent object, so this trigger must sit two levels
		// below the object that carries Obstacle and RunPathController.
		default_speed = transform.parent.parent.gameObject.GetComponent<Obstacle>().speed;
		tempRP = transform.parent.parent.gameObject.GetComponent<RunPathController>();
	}

	
	// Update is called once per frame
	void Update () {
		
	}
	
	void OnTriggerEnter(Collider other) {
		// Matches by exact object name, and any object with another name is ignored here. The
		// single | evaluates every comparison but gives the same result as ||.
		if(other.name == "Jeep"
			| other.name == "Sedan_green"
			| other.name == "Sedan_orenge"
			| other.name == "Sedan_purple"
			| other.name == "SedanGreen"
			| other.name == "SedanOrenge"
			| other.name == "SedanPurpl"
			| other.name == "truck_green"
			| other.name == "truck_red"
			| other.name == "truck_yellow"
			| other.name == "TruckGreen"
			| other.name == "TruckRed"
			| other.name == "TruckYellow"
			| other.name == "B_snow_car"
			| other.name == "SnowCarTrack"
			| other.name == "B_Pricep_01"
			| other.name == "Bus"
			| other.name == "Double_Bus"
			| other.name == "WoodTrack"
			| other.name == "Board_up"
			| other.name == "Board_down"
			| other.name == "Board_middle"
	    ) {
			// The speed before stopping is kept in temp_speed, unless already stopped.
			if(tempRP.speed > 0)
			temp_speed = tempRP.speed;
			tempRP.speed = 0f;
		}
		// Also halts movement when an object named "Trigger" enters while Desher's head-on
		// collision animation is playing. This branch does not store the previous speed.
		if (other.name == "Trigger" && GameObject.Find("Desher").GetComponent<Character>().model.animation.IsPlaying(GameObject.Find("Desher").GetComponent<Character>().animationHeadOnCollision.name)) {
			tempRP.speed = 0f;
		}  
		if(other.name == "Board_up"
			| other.name == "Board_down"
			| other.name == "Board_middle"
	    ) {
			other.SendMessageUpwards("BoardFall",SendMessageOptions.DontRequireReceiver);
			// Boards are also in the first list, so they are stopped there first. This coroutine
			// then restores the kept speed after 1.5 seconds.
			StartCoroutine ("WalkContonue", 1.5f); 
		}
	}
	
	IEnumerator WalkContonue(float timefall) {
		yield return new WaitForSeconds(timefall);
		// Speed is put back to the one kept on entering, here and in OnTriggerExit.
		tempRP.speed = temp_speed;
		yield break;
	}
	
	void OnTriggerExit(Collider other) {
		if(other.name == "Jeep"
			| other.name == "Sedan_green"
			| other.name == "Sedan_orenge"
			| other.name == "Sedan_purple"
			| other.name == "SedanGreen"
			| other.name == "SedanOrenge"
			| other.name == "SedanPurpl"
			| other.name == "truck_green"
			| other.name == "truck_red"
			| other.name == "truck_yellow"
			| other.name == "TruckGreen"
			| other.name == "TruckRed"
			| other.name == "TruckYellow"
			| other.name == "B_snow_car"
			| other.name == "SnowCarTrack"
			| other.name == "B_Pricep_01"
			| other.name == "Bus"
			| other.name == "Double_Bus"
			| other.name == "WoodTrack"
			| other.name == "Board_up"
			| other.name == "Board_down"
			| other.name == "Board_middle"
	    ) {
			// Uses the speed kept on entry, so after several overlapping vehicles it returns the
			// last positive speed seen.
			tempRP.speed = temp_speed;
		}
	}
	
	void OnDisable(){
		if(default_speed > 0) {
			tempRP.speed = default_speed;
		}
	}
}
