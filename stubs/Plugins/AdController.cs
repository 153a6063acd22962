// Stand-in for the ad service: prints that a full-screen ad shows, unless ads were bought off.
using System.Collections;
using UnityEngine;

public class AdController : Singleton<AdController>
{
	public bool IsDisabledAds;

	public void ShowAdFullScreen()
	{
		if (!IsDisabledAds)
			Debug.Log("Ad: full-screen ad shows");
	}

	/// <summary>Counted in unscaled seconds, so a paused game still gets its ad.</summary>
	public void ShowAdFullScreenWithDelay(float seconds)
	{
		StartCoroutine(ShowAfter(seconds));
	}

	IEnumerator ShowAfter(float seconds)
	{
		float end = Time.realtimeSinceStartup + seconds;
		while (Time.realtimeSinceStartup < end - 0.0001f)
			yield return null;
		ShowAdFullScreen();
	}
}
