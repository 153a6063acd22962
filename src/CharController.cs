/*
 * Moves a runner along a generated track of path points. Start hooks up input, trigger and
 * path-following events, builds the first location with InitPath and starts the run. Each time
 * RunPathController reports a finished segment through OnOverPath, the next segment is queued.
 * When a location's transforms run out, the controller switches to the next active location and
 * later frees the one left behind. A window of path points ahead of the runner is kept in
 * m_visiblePath, gaining one point per finished segment. Keyboard keys and swipe angles map to
 * jumps and slides, which are blocked while a collision or fly animation plays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharController : Singleton<CharController>
{
	/// <summary>
	/// The character.
	/// </summary>
	public Character character;
	public CharacterTrigger characterTrigger;
	public Transform verticalPivot;
	public LayerMask layerMaskCheckRunUp;
	public Transform verticalTracer;
	public GameObject model;
	private GeneratorLocation m_generatorLocation;
	private List<Transform> m_currentPath;
	private List<PathPoint> m_currentPathPoints;
	/// <summary>
	/// Position in GeneratorLocation.activeLocation one past the location now being run. It rises
	/// when a location is generated and falls when a passed one is freed.
	/// </summary>
	private int m_locationIndex;
	/// <summary>
	/// Start of the current segment in m_currentPath, which runs from m_currentPath[m_pathIndex] to
	/// m_currentPath[m_pathIndex + 1]. It is -1 while the runner crosses from the old location's
	/// last transform into the new location.
	/// </summary>
	private int m_pathIndex;
	/// <summary>
	/// End point of a location left behind. It stays non-null only until the runner is more than 6
	/// units from it.
	/// </summary>
	private Transform passedLocationTransform;
	/// <summary>
	/// Shared iTween argument table for moving the vertical tracer. Start fills the fixed keys, and
	/// CheckRunUp overwrites position and time before each move.
	/// </summary>
	private Hashtable m_argMoveVerticalTracer = new Hashtable ();
	private RunPathController m_runPathController;
	/// <summary>
	/// Update uses this to choose between queuing the current segment afresh and only re-enabling
	/// the character.
	/// </summary>
	private bool m_isBegin;
	private bool m_isCheckRunUp;
	public bool m_isstaning;
	/// <summary>
	/// Window of path points ahead of the runner, kept in step with m_visibleTransformPath.
	/// </summary>
	private List<PathPoint> m_visiblePath = new List<PathPoint> ();
	/// <summary>
	/// Oldest point of the window, dropped once the runner is more than 1 unit from it.
	/// </summary>
	private PathPoint m_lastVisiblePointPath;
	private List<Transform> m_visibleTransformPath = new List<Transform> ();
	/// <summary>
	/// How far ahead of m_pathIndex the window reaches. The first location needs at least
	/// visiblePointCount + 1 points.
	/// </summary>
	public int visiblePointCount = 45;
	private List<Obstacle> m_trailerObstacles = new List<Obstacle> ();
	/// <summary>
	/// Occures when character over a path.
	/// </summary>
	public event System.Action<PathPoint> OnOverPathEvent;

	private void Start ()
	{
		InputSystem.Instance.eventOnSlideBegin += OnSlideBegin;
		InputSystem.Instance.eventOnTap += OnTap;

		// This must be fetched before InitPath, which calls RunOnPath on it.
		m_runPathController = character.GetComponent<RunPathController> ();
		m_runPathController.eventOnOverPath += OnOverPath;
		characterTrigger.OnCollideEnterEvent += OnCollideEnter;
		character.OnChangeTrackEvent += OnChangeTrack;
		// InitPath reads this field, so it must also be set first.
		m_generatorLocation = GeneratorLocation.Instance;
		m_argMoveVerticalTracer.Add ("islocal", true);
		m_argMoveVerticalTracer.Add ("easetype", iTween.EaseType.linear);
		m_argMoveVerticalTracer.Add ("time", 0.15f);

		InitPath ();

		m_isBegin = true;

		character.enabled = true;
		character.Run ();
	}

	/// <summary>
	/// Restarts the current segment from offset 0 and re-enables the character.
	/// </summary>
	public void PushPlay ()
	{
		m_isBegin = true;
		float distance = Vector3.Distance (m_currentPath [m_pathIndex].position, m_currentPath [m_pathIndex + 1].position);
		m_runPathController.RunOnPath (m_currentPath [m_pathIndex], m_currentPath [m_pathIndex + 1], 0, distance);
		character.Run ();
		character.enabled = true;
	}

	private void Update ()
	{
		m_isstaning = IsStuning ();

		// While the character is disabled, Space or a double tap resumes the run.
		if (!character.enabled) {
			bool isDoubleTap = false;

			if (Input.touchCount > 0 && Input.touches [0].tapCount == 2)
				isDoubleTap = true;

			if (Input.GetKey (KeyCode.Space) || isDoubleTap) {
				if (!m_isBegin) {
					m_isBegin = true;
					float distance = Vector3.Distance (m_currentPath [m_pathIndex].position, m_currentPath [m_pathIndex + 1].position);
					m_runPathController.RunOnPath (m_currentPath [m_pathIndex], m_currentPath [m_pathIndex + 1], 0, distance);
					character.Run ();
				} else {
					character.enabled = true;
					character.Run ();
				}

			}
		}

		// Speed changes by 0.05 on every frame a key is held, so holding it for one second at 60
		// fps changes the speed by 3.
		if (Input.GetKey (KeyCode.PageDown)) {

			m_runPathController.speed -= 0.05f;

		} else if (Input.GetKey (KeyCode.PageUp)) {

			m_runPathController.speed += 0.05f;

		}

		// While flying, only sideways jumps apply, because IsStuning counts flying as stunned and
		// so blocks the block below.
		if (character.model.animation.IsPlaying (character.animationElfFly.name)) {

			if (Input.GetKeyDown (KeyCode.LeftArrow)) {

				character.JumpLeft ();

			} else if (Input.GetKeyDown (KeyCode.RightArrow)) {

				character.JumpRight ();
			}

		}

		if (!IsStuning ()) {

			if (Input.GetKeyDown (KeyCode.UpArrow)) {

				character.JumpUp ();

			} else if (Input.GetKeyDown (KeyCode.DownArrow)) {

				character.SlideDown ();

			} else if (Input.GetKeyDown (KeyCode.LeftArrow)) {

				character.JumpLeft ();

			} else if (Input.GetKeyDown (KeyCode.RightArrow)) {

				character.JumpRight ();
			}
		}
	}

	/// <summary>
	/// Inits the path: the runner is put at the start of the first location, with the visible
	/// window, the indices and the passed-location mark started afresh.
	/// </summary>
	public void InitPath ()
	{
		m_generatorLocation.GenerationNext ();
		m_currentPath = m_generatorLocation.firstLocation.GetTransforms ();
		m_currentPathPoints = m_generatorLocation.firstLocation.GetPathPoints ();

		// The window starts with points 0 through visiblePointCount, which is 46 points for the
		// default of 45. GetRange throws if the location has fewer points.
		m_visiblePath = m_currentPathPoints.GetRange (0, visiblePointCount + 1);
		m_lastVisiblePointPath = m_visiblePath [0];
		m_visibleTransformPath.Clear ();
		m_visiblePath.ForEach (p => m_visibleTransformPath.Add (p.transform));

		m_locationIndex = 0;
		m_pathIndex = 0;
		passedLocationTransform = null;

		//再生成接续隧道
		m_generatorLocation.GenerationNext ();
		// The following location is generated now so the window can reach into it, and
		// m_locationIndex points at it.
		m_locationIndex++;

		float distance = Vector3.Distance (m_currentPath [m_pathIndex].position, m_currentPath [m_pathIndex + 1].position);
		m_runPathController.RunOnPath (m_currentPath [m_pathIndex], m_currentPath [m_pathIndex + 1], 0, distance);
	}

	/// <summary>
	/// The non-short-circuit | evaluates all four checks but gives the same result as ||.
	/// </summary>
	private bool IsStuning ()
	{
		return model.animation.IsPlaying (character.animationRightSideCollision.name) | model.animation.IsPlaying (character.animationLeftSideCollision.name) | model.animation.IsPlaying (character.animationHeadOnCollision.name) | model.animation.IsPlaying (character.animationElfFly.name);
	}

	/// <summary>
	/// Ons the over path.
	/// </summary>
	/// <param name="overLength">Over length.</param>
	public void OnOverPath (float overLength)
	{
		//move on path
		bool isOverLocation = false;
		// With Count transforms, the last segment starts at Count - 2. For Count 10, index 7
		// advances to 8 (heading for transform 9), while index 8 means the location is finished.
		if (m_pathIndex < m_currentPath.Count - 2) {
			m_pathIndex++;
			float distance = Vector3.Distance (m_currentPath [m_pathIndex].position, m_currentPath [m_pathIndex + 1].position);
			// Only when CalculateOverPath returns false is the new segment started here, with the
			// overshoot overLength as its starting offset.
			if (!m_runPathController.CalculateOverPath (distance, overLength)) {
				m_runPathController.RunOnPath (m_currentPath [m_pathIndex], m_currentPath [m_pathIndex + 1], overLength, distance);
			}
		} else {
			isOverLocation = true;
		}

		//运动可视的层级
		int indexUpdateToGenerate = m_pathIndex + visiblePointCount;
		if (isOverLocation) {
			++indexUpdateToGenerate;
		}

		UpdateVisiblePath (indexUpdateToGenerate);

		if (isOverLocation) {
			// This point is measured against below before FreeLast releases its location.
			passedLocationTransform = m_generatorLocation.GetLast ().GetLastPathPoint ().transform;
			m_generatorLocation.GenerationNext ();
			m_locationIndex++;
			// Kept because the crossing segment runs from the old location's last transform to the
			// new location's first.
			Transform temp = m_currentPath [m_currentPath.Count - 1];
			// After the increment, the location that was ahead sits at m_locationIndex - 1 and
			// becomes current.
			m_currentPath = m_generatorLocation.activeLocation [m_locationIndex - 1].GetTransforms ();
			m_currentPathPoints = m_generatorLocation.activeLocation [m_locationIndex - 1].GetPathPoints ();
			// The next OnOverPath raises this to 0, the new location's first segment.
			m_pathIndex = -1;
			float distance = Vector3.Distance (temp.position, m_currentPath [0].position);
			if (!m_runPathController.CalculateOverPath (distance, overLength)) {
				m_runPathController.RunOnPath (temp, m_currentPath [0], overLength, distance);
			}
		}

		if (OnOverPathEvent != null) {
			// Subscribers receive the newest point, at the far end of the window.
			OnOverPathEvent (m_visiblePath [m_visiblePath.Count - 1]);
		}

		//Change obstacle behind
		if (passedLocationTransform != null) {
			float distance = Vector3.Distance (character.transform.position, passedLocationTransform.position);
			// Past 6 units, the location behind is freed and m_locationIndex drops by one to match
			// the shorter list.
			if (distance > 6f) {
				m_locationIndex--;
				m_generatorLocation.FreeLast ();
				passedLocationTransform = null;
			}
		}
	}

	/// <summary>
	/// Updates the index of the visible path.
	/// </summary>
	/// <param name="pahtIndex">Paht index.</param>
	public void UpdateVisiblePath(int pahtIndex)
	{
		// Indices past this location's points continue into the next location,
		// activeLocation[m_locationIndex].
		if (pahtIndex < m_currentPathPoints.Count) {
			//Change to generate point
			PathPoint pathPoint = m_currentPathPoints [pahtIndex];
			m_visiblePath.Add (pathPoint);
			m_visibleTransformPath.Add (pathPoint.transform);
			GenerateObstacle (pathPoint);
		} else {
			//Change to generate point
			List<PathPoint> tempPaths = m_generatorLocation.activeLocation [m_locationIndex].GetPathPoints ();
			// The offset uses m_currentPath.Count, so a location's transform and point lists must
			// match in size. For example, 10 points and index 54 give point 44 of the next
			// location.
			PathPoint pathPoint = tempPaths [pahtIndex - m_currentPath.Count];
			m_visiblePath.Add (pathPoint);
			m_visibleTransformPath.Add (pathPoint.transform);
			GenerateObstacle (pathPoint);
		}

		// The window loses at most one point per call, while it gains one each time, and the freed
		// point's obstacles are released.
		if (Vector3.Distance (m_lastVisiblePointPath.transform.position, character.transform.position) > 1f) {
			m_visiblePath.Remove (m_lastVisiblePointPath);
			m_visibleTransformPath.Remove (m_lastVisiblePointPath.transform);
			m_lastVisiblePointPath.FreeObstacles ();
			m_lastVisiblePointPath = m_visiblePath [0];
		}
	}

	/// <summary>
	/// Generates the obstacle.
	/// </summary>
	/// <param name="pathPoint">Path point.</param>
	public void GenerateObstacle(PathPoint pathPoint)
	{
	}

	/// <summary>
	/// Finds the path point as UpdateVisiblePath does, then ticks each waiting obstacle. Those with
	/// trailerPathCount left only count down; the rest are placed at the point's pose and removed
	/// from the list.
	/// </summary>
	public void UpdateTrailerObstacles(int pahtIndex)
	{
		PathPoint pathPoint;
		if (pahtIndex < m_currentPathPoints.Count) {
			pathPoint = m_currentPathPoints [pahtIndex];
		} else {
			List<PathPoint> tempPaths = m_generatorLocation.activeLocation [m_locationIndex].GetPathPoints ();
			pathPoint = tempPaths [pahtIndex - m_currentPath.Count];
		}

		for (int j = 0; j < m_trailerObstacles.Count; j++) {
			Obstacle obs = m_trailerObstacles [j];
			if (obs.trailerPathCount > 0) {
				obs.trailerPathCount--;
			} else {
				obs.gameObject.SetActiveRecursively (true);
				obs.transform.position = pathPoint.transform.position;
				obs.transform.rotation = pathPoint.transform.rotation;
				// Passes an array of the visible transforms as they are at this moment.
				obs.Init (m_visibleTransformPath.ToArray (), null);
				m_trailerObstacles.Remove (obs);
				// Steps back after Remove so the element shifted into slot j is not skipped.
				j--;
			}
		}
	}

	/// <summary>
	/// Ons the collide enter.
	/// </summary>
	public void OnCollideEnter (Obstacle obstacle)
	{
		// Repeat hits while the flag is already set change nothing.
		if (obstacle.type == Obstacle.Type.T_CAN_RUNUP && !m_isCheckRunUp) {
			m_isCheckRunUp = true;
		}
	}

	/// <summary>
	/// Polls about 30 times a second with a downward ray cast from 10 units above the horizontal
	/// transform, up to 100 units long. The first miss moves the tracer back to local zero, clears
	/// m_isCheckRunUp and ends the coroutine.
	/// </summary>
	public IEnumerator CheckRunUp ()
	{
		Ray ray = new Ray ();
		while (true) {
			yield return new WaitForSeconds (0.033f);

			Vector3 origin = character.transformHorizontal.position;
			origin.y += 10;
			ray.origin = origin;
			ray.direction = Vector3.up * -1;

			RaycastHit hitInfo;

			if (Physics.Raycast (ray, out hitInfo, 100, layerMaskCheckRunUp)) {
				continue;
			}

			m_argMoveVerticalTracer ["position"] = new Vector3 (0, 0, 0);
			// This also replaces the shared table's 0.15 for any later move.
			m_argMoveVerticalTracer ["time"] = 0.4f;
			iTween.MoveTo (verticalTracer.gameObject, m_argMoveVerticalTracer);
			m_isCheckRunUp = false;
			yield break;
		}
	}

	/// <summary>
	/// Handles the start of a slide gesture.
	/// </summary>
	/// <param name="beginPosition">Begin position.</param>
	/// <param name="currentPosition">Current position.</param>
	public void OnSlideBegin (Vector3 beginPosition, Vector3 currentPosition)
	{
		if (character.enabled) {
			// For example, a swipe straight left has angleUp 90 and angleLeft 0, so it jumps left.
			// An angleUp of 135 or more means within 45 degrees of down.
			Vector3 slideDirection = (currentPosition - beginPosition).normalized;

			float angleUp = Vector3.Angle (slideDirection, Vector3.up);
			float angleLeft = Vector3.Angle (slideDirection, Vector3.left);
			if (character.model.animation.IsPlaying (character.animationElfFly.name)) {
				if (angleLeft <= 45f) {
					character.JumpLeft ();
				} else if (angleLeft >= 135f) {
					character.JumpRight ();
				}

			}

			if (!IsStuning ()) {
				if (angleUp <= 45f) {
					character.JumpUp ();
				} else if (angleUp >= 135f) {
					character.SlideDown ();
				} else if (angleLeft <= 45f) {
					character.JumpLeft ();
				} else if (angleLeft >= 135f) {
					character.JumpRight ();
				}

			}


		}
	}

	/// <summary>
	/// Handles a tap.
	/// </summary>
	/// <param name="tapCount">Tap count.</param>
	public void OnTap (int tapCount)
	{
	}

	/// <summary>
	/// Handles a track change.
	/// </summary>
	/// <param name="trackType">Track type.</param>
	public void OnChangeTrack(Character.TrackType trackType)
	{
		switch (trackType) {
		case Character.TrackType.TT_LEFT:
			break;
		case Character.TrackType.TT_MIDDLE:
			break;
		case Character.TrackType.TT_RIGHT:
			break;
		}
	}
}
