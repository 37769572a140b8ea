// Stand-in for the Unity player loop: the scene list, object lifetimes (Awake, OnEnable, Start, Update,
// LateUpdate, OnGUI, OnDisable, OnDestroy), coroutines, SendMessage and prefab copies. The host and the
// tests drive it with Reset, RegisterScene and Step. Not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		internal static int s_assetDepth, s_cloneDepth, s_buildDepth;
		static readonly Dictionary<int, Action> s_scenes = new Dictionary<int, Action>();
		static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
		internal static int s_pendingLevel = -1;

		/// <summary>One frame of game time before Time.timeScale: the host runs 30 frames a second.</summary>
		public const float FrameStep = 1f / 30f;
		public static int FrameCount;
		public static bool Quitting;
		/// <summary>Where Debug.Log lines, sounds, opened addresses and purchases are printed.</summary>
		public static TextWriter Out = Console.Out;
		/// <summary>Exceptions and error lines logged since the last Reset.</summary>
		public static readonly List<string> Errors = new List<string>();

		public static void RegisterScene(int index, Action build) { s_scenes[index] = build; }

		/// <summary>Destroys every object and clears the frame state, as a fresh start of the player.</summary>
		public static void Reset()
		{
			foreach (GameObject go in s_objects.ToArray()) DestroyNow(go);
			s_objects.Clear();
			s_coroutines.Clear();
			s_pendingLevel = -1;
			Errors.Clear();
			FrameCount = 0;
			Quitting = false;
			Time.time = 0;
			Time.timeScale = 1;
			Input.Clear();
			Application.loadedLevel = -1;
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		}

		public static void Print(string line) { Out.WriteLine(line); }

		internal static void LogException(Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			string text = string.Join("\n", e.ToString().Split('\n').Take(6));
			Errors.Add(text);
			Print("Exception: " + text);
		}

		internal static IEnumerable<GameObject> Live() { return s_objects.ToArray().Where(o => !o.m_destroyed); }

		/// <summary>Every object in the scenes, active or not, in creation order (the host's show and click).</summary>
		public static GameObject[] Objects() { return Live().ToArray(); }

		/// <summary>Runs one frame: Start, Update, coroutines, LateUpdate, OnGUI, then a level load.</summary>
		public static void Step()
		{
			FrameCount++;
			// Unlike Unity's measured frame time, deltaTime is a fixed FrameStep times timeScale,
			// so each Step at scale 1 advances game time by exactly 1/30 second.
			Time.deltaTime = FrameStep * Time.timeScale;
			Time.time += Time.deltaTime;

			foreach (MonoBehaviour mb in Behaviours())
				if (!mb.m_started) { mb.m_started = true; Call(mb, "Start"); }
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.m_started) Call(mb, "Update");
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (co.m_done || co.m_frame == FrameCount) continue;
				if (co.m_owner.m_destroyed || !co.m_owner.gameObject.m_live) { co.m_done = true; continue; }
				if (Time.time >= co.m_waitUntil) Resume(co);
			}
			s_coroutines.RemoveAll(c => c.m_done);
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.m_started) Call(mb, "LateUpdate");
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.m_started) Call(mb, "OnGUI");

			if (s_pendingLevel >= 0) LoadNow();
		}

		/// <summary>Runs that much game time (frames of FrameStep), or until the player quits.</summary>
		public static void Run(float seconds)
		{
			int frames = (int)Math.Round(seconds / FrameStep);
			for (int i = 0; i < frames && !Quitting; i++) Step();
		}

		static IEnumerable<MonoBehaviour> Behaviours()
		{
			foreach (GameObject go in Live())
				foreach (Component c in go.m_components.ToArray())
					if (c is MonoBehaviour mb && go.m_live && mb.m_onEnabled && !mb.m_destroyed)
						yield return mb;
		}

		static void LoadNow()
		{
			int level = s_pendingLevel;
			s_pendingLevel = -1;
			foreach (GameObject go in Live())
				if (go.transform.parent == null && !go.m_keepOnLoad) DestroyNow(go);
			if (!s_scenes.ContainsKey(level))
			{
				Debug.LogError("Level " + level + " couldn't be loaded");
				return;
			}
			Application.loadedLevel = level;
			s_buildDepth++;
			try { s_scenes[level](); }
			finally { s_buildDepth--; }
			foreach (GameObject go in Live())
				if (go.transform.parent == null) Refresh(go);
		}

		/// <summary>Applies an object's active state to it and its children: Awake, OnEnable, OnDisable.</summary>
		internal static void Refresh(GameObject go)
		{
			bool live = !go.m_asset && !go.m_destroyed && s_buildDepth == 0 && s_cloneDepth == 0 && go.activeInHierarchy;
			if (live != go.m_live)
			{
				go.m_live = live;
				foreach (Component c in go.m_components.ToArray())
				{
					if (go.m_live != live) break;
					if (!(c is MonoBehaviour mb) || mb.m_destroyed) continue;
					if (live) Wake(mb);
					else if (mb.m_onEnabled) { mb.m_onEnabled = false; Call(mb, "OnDisable"); }
				}
			}
			foreach (Transform t in go.transform.m_children.ToArray()) Refresh(t.gameObject);
		}

		internal static void Refresh(MonoBehaviour mb)
		{
			if (!mb.m_awoken || !mb.gameObject.m_live) return;
			if (mb.enabled && !mb.m_onEnabled) { mb.m_onEnabled = true; Call(mb, "OnEnable"); }
			else if (!mb.enabled && mb.m_onEnabled) { mb.m_onEnabled = false; Call(mb, "OnDisable"); }
		}

		internal static void Wake(MonoBehaviour mb)
		{
			if (!mb.m_awoken) { mb.m_awoken = true; Call(mb, "Awake"); }
			if (mb.enabled && !mb.m_onEnabled && mb.gameObject.m_live && !mb.m_destroyed)
			{
				mb.m_onEnabled = true;
				Call(mb, "OnEnable");
			}
		}

		internal static void Resume(Coroutine co)
		{
			co.m_frame = FrameCount;
			bool more;
			try { more = co.m_routine.MoveNext(); }
			catch (Exception e) { LogException(e); more = false; }
			if (!more) { co.m_done = true; return; }
			object y = co.m_routine.Current;
			if (y is WaitForSeconds w) co.m_waitUntil = Time.time + w.m_seconds;
		}

		static MethodInfo Find(Type type, string name, Type argType)
		{
			string key = type.FullName + ":" + name + ":" + argType;
			if (s_methods.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo[] ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && m.GetParameters().Length <= 1).ToArray();
				found = ms.FirstOrDefault(m => m.GetParameters().Length == 1 && argType != null && m.GetParameters()[0].ParameterType.IsAssignableFrom(argType))
					?? ms.FirstOrDefault(m => m.GetParameters().Length == 0)
					?? ms.FirstOrDefault();
			}
			s_methods[key] = found;
			return found;
		}

		internal static void Call(MonoBehaviour mb, string name)
		{
			MethodInfo m = Find(mb.GetType(), name, null);
			if (m == null || m.GetParameters().Length > 0) return;
			try { m.Invoke(mb, null); }
			catch (Exception e) { LogException(e); }
		}

		/// <summary>SendMessage to one script: a method without a parameter is called without the value.</summary>
		internal static bool Send(MonoBehaviour mb, string name, object value)
		{
			MethodInfo m = Find(mb.GetType(), name, value?.GetType());
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
			{
				Type pt = ps[0].ParameterType;
				object arg = value ?? (ps[0].HasDefaultValue ? ps[0].DefaultValue : pt.IsValueType ? Activator.CreateInstance(pt) : null);
				args = new[] { arg };
			}
			try { m.Invoke(mb, args); }
			catch (Exception e) { LogException(e); }
			return true;
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			if (obj is Transform tr) obj = tr.gameObject;
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform.m_children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.m_components.ToArray()) End(c);
				go.transform.parent?.m_children.Remove(go.transform);
				go.transform.m_destroyed = true;
				go.m_destroyed = true;
				go.m_live = false;
				s_objects.Remove(go);
			}
			else if (obj is Component comp)
			{
				End(comp);
				comp.gameObject.m_components.Remove(comp);
			}
			else obj.m_destroyed = true;
		}

		static void End(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				if (mb.m_onEnabled) { mb.m_onEnabled = false; Call(mb, "OnDisable"); }
				if (mb.m_awoken) Call(mb, "OnDestroy");
			}
			c.m_destroyed = true;
		}

		/// <summary>Instantiate: copies the tree, its components and their plain and object fields.</summary>
		internal static GameObject Clone(GameObject src)
		{
			var map = new Dictionary<Object, Object>();
			GameObject root;
			s_cloneDepth++;
			try
			{
				root = CloneTree(src, null, map);
				root.name = src.name + "(Clone)";
				foreach (var pair in map)
					if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
			}
			finally { s_cloneDepth--; }
			Refresh(root);
			return root;
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name) { tag = src.tag };
			if (!src.activeSelf) go.SetActive(false);
			if (parent != null) go.transform.parent = parent;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localScale = src.transform.localScale;
			map[src] = go;
			map[src.transform] = go.transform;
			foreach (Component c in src.m_components)
			{
				if (c is Transform) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.m_go = go;
				go.m_components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.transform.m_children) CloneTree(child.gameObject, go.transform, map);
			return go;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
			// Copies value-type, string and engine-object fields, private ones included and
			// readonly ones skipped. Arrays, lists and other references keep what the new
			// instance's own initializers gave, whereas Unity's Instantiate copies serialized
			// arrays and lists and copies no non-serialized private fields.
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly) continue;
					object v = f.GetValue(from);
					if (v is Object o) f.SetValue(to, map.TryGetValue(o, out Object m) ? m : o);
					else if (f.FieldType.IsValueType || f.FieldType == typeof(string)) f.SetValue(to, v);
				}
		}
	}
}
