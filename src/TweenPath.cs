/*
 * Places target on the line from pointA toward pointB at distance length, capped at maxLenght.
 */
using UnityEngine;

public class TweenPath : MonoBehaviour {
	public static void PutOnPath(Transform target, Vector3 pointA, Vector3 pointB, float length,float maxLenght) {
		Vector3 normal = (pointB - pointA).normalized;
		
		if(length > maxLenght)
			length = maxLenght;
		
		target.position = pointA + (normal * length);
	}
}
