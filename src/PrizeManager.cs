/*
 * Spawns a copy of the first entry in prizes under an obstacle's prize pivot and destroys that
 * copy after 20 seconds.
 */
using UnityEngine;
using System.Collections;

public class PrizeManager : Singleton<PrizeManager> {
	public GameObject[] prizes;

	private System.Collections.Generic.List<GameObject> m_prizes = new System.Collections.Generic.List<GameObject>();
	
	
	void Awake () {
	}
	
	/// <summary>
	/// Coroutine that deactivates prize after x seconds.
	/// </summary>
	IEnumerator OffTimer(GameObject prize,float x)
	{
		yield return new WaitForSeconds(x);
		prize.SetActive(false);
	}
	
	//Устанавливаем приз
	public void GeneratePrize(Obstacle obstacle)
	{
		// The pivot's first child is unparented rather than destroyed before the new prize is
		// attached.
		if(obstacle.pivotForPrize.transform.GetChildCount() > 0)
		{
			obstacle.pivotForPrize.transform.GetChild(0).parent =null;
		}
		
		GameObject clone  = Instantiate(prizes[0]) as GameObject;
		
		clone.transform.parent = obstacle.pivotForPrize.transform;
		clone.transform.localPosition =Vector3.zero;
		clone.transform.localRotation = Quaternion.identity;
			
		clone.SetActiveRecursively(true);
		
		Destroy(clone,20);
	}
}
