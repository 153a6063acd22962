// Stand-in for the game engine's built-in components and assets: colliders with box physics,
// renderers, Animation with clips, audio, Camera, and the GUI skin asset.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		internal virtual Vector3 Center => Vector3.zero;
		internal virtual Vector3 Size => Vector3.one;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		internal override Vector3 Center => center;
		internal override Vector3 Size => size;
	}

	/// <summary>Treated as the unit box of its object.</summary>
	public class MeshCollider : Collider { }

	public class Renderer : Component { public bool enabled = true; }
	public class MeshRenderer : Renderer { }

	public class AnimationClip : Object
	{
		public float length;
		public bool loop;
		public AnimationClip(string name, float length, bool loop) { this.name = name; this.length = length; this.loop = loop; }
	}

	public class Animation : Behaviour
	{
		public List<AnimationClip> clips = new List<AnimationClip>();
		[NonSerialized] AnimationClip m_current;
		[NonSerialized] float m_time;

		public AnimationClip GetClip(string name) => clips.FirstOrDefault(c => c.name == name);
		public bool Play(string animation)
		{
			AnimationClip clip = GetClip(animation);
			if (clip == null) { Debug.LogError("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
			m_current = clip;
			m_time = 0;
			return true;
		}
		/// <summary>
		/// fadeLength is ignored and the clip switches at once, unlike Unity, which blends from the
		/// playing clip to the new one over fadeLength seconds.
		/// </summary>
		public void CrossFade(string animation, float fadeLength = 0.3f) => Play(animation);
		public bool IsPlaying(string name) => m_current != null && m_current.name == name;
		public bool isPlaying => m_current != null;

		internal void Advance(float dt)
		{
			if (m_current == null) return;
			m_time += dt;
			if (!m_current.loop && m_time >= m_current.length) m_current = null;
		}
	}

	public class AudioClip : Object
	{
		public AudioClip(string name) { this.name = name; }
	}

	public class AudioSource : Behaviour
	{
		public bool mute;
		/// <summary>The clip last played; none while muted.</summary>
		[NonSerialized] public AudioClip lastPlayed;
		/// <summary>
		/// No sound plays here; the call only records the clip. Unity plays the clip, and while
		/// muted it still plays it, only silently.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { if (!mute) lastPlayed = clip; }
	}

	public class AudioListener : Behaviour { }

	public class Camera : Behaviour { public float fieldOfView = 60; }

	public class GUISkin : Object { }

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
			Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask);

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = RaycastAll(origin, direction, distance, layerMask).OrderBy(h => h.distance).FirstOrDefault();
			return hitInfo.collider != null;
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			direction = direction.normalized;
			foreach (Collider c in Engine.Colliders.Where(c => Live(c) && (layerMask & (1 << c.gameObject.layer)) != 0))
			{
				Transform t = c.transform;
				Vector3 o = t.InverseTransformPoint(origin), d = t.InverseTransformPoint(origin + direction) - o;
				Vector3 min = c.Center - c.Size / 2, max = c.Center + c.Size / 2;
				float enter = 0, exit = float.PositiveInfinity;
				Vector3 normal = Vector3.zero;
				bool miss = false;
				for (int axis = 0; axis < 3 && !miss; axis++)
				{
					float oa = Get(o, axis), da = Get(d, axis), lo = Get(min, axis), hi = Get(max, axis);
					if (Math.Abs(da) < 1e-9f) { miss = oa < lo || oa > hi; continue; }
					float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
					Vector3 n = Vector3.zero;
					Set(ref n, axis, da > 0 ? -1 : 1);
					if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
					if (t1 > enter) { enter = t1; normal = n; }
					exit = Math.Min(exit, t2);
					miss = enter > exit;
				}
				if (miss || normal == Vector3.zero) continue;
				Vector3 point = t.TransformPoint(o + d * enter);
				float dist = Vector3.Distance(origin, point);
				if (dist <= distance)
					hits.Add(new RaycastHit { point = point, normal = (t.rotation * normal).normalized, distance = dist, collider = c });
			}
			return hits.ToArray();
		}

		static float Get(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;
		static void Set(ref Vector3 v, int axis, float value) { if (axis == 0) v.x = value; else if (axis == 1) v.y = value; else v.z = value; }
		static bool Live(Collider c) => !c.destroyed && c.enabled && !c.gameObject.isAsset && c.gameObject.activeInHierarchy;

		static (Vector3 min, Vector3 max) WorldBox(Collider c)
		{
			Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = c.Center + Vector3.Scale(c.Size / 2, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
				Vector3 w = c.transform.TransformPoint(corner);
				min = new Vector3(Math.Min(min.x, w.x), Math.Min(min.y, w.y), Math.Min(min.z, w.z));
				max = new Vector3(Math.Max(max.x, w.x), Math.Max(max.y, w.y), Math.Max(max.z, w.z));
			}
			return (min, max);
		}

		static bool Receives(GameObject g) => g.components.OfType<MonoBehaviour>().Any(m =>
			Engine.FindMethod(m.GetType(), "OnTriggerEnter") != null || Engine.FindMethod(m.GetType(), "OnTriggerExit") != null);

		/// <summary>After a frame's updates: colliders of different roots that begin or stop overlapping
		/// send OnTriggerEnter/OnTriggerExit to both objects. Only pairs with a receiver are checked.</summary>
		internal static HashSet<(Collider, Collider)> Triggers(HashSet<(Collider, Collider)> pairs)
		{
			Engine.Colliders.RemoveAll(c => c.destroyed);
			Collider[] live = Engine.Colliders.Where(Live).ToArray();
			Dictionary<Collider, (Vector3 min, Vector3 max)> boxes = live.ToDictionary(c => c, WorldBox);
			Dictionary<Collider, Transform> roots = live.ToDictionary(c => c, c => c.transform.root);
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			foreach (Collider a in live.Where(c => Receives(c.gameObject)))
			{
				var ba = boxes[a];
				foreach (Collider b in live)
				{
					if (roots[a] == (object)roots[b]) continue;
					var bb = boxes[b];
					// Overlap is tested on each collider's world axis-aligned bounds, so a rotated
					// box touches wherever its bounds do. Any two overlapping colliders count.
					// Unity tests the actual shapes and sends trigger messages only when one
					// collider is a trigger and a Rigidbody is involved; this stub checks neither.
					if (ba.min.x <= bb.max.x && ba.max.x >= bb.min.x && ba.min.y <= bb.max.y && ba.max.y >= bb.min.y && ba.min.z <= bb.max.z && ba.max.z >= bb.min.z)
						now.Add(a.id < b.id ? (a, b) : (b, a));
				}
			}
			foreach (var p in now.Where(p => !pairs.Contains(p)).ToList())
			{
				if (Live(p.Item1) && Live(p.Item2)) Engine.Send(p.Item1.gameObject, "OnTriggerEnter", p.Item2);
				if (Live(p.Item1) && Live(p.Item2)) Engine.Send(p.Item2.gameObject, "OnTriggerEnter", p.Item1);
			}
			foreach (var p in pairs.Where(p => !now.Contains(p)).ToList())
			{
				if (Live(p.Item1) && Live(p.Item2)) Engine.Send(p.Item1.gameObject, "OnTriggerExit", p.Item2);
				if (Live(p.Item1) && Live(p.Item2)) Engine.Send(p.Item2.gameObject, "OnTriggerExit", p.Item1);
			}
			return now;
		}
	}
}
