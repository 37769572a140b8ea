// Stand-in for the Unity engine's Component, Behaviour, MonoBehaviour and Transform (no rotation:
// position = parent position + parent scale * localPosition). Written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_go;

		public GameObject gameObject { get { return m_go; } }
		public Transform transform { get { return m_go.transform; } }
		public override string name { get { return m_go.name; } set { m_go.name = value; } }
		public string tag { get { return m_go.tag; } set { m_go.tag = value; } }

		public Collider collider { get { return m_go.collider; } }
		public Camera camera { get { return m_go.camera; } }
		public AudioSource audio { get { return m_go.audio; } }

		public T GetComponent<T>() where T : class { return m_go.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : class { return m_go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : class { return m_go.GetComponentsInChildren<T>(); }

		public void SendMessage(string methodName, SendMessageOptions options) { m_go.SendMessage(methodName, options); }

		/// <summary>Called by the stand-ins when the component is added (not when a prefab is copied).</summary>
		internal virtual void OnAttach() { }

		/// <summary>The arguments that a plain-text prefab gives the component, as in `BoxCollider(60 100)`.</summary>
		internal virtual void OnPrefabArgs(string args) { }
	}

	public class Behaviour : Component
	{
		bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set { m_enabled = value; if (this is MonoBehaviour mb) Engine.Refresh(mb); }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken, m_onEnabled, m_started;

		/// <summary>
		/// As in Unity, the routine runs at once up to its first yield, but here only a yielded
		/// WaitForSeconds delays it. Any other value, a Coroutine included, resumes it next frame,
		/// where Unity would wait for that Coroutine to finish.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var co = new Coroutine { m_owner = this, m_routine = routine };
			Engine.s_coroutines.Add(co);
			Engine.Resume(co);
			return co;
		}
	}

	public sealed class Transform : Component
	{
		Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1, 1, 1);

		public Transform parent
		{
			get { return m_parent; }
			set
			{
				Vector3 pos = position;
				m_parent?.m_children.Remove(this);
				m_parent = value;
				m_parent?.m_children.Add(this);
				position = pos;
				Engine.Refresh(gameObject);
			}
		}

		public Transform root { get { return m_parent == null ? this : m_parent.root; } }

		public Vector3 lossyScale
		{
			get { return m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale); }
		}

		public Vector3 position
		{
			get { return m_parent == null ? localPosition : m_parent.position + Vector3.Scale(m_parent.lossyScale, localPosition); }
			set
			{
				if (m_parent == null) { localPosition = value; return; }
				Vector3 s = m_parent.lossyScale, d = value - m_parent.position;
				localPosition = new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
			}
		}

		static float Div(float a, float b) { return b == 0 ? 0 : a / b; }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal float m_waitUntil;
		internal int m_frame;
		internal bool m_done;
	}
}
