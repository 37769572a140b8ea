// The host's commands, one a line: wait, click, tap, drag, key, network, show, quit (see README.md).
// Touches are given at the screen point that shows the object through a camera at (480, -320).
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

public class Commands
{
	/// <summary>Runs one command line; false once the player should stop.</summary>
	public bool Execute(string line)
	{
		string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#")) return true;
		Engine.Print("> " + line.Trim());
		switch (w[0])
		{
			case "wait": Engine.Run(Number(w[1])); break;
			case "click": Click(w[1]); break;
			case "tap": Touch(Screen(w[1]), Screen(w[1])); break;
			case "drag": Touch(Screen(w[1]), w.Length > 3 ? new Vector2(Number(w[2]), Number(w[3]) + 640) : Screen(w[2])); break;
			case "key":
				Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1]), true);
				Engine.Step();
				Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1]), false);
				break;
			case "network":
				Application.internetReachability = w[1] == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
				break;
			case "show": Show(w.Length > 1 ? w[1] : ""); break;
			case "quit": return false;
			default: Engine.Print("unknown command: " + w[0]); break;
		}
		return !Engine.Quitting;
	}

	static float Number(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }

	static GameObject Named(string name)
	{
		return Engine.Objects().Where(o => o.name == name).OrderBy(o => o.activeInHierarchy ? 0 : 1).FirstOrDefault();
	}

	/// <summary>Press and release: OnPress(true), a frame, OnPress(false) and OnClick, a frame.</summary>
	void Click(string name)
	{
		GameObject go = Named(name);
		if (go == null)
		{
			go = Scenes.Button(name);
			Engine.Step();
		}
		if (!go.activeInHierarchy || (go.collider != null && !go.collider.enabled))
		{
			Engine.Print(name + " is not clickable");
			return;
		}
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		Engine.Step();
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		Engine.Step();
	}

	static Vector2 Screen(string name)
	{
		GameObject go = GameObject.Find(name);
		if (go == null) throw new ArgumentException("no active object " + name);
		Vector3 p = go.transform.position;
		return new Vector2(p.x, p.y + 640);
	}

	/// <summary>A finger down at from, moved to to over six frames, then lifted.</summary>
	static void Touch(Vector2 from, Vector2 to)
	{
		for (int i = 0; i <= 6; i++)
		{
			float t = i / 6f;
			Input.SetTouch(new Vector2(from.x + (to.x - from.x) * t, from.y + (to.y - from.y) * t));
			Engine.Step();
		}
		Input.Clear();
		Engine.Step();
	}

	static void Show(string text)
	{
		foreach (GameObject go in Engine.Objects())
		{
			if (!go.activeInHierarchy || !go.name.Contains(text) || IsPart(go)) continue;
			var sb = new StringBuilder(go.name + " " + go.transform.position);
			UIImageButton button = go.GetComponent<UIImageButton>();
			UISprite sprite = go.GetComponentInChildren<UISprite>();
			if (sprite != null && sprite.spriteName != null) sb.Append(" sprite=" + sprite.spriteName);
			if (go.GetComponent<UILabel>() is UILabel label && label.text != null) sb.Append(" text=\"" + label.text + "\"");
			if (go.GetComponent<UISysFontLabel>() is UISysFontLabel sys && sys.Text != null) sb.Append(" text=\"" + sys.Text.Replace("\n", "$") + "\"");
			if (go.GetComponent<UICheckbox>() is UICheckbox check) sb.Append(" checked=" + check.isChecked);
			if (go.GetComponent<UISlider>() is UISlider slider) sb.Append(" value=" + slider.sliderValue.ToString("0.##", CultureInfo.InvariantCulture));
			if (go.GetComponent<GClient>() is GClient actor) sb.Append(" hp=" + actor.m_chp + "/" + actor.m_mhp);
			if (button != null && (go.collider == null || !go.collider.enabled)) sb.Append(" (disabled)");
			Engine.Print(sb.ToString());
		}
	}

	/// <summary>The parts that a button or a slider is drawn with are shown on its own line.</summary>
	static bool IsPart(GameObject go)
	{
		Transform parent = go.transform.parent;
		return parent != null && (parent.GetComponent<UISlider>() != null || parent.GetComponent<UIImageButton>() != null);
	}
}
