// Stand-in for the iTween animation plug-in: MoveTo eases an object to a position over a time
// (linear, easeInCubic, easeOutCubic), as a component that removes itself when done; Count counts them.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeInCubic, easeOutCubic }

	Vector3 m_from;
	Vector3 m_to;
	float m_time;
	float m_elapsed;
	bool m_isLocal;
	EaseType m_easeType;

	public static void MoveTo(GameObject target, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.m_isLocal = args.ContainsKey("islocal") && (bool)args["islocal"];
		tween.m_to = (Vector3)args["position"];
		tween.m_time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
		tween.m_easeType = args.ContainsKey("easetype") ? (EaseType)args["easetype"] : EaseType.linear;
		tween.m_from = tween.m_isLocal ? target.transform.localPosition : target.transform.position;
	}

	public static int Count(GameObject target)
	{
		return target.GetComponents<iTween>().Length;
	}

	void Update()
	{
		m_elapsed += Time.deltaTime;
		float t = m_time > 0 ? Mathf.Clamp01(m_elapsed / m_time) : 1f;
		float e = m_easeType == EaseType.easeInCubic ? t * t * t : m_easeType == EaseType.easeOutCubic ? 1 - (1 - t) * (1 - t) * (1 - t) : t;
		Vector3 p = m_from + (m_to - m_from) * e;
		if (m_isLocal) transform.localPosition = p; else transform.position = p;
		if (t >= 1f) Destroy(this);
	}
}
