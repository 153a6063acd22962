/*
 * Hands out the obstacle prefab after first setting its speed from this component's speed.
 */
using UnityEngine;

public class SchemeComponent : MonoBehaviour {

	public Obstacle obstaclePrefab;
	public int index;
	public float speed = 1.0f;

	public Obstacle ObstaclePrefabWithInitSpeed {
		get {
			// The stored prefab itself gets this speed on every read of the property.
			obstaclePrefab.speed = speed;
			return obstaclePrefab;
		}
	}
}
