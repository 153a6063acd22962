// Stand-in for the game engine's runtime: scene loading, the lifecycle callbacks, frames of 1/30 s,
// coroutines, Invoke, Instantiate and Destroy, SendMessage, and box physics with trigger messages and
// raycasts. The player (example/) and the tests drive it through Load and Frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FrameTime = 1f / 30f;
		static readonly List<GameObject> s_scene = new List<GameObject>();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<Animation> s_animations = new List<Animation>();
		static readonly List<Collider> s_colliders = new List<Collider>();
		/// <summary>Every collider attached since the scene loaded; physics reads its live ones.</summary>
		internal static List<Collider> Colliders => s_colliders;
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<(MonoBehaviour owner, string method, float at)> s_invokes = new List<(MonoBehaviour, string, float)>();
		static readonly List<(Object obj, float at)> s_destroy = new List<(Object, float)>();
		static HashSet<(Collider, Collider)> s_pairs = new HashSet<(Collider, Collider)>();
		static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
		static bool s_inEndOfFrame;

		public static bool Loading { get; private set; }
		public static bool EditMode { get; private set; }
		/// <summary>Texts that OnGUI labelled in the last frame.</summary>
		public static readonly List<string> GuiLabels = new List<string>();
		public static IEnumerable<GameObject> Scene => s_scene.Where(g => !g.destroyed);

		/// <summary>Starts a new scene: everything of the old one goes, build() makes the new one's
		/// objects without callbacks, then Awake and OnEnable run for each active object in creation order.</summary>
		public static void Load(string levelName, Action build, bool editMode = false)
		{
			// The old scene's objects are only marked destroyed, with no OnDisable or OnDestroy.
			// Unity sends both when a scene unloads.
			foreach (GameObject g in s_scene) { g.destroyed = true; g.components.ForEach(c => c.destroyed = true); }
			s_scene.Clear(); s_behaviours.Clear(); s_animations.Clear(); s_colliders.Clear();
			s_coroutines.Clear(); s_invokes.Clear(); s_destroy.Clear(); s_pairs.Clear(); GuiLabels.Clear();
			Time.Reset(); Input.Reset();
			Application.loadedLevelName = levelName;
			Application.isQuitting = false;
			EditMode = editMode;
			Loading = true;
			try { build(); }
			finally { Loading = false; }
			foreach (GameObject g in s_scene.ToList())
				foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
					Refresh(mb);
		}

		/// <summary>Makes a built hierarchy a prefab asset: out of the scene, no callbacks, never found.</summary>
		public static GameObject Asset(GameObject go)
		{
			foreach (GameObject g in Subtree(go)) { g.isAsset = true; s_scene.Remove(g); }
			return go;
		}

		/// <summary>Finds an object by name or path, inactive ones too (what an inspector or button sees).</summary>
		public static GameObject FindAny(string name) => Find(name, true);

		public static void Frame(int count = 1)
		{
			for (int i = 0; i < count && !Application.isQuitting; i++) Step();
		}

		static void Step()
		{
			Time.BeginFrame();
			Resume(c => c.wait is WaitForFixedUpdate && c.resumeFrame <= Time.frameCount);
			MonoBehaviour[] all = s_behaviours.Where(Eligible).ToArray();
			Start(all);
			// The physics step comes after Start and before Update, as the engine's does: pairs that
			// began or stopped overlapping by the last frame's moves send their trigger messages.
			s_pairs = Physics.Triggers(s_pairs);
			// FixedUpdate is never called here. Unity calls it zero or more times a frame at the
			// fixed timestep, ahead of the physics step.
			Each(all, "Update");
			Resume(c => c.wait is WaitForSeconds ? Time.time >= c.resumeAt - 1e-4f
				: c.wait is WWW w ? w.Finish() && c.resumeFrame <= Time.frameCount : c.wait is Coroutine d ? d.done
				: !(c.wait is WaitForEndOfFrame || c.wait is WaitForFixedUpdate) && c.resumeFrame <= Time.frameCount);
			foreach (var inv in s_invokes.Where(v => Time.time >= v.at - 1e-4f).ToList())
			{
				s_invokes.Remove(inv);
				// A method that is missing or takes parameters is skipped silently by Callback.
				// Unity logs an error when Invoke can't call its method.
				if (!inv.owner.destroyed) Callback(inv.owner, inv.method);
			}
			foreach (Animation a in s_animations.ToList())
				if (!a.destroyed && !a.gameObject.isAsset && a.enabled && a.gameObject.activeInHierarchy) a.Advance(Time.deltaTime);
			Each(all, "LateUpdate");
			GuiLabels.Clear();
			// OnGUI runs once a frame here. Unity calls it at least twice a frame, for layout and
			// for repaint, and again for each input event.
			Each(all, "OnGUI");
			s_inEndOfFrame = true;
			Resume(c => c.wait is WaitForEndOfFrame && c.resumeFrame <= Time.frameCount);
			s_inEndOfFrame = false;
			// Objects passed to Destroy stay until after OnGUI and the end-of-frame coroutines, so
			// they still get this frame's LateUpdate and OnGUI. Unity removes them before
			// rendering.
			foreach (var d in s_destroy.Where(v => Time.time >= v.at - 1e-4f).ToList()) { s_destroy.Remove(d); DestroyNow(d.obj); }
			Input.EndFrame();
			s_coroutines.RemoveAll(c => c.done);
			s_behaviours.RemoveAll(b => b.destroyed);
			s_scene.RemoveAll(g => g.destroyed);
		}

		/// <summary>Start of each live behaviour not started yet: the first thing of a frame, so the player
		/// runs it before a command too, as no input reaches a script before its Start.</summary>
		public static void StartPending() => Start(s_behaviours.Where(Eligible).ToArray());

		static void Start(MonoBehaviour[] all)
		{
			foreach (MonoBehaviour mb in all)
				if (mb.live && !mb.started && !mb.destroyed) { mb.started = true; Callback(mb, "Start"); }
		}

		/// <summary>What the engine does when the game quits: OnApplicationQuit, then OnDisable, of every live behaviour.</summary>
		public static void Quit()
		{
			MonoBehaviour[] live = s_behaviours.Where(mb => mb.live && !mb.destroyed).ToArray();
			foreach (MonoBehaviour mb in live) Callback(mb, "OnApplicationQuit");
			// Quit ends with OnDisable. Unity goes on to call OnDestroy on these behaviours.
			foreach (MonoBehaviour mb in live)
				if (mb.live && !mb.destroyed) { mb.live = false; Callback(mb, "OnDisable"); }
		}

		static bool Eligible(MonoBehaviour mb) => !mb.destroyed && !mb.gameObject.isAsset && (!EditMode || mb.GetType().IsDefined(typeof(ExecuteInEditMode), true));

		static void Each(MonoBehaviour[] all, string method)
		{
			foreach (MonoBehaviour mb in all)
				if (mb.started && mb.live && !mb.destroyed) Callback(mb, method);
		}

		// ---- lifecycle ----
		internal static void Register(GameObject go) => s_scene.Add(go);

		internal static void Attach(GameObject go, Component c)
		{
			c.m_gameObject = go;
			go.components.Add(c);
			if (c is MonoBehaviour mb) s_behaviours.Add(mb);
			else if (c is Animation a) s_animations.Add(a);
			else if (c is Collider col) s_colliders.Add(col);
		}

		internal static void Awaken(Component c) { if (c is MonoBehaviour mb) Refresh(mb); }

		/// <summary>Brings a behaviour's callbacks in line with its object's state: Awake when it is first
		/// active, OnEnable/OnDisable as it goes live or not, coroutines ended when its object goes inactive.</summary>
		static void Refresh(MonoBehaviour mb)
		{
			if (Loading || mb.destroyed || mb.gameObject.isAsset || !Eligible(mb)) return;
			if (mb.gameObject.activeInHierarchy && !mb.awoken) { mb.awoken = true; Callback(mb, "Awake"); }
			bool live = !mb.destroyed && mb.awoken && mb.m_enabled && mb.gameObject.activeInHierarchy;
			if (live != mb.live) { mb.live = live; Callback(mb, live ? "OnEnable" : "OnDisable"); }
			if (!mb.gameObject.activeInHierarchy) StopCoroutines(mb, null);
		}

		static void Refresh(GameObject root)
		{
			foreach (GameObject g in Subtree(root).ToList())
				foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList()) Refresh(mb);
		}

		internal static void EnabledChanged(Behaviour b) { if (b is MonoBehaviour mb) Refresh(mb); }
		internal static void HierarchyChanged(GameObject go, bool wasActive) { if (wasActive != go.activeInHierarchy) Refresh(go); }

		internal static void SetActive(GameObject go, bool value, bool recursive)
		{
			go.m_active = value;
			if (recursive) foreach (GameObject g in Subtree(go)) g.m_active = value;
			Refresh(go);
		}

		internal static IEnumerable<GameObject> Subtree(GameObject go)
		{
			yield return go;
			foreach (Transform child in go.transform.children.ToList())
				foreach (GameObject g in Subtree(child.gameObject)) yield return g;
		}

		// ---- reflection calls ----
		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (s_methods.TryGetValue((type, name), out MethodInfo found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
			return s_methods[(type, name)] = found;
		}

		internal static object Call(object target, MethodInfo m, object value)
		{
			try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { value }); }
			catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
		}

		static void Callback(MonoBehaviour mb, string method)
		{
			MethodInfo m = FindMethod(mb.GetType(), method);
			if (m == null || m.GetParameters().Length != 0) return;
			try
			{
				if (Call(mb, m, null) is IEnumerator routine) StartCoroutine(mb, routine, method);
			}
			catch (Exception e) { Report(e); }
		}

		internal static void Report(Exception e)
		{
			if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
			string where = (e.StackTrace ?? "").Split('\n').FirstOrDefault()?.Trim();
			Console.WriteLine(e.GetType().Name + ": " + e.Message + " (" + where + ")");
		}

		internal static bool Send(GameObject go, string method, object value)
		{
			bool found = false;
			foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
			{
				MethodInfo m = FindMethod(mb.GetType(), method);
				if (m == null || mb.destroyed) continue;
				found = true;
				try { Call(mb, m, value); }
				catch (Exception e) { Report(e); }
			}
			return found;
		}

		// ---- coroutines and Invoke ----
		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (!mb.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = mb, routine = routine, methodName = name };
			s_coroutines.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			try
			{
				if (!co.routine.MoveNext()) { co.done = true; return; }
			}
			catch (Exception e) { Report(e); co.done = true; return; }
			co.wait = co.routine.Current;
			if (co.wait is WaitForSeconds ws) co.resumeAt = Time.time + ws.seconds;
			co.resumeFrame = co.wait is WaitForEndOfFrame && !s_inEndOfFrame ? Time.frameCount : Time.frameCount + 1;
		}

		static void Resume(Func<Coroutine, bool> due)
		{
			foreach (Coroutine co in s_coroutines.ToList())
			{
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
				if (due(co)) Advance(co);
			}
		}

		internal static void StopCoroutines(MonoBehaviour mb, string name)
		{
			foreach (Coroutine co in s_coroutines)
				if (co.owner == (object)mb && (name == null || co.methodName == name)) co.done = true;
		}

		internal static void Invoke(MonoBehaviour mb, string method, float time) => s_invokes.Add((mb, method, Time.time + time));

		// ---- finding ----
		internal static IEnumerable<Object> FindAll(Type type) =>
			s_scene.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components).Where(c => !c.destroyed && type.IsInstanceOfType(c));

		internal static GameObject Find(string name, bool includeInactive)
		{
			if (name.Contains('/'))
			{
				string[] parts = name.TrimStart('/').Split('/');
				foreach (GameObject g in s_scene.ToList())
					if (!g.destroyed && g.name == parts[0] && (g.transform.parent == null || !name.StartsWith("/")))
					{
						Transform t = FindPath(g.transform, parts, 1, includeInactive);
						if (t != null && (includeInactive || t.gameObject.activeInHierarchy)) return t.gameObject;
					}
				return null;
			}
			return s_scene.FirstOrDefault(g => !g.destroyed && g.name == name && (includeInactive || g.activeInHierarchy));
		}

		internal static Transform FindPath(Transform t, string[] parts, int i, bool includeInactive)
		{
			if (i == parts.Length) return t;
			foreach (Transform child in t.children)
				if (child.name == parts[i] && (includeInactive || child.gameObject.activeSelf))
				{
					Transform found = FindPath(child, parts, i + 1, includeInactive);
					if (found != null) return found;
				}
			return null;
		}

		// ---- Instantiate and Destroy ----
		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null) throw new ArgumentException("The Object you want to instantiate is null.");
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CloneTree(src, map);
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
			copy.name = src.name + "(Clone)";
			copy.transform.localPosition = position ?? src.transform.position;
			copy.transform.localRotation = rotation ?? src.transform.rotation;
			Refresh(copy);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
			go.m_active = src.m_active;
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			foreach (Component c in src.components)
				if (!(c is Transform))
				{
					Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
					Attach(go, nc);
					map[c] = nc;
				}
			foreach (Transform child in src.transform.children)
			{
				GameObject cc = CloneTree(child.gameObject, map);
				cc.transform.m_parent = go.transform;
				go.transform.children.Add(cc.transform);
			}
			return go;
		}

		/// <summary>Copies what the engine serializes: public and [SerializeField] fields of scripts (all
		/// fields of engine components), with references into the copied hierarchy pointed at the copies.</summary>
		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly || !Serializable(f.FieldType)) continue;
					if (t.Assembly != typeof(Engine).Assembly && !f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
					f.SetValue(dst, Remap(f.GetValue(src), map));
				}
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (typeof(Delegate).IsAssignableFrom(t) || t.Assembly == typeof(object).Assembly) return false;
			return t.IsValueType || t.IsDefined(typeof(SerializableAttribute));
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o) return map.TryGetValue(o, out Object m) ? m : o;
			if (value is Array a)
			{
				Array c = (Array)a.Clone();
				if (a.Rank == 1 && !a.GetType().GetElementType().IsValueType)
					for (int i = 0; i < a.Length; i++) c.SetValue(Remap(a.GetValue(i), map), i);
				return c;
			}
			if (value is IList list)
			{
				IList n = (IList)Activator.CreateInstance(value.GetType());
				foreach (object x in list) n.Add(Remap(x, map));
				return n;
			}
			return value;
		}

		internal static void Destroy(Object obj, float t) { if (obj != null) s_destroy.Add((obj, Time.time + t)); }

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			if (obj is GameObject go)
			{
				List<GameObject> all = Subtree(go).ToList();
				foreach (GameObject g in all)
					foreach (Component c in g.components.ToList()) DestroyComponent(c);
				go.transform.m_parent?.children.Remove(go.transform);
				go.transform.m_parent = null;
				foreach (GameObject g in all) g.destroyed = true;
			}
			else if (obj is Component c && !(c is Transform)) { DestroyComponent(c); c.gameObject.components.Remove(c); }
			else obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				if (mb.live) { mb.live = false; Callback(mb, "OnDisable"); }
				StopCoroutines(mb, null);
			}
			// Only OnDisable is sent. Unity also calls OnDestroy on each behaviour whose Awake has
			// run.
			c.destroyed = true;
		}
	}
}
