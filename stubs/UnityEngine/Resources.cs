// Stand-in for the Unity engine's Resources: reads the Resources folder next to the program. NAME.prefab is a
// plain-text prefab (one object a line, two spaces a level: `name #Tag: Component, Component(args)`),
// NAME.png a Texture2D sized from its header, any other NAME.* a TextAsset. Not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
		public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string path)
		{
			if (s_cache.TryGetValue(path, out Object cached)) return cached;
			string full = Path.Combine(Root, path), dir = Path.GetDirectoryName(full), file = Path.GetFileName(full);
			Object asset = null;
			if (File.Exists(full + ".prefab")) asset = ParsePrefab(file, File.ReadAllLines(full + ".prefab"));
			else if (File.Exists(full + ".png"))
			{
				byte[] png = File.ReadAllBytes(full + ".png");
				asset = new Texture2D { name = file, width = BigEndian(png, 16), height = BigEndian(png, 20) };
			}
			else if (Directory.Exists(dir))
			{
				string found = Directory.GetFiles(dir, file + ".*").FirstOrDefault();
				if (found != null) asset = new TextAsset { name = file, text = File.ReadAllText(found) };
			}
			s_cache[path] = asset;
			return asset;
		}

		/// <summary>
		/// Does nothing here and returns void, whereas Unity's frees the assets nothing references
		/// and returns an AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets() { }

		static int BigEndian(byte[] b, int at) { return b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]; }

		static GameObject ParsePrefab(string file, string[] lines)
		{
			var stack = new List<GameObject>();
			Engine.s_assetDepth++;
			try
			{
				foreach (string line in lines.Where(l => l.Trim().Length > 0))
				{
					int level = (line.Length - line.TrimStart(' ').Length) / 2;
					List<string> parts = Split(line.Trim(), ':');
					string head = parts[0].Trim(), tag = null;
					int hash = head.IndexOf(" #");
					if (hash >= 0) { tag = head.Substring(hash + 2).Trim(); head = head.Substring(0, hash).Trim(); }
					var go = new GameObject(stack.Count == 0 ? file : head);
					if (tag != null) go.tag = tag;
					stack.RemoveRange(level, stack.Count - level);
					if (level > 0) go.transform.parent = stack[level - 1].transform;
					stack.Add(go);
					string comps = parts.Count > 1 ? string.Join(":", parts.Skip(1)) : "";
					foreach (string entry in Split(comps, ',').Select(c => c.Trim()).Where(c => c.Length > 0))
					{
						int open = entry.IndexOf('(');
						string typeName = open < 0 ? entry : entry.Substring(0, open).Trim();
						Component c = go.AddComponent(ComponentType(typeName));
						if (open >= 0) c.OnPrefabArgs(entry.Substring(open + 1, entry.LastIndexOf(')') - open - 1));
					}
				}
			}
			finally { Engine.s_assetDepth--; }
			return stack[0];
		}

		/// <summary>Splits at the separator outside parentheses; a ':' splits only once.</summary>
		static List<string> Split(string text, char separator)
		{
			var parts = new List<string>();
			int depth = 0, start = 0;
			for (int i = 0; i < text.Length; i++)
			{
				if (text[i] == '(') depth++;
				else if (text[i] == ')') depth--;
				else if (text[i] == separator && depth == 0 && (separator != ':' || parts.Count == 0))
				{
					parts.Add(text.Substring(start, i - start));
					start = i + 1;
				}
			}
			parts.Add(text.Substring(start));
			return parts;
		}

		static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

		static Type ComponentType(string name)
		{
			if (s_types.TryGetValue(name, out Type known)) return known;
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
				foreach (Type t in assembly.GetTypes())
					if (t.Name == name && typeof(Component).IsAssignableFrom(t)) return s_types[name] = t;
			throw new ArgumentException("Unknown component in a prefab: " + name);
		}
	}
}
