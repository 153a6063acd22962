/*
 * Update keeps per-finger state across frames and rebuilds it on each Began touch. A slide is
 * tested for every touch after Began, including the final Ended one. Listeners subscribe by
 * assigning the two public delegate fields.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Turns touches into gestures: a touch that moves more than slideDistance from where it began
/// raises eventOnSlideBegin once; a touch that ends without having slid raises eventOnTap.
/// </summary>
public class InputSystem : Singleton<InputSystem> {

	public delegate void delegateOnSlideBegin(Vector3 beginPosition, Vector3 currentPosition);
	public delegateOnSlideBegin eventOnSlideBegin;
	
	public delegate void delegateOnTap(int tapCount);
	public delegateOnTap eventOnTap;
	
	public float slideDistance = 20f;
	
	/// <summary>
	/// Holds each finger's start position, keyed by fingerId. An entry is removed when that
	/// finger's touch ends or is cancelled.
	/// </summary>
	private Dictionary<int, Vector3> m_beginPositions = new Dictionary<int, Vector3>();
	/// <summary>
	/// Holds the fingers that have already raised a slide. This stops a second slide event for the
	/// same touch and also blocks the tap when it ends.
	/// </summary>
	private List<int> m_slid = new List<int>();
	
	void Update () {
		foreach(Touch touch in Input.touches)
		{
			Vector3 position = touch.position;
			if(touch.phase == TouchPhase.Began)
			{
				m_beginPositions[touch.fingerId] = position;
				m_slid.Remove(touch.fingerId);
				continue;
			}
			// A touch whose Began phase was never seen is ignored.
			if(!m_beginPositions.ContainsKey(touch.fingerId))
				continue;
			
			Vector3 beginPosition = m_beginPositions[touch.fingerId];
			// A Vector2 position becomes a Vector3 with z set to 0. A start at (100,100) that
			// reaches (115,115) is about 21.2 away, which is more than the default of 20, so it
			// counts as a slide.
			if(!m_slid.Contains(touch.fingerId) && Vector3.Distance(beginPosition, position) > slideDistance)
			{
				m_slid.Add(touch.fingerId);
				if(eventOnSlideBegin != null)
					eventOnSlideBegin(beginPosition, position);
			}
			
			// This runs after the slide test, so a touch that jumps past slideDistance in its
			// Ended frame raises a slide and no tap.
			if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			{
				if(touch.phase == TouchPhase.Ended && !m_slid.Contains(touch.fingerId) && eventOnTap != null)
					eventOnTap(touch.tapCount);
				m_beginPositions.Remove(touch.fingerId);
				m_slid.Remove(touch.fingerId);
			}
		}
	}
}
