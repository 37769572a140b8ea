// Stand-in for the SmoothMoves bone animation plug-in. A BoneAnimation plays named clips (Play(0) the
// default, unnamed clip, which also plays when it is enabled); a clip lasts 1 s, or up to its last trigger,
// or `clip=SECONDS`, plays once, and fires the user triggers its prefab lists to the registered delegates.
// Prefab args: `TRIGGER TIME` (default clip), `clip:TRIGGER TIME`, `clip=SECONDS`, comma separated.
// Nothing is drawn. Written from the game's calls; not the plug-in's code.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace SmoothMoves
{
	public class UserTriggerEvent
	{
		public string tag;
	}

	public delegate void UserTriggerDelegate(UserTriggerEvent evt);

	public class BoneAnimationState
	{
		public float length = 1;
		public float time;
		public float speed = 1;
		internal readonly List<KeyValuePair<float, string>> m_triggers = new List<KeyValuePair<float, string>>();

		public float normalizedTime
		{
			get { return time / length; }
			set { time = value * length; }
		}
	}

	public class BoneAnimation : MonoBehaviour
	{
		public bool updateColors;
		public Color meshColor = Color.white;
		string m_args = "";
		Dictionary<string, BoneAnimationState> m_clips;
		UserTriggerDelegate m_delegates;
		string m_playing;
		int m_plays;

		internal override void OnPrefabArgs(string args) { m_args = args; }

		public BoneAnimationState this[string clip]
		{
			get
			{
				if (m_clips == null)
				{
					m_clips = new Dictionary<string, BoneAnimationState>();
					foreach (string entry in m_args.Split(','))
					{
						string e = entry.Trim();
						if (e.Length == 0) continue;
						int eq = e.IndexOf('=');
						if (eq > 0) { State(e.Substring(0, eq)).length = Parse(e.Substring(eq + 1)); continue; }
						string[] words = e.Split(' ');
						int colon = words[0].IndexOf(':');
						BoneAnimationState s = State(colon < 0 ? "" : words[0].Substring(0, colon));
						float at = Parse(words[words.Length - 1]);
						s.m_triggers.Add(new KeyValuePair<float, string>(at, words[0].Substring(colon + 1)));
						if (at > s.length) s.length = at;
					}
				}
				return State(clip);
			}
		}

		BoneAnimationState State(string clip)
		{
			if (!m_clips.TryGetValue(clip, out BoneAnimationState s)) m_clips[clip] = s = new BoneAnimationState();
			return s;
		}

		static float Parse(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }

		public bool Play(string clip)
		{
			this[clip].time = 0;
			m_playing = clip;
			m_plays++;
			return true;
		}

		public bool Play(PlayMode mode) { return Play(""); }

		public void Stop() { m_playing = null; }

		public bool IsPlaying(string clip) { return m_playing == clip; }

		public void SetMeshColor(Color color) { meshColor = color; }

		public void RegisterUserTriggerDelegate(UserTriggerDelegate d) { m_delegates += d; }

		void OnEnable() { Play(""); }

		void Update()
		{
			if (m_playing == null) return;
			BoneAnimationState s = this[m_playing];
			float before = s.time;
			s.time += Time.deltaTime * s.speed;
			int plays = m_plays;
			foreach (KeyValuePair<float, string> trigger in s.m_triggers.ToArray())
			{
				if (trigger.Key > s.time || (trigger.Key <= before && before > 0)) continue;
				if (m_delegates != null) m_delegates(new UserTriggerEvent { tag = trigger.Value });
				if (plays != m_plays || m_playing == null) return;
			}
			if (s.time >= s.length)
			{
				s.time = s.length;
				m_playing = null;
			}
		}
	}

	public class Sprite : MonoBehaviour { }
}
