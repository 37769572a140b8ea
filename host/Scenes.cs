// The host's scene table: builds each scene's root (named after its controller, tagged GameState) and fills
// every public object field that the scene file would fill with a blank placeholder named after the field,
// or after the button it stands for, as the engine player would load it from the scene file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

public static class Scenes
{
	/// <summary>
	/// Per-scene fill settings keyed by field name or "field[index]": array lengths, button names,
	/// and fields or single elements to build deactivated.
	/// </summary>
	class Layout
	{
		public Dictionary<string, int> sizes = new Dictionary<string, int>();
		public Dictionary<string, string> names = new Dictionary<string, string>();
		public HashSet<string> inactive = new HashSet<string>();
	}

	static int s_slot;

	public static void Register()
	{
		// Current-culture parsing and formatting, such as int.Parse in Sizes and string.Format in
		// BuildLobby, then behave alike on every host machine.
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Engine.RegisterScene(0, () => Build<GameToChange>(new Layout()));
		Engine.RegisterScene(2, () => Build<GameTitle>(Title()));
		Engine.RegisterScene(3, BuildLobby);
		Engine.RegisterScene(4, BuildBattle);
		Engine.RegisterScene(5, () => Build<GamePrologue>(new Layout()));
		Engine.RegisterScene(6, () => Build<GameEnding>(new Layout()));
	}

	static Layout Title()
	{
		var l = new Layout();
		// Entries are comma-separated "field count" pairs: m_butSnd 2 makes a two-element array.
		Sizes(l, "m_snd 10, m_butSnd 2, m_panels 4, m_signclr 3");
		Names(l, "m_butSnd[0] butMusic, m_butSnd[1] butSound, m_butOption butOption");
		Inactive(l, "m_panels[1] m_panels[2] m_panels[3]");
		return l;
	}

	static Layout Lobby()
	{
		var l = new Layout();
		Sizes(l, "m_snd 12, m_tutorial_anchor 3, m_panels 9, m_panels_subs 1, m_waveselect 4, m_butslot_shop_shop 16, "
			+ "m_butslot_shop_inven 16, m_shop_gold 3, m_shop_players 4, m_shop_players_disable 4, m_shop_value_option 3, "
			+ "m_shop_itemstate 4, m_smith_players 4, m_smith_itemstate 4, m_butslot_smith_equip 4, m_butslot_smith_inven 16, "
			+ "m_smith_gold 3, m_smith_hero_disable 4, m_smith_equip_disable 4, m_smith_value_option 3, m_smith_disable 16, "
			+ "m_smith_str_status 3, m_home_players 4, m_butslot_home_inven 16, m_home_heropoints 3, m_home_gold 3, "
			+ "m_employs 10, m_skill_players 4, m_butslot_skill 11, m_skill_disable 11, m_skill_gold 3, m_skill_lv 7, "
			+ "m_event_stropt 3");
		// A key without an index names every element of an array field, with the index appended:
		// the four m_butslot_smith_equip slots become butSlot_e0 to butSlot_e3.
		Names(l, "m_butGoBattle butGoBattle, m_butslot_smith_equip butSlot_e, m_butslot_smith_inven butSlot_i, "
			+ "m_smith_players butSmithPlayer, m_home_players butSelectHeroCur, m_butslot_home_inven butSelectHeroR, "
			+ "m_skill_players butSkillHero, m_butslot_skill butSkillSelectl, m_smith_upgrade butSmithUpgrade, "
			+ "m_skill_upgrade butSkillUpgrade, m_shop_buysell butBuySell, m_event_battle butMissonYES");
		Inactive(l, "m_panels[1] m_panels[2] m_panels[3] m_panels[4] m_panels[5] m_panels[6] m_panels[7] m_panels[8] "
			+ "m_tutorial_anchor m_dragitem m_wavechoice m_smith_magicbackground");
		return l;
	}

	static Layout Battle()
	{
		var l = new Layout();
		Sizes(l, "m_snd 45, m_butActiveSkill 3, m_slidActiveskill 3");
		Names(l, "m_butActiveSkill butActiveSkill, m_butTempGameClear butTempGameClear");
		// m_panels has no size here, so it takes the default length 2, and m_panels[1], which
		// BuildBattle uses, exists.
		Inactive(l, "m_panels[1] m_imggameclear m_strGold m_strCatnip m_bootyicon m_bootyitem");
		return l;
	}

	/// <summary>The lobby also holds the world map's wave buttons butWave00... under each m_waveselect[w], and the
	/// billing's listener.</summary>
	static void BuildLobby()
	{
		GameLobby lobby = Build<GameLobby>(Lobby());
		for (int w = 0; w < lobby.m_waveselect.Length; w++)
		{
			var info = new RegenData();
			info.read_areainfo(w);
			for (int b = 0; b < info.wavecount; b++)
			{
				GameObject wave = Button(string.Format("butWave{0:00}", b));
				wave.transform.parent = lobby.m_waveselect[w].transform;
				// The world position is set after parenting: area w = 1, wave b = 2 lands at
				// (2200, -3100), below Place's grid, which starts at y 1000.
				wave.transform.position = new Vector3(2000 + 100 * b, -3000 - 100 * w, 0);
			}
		}
		new GameObject("GoogleIABEventListener").AddComponent<GoogleIABEventListener>();
	}

	/// <summary>The battle's pause panel m_panels[1] holds butResume and butEscape, clickable while it shows.</summary>
	static void BuildBattle()
	{
		GameRuns runs = Build<GameRuns>(Battle());
		foreach (string name in new[] { "butResume", "butEscape" })
			Button(name).transform.parent = runs.m_panels[1].transform;
	}

	static void Sizes(Layout l, string list)
	{
		foreach (string entry in list.Split(','))
		{
			string[] p = entry.Trim().Split(' ');
			l.sizes[p[0]] = int.Parse(p[1]);
		}
	}

	static void Names(Layout l, string list)
	{
		foreach (string entry in list.Split(','))
		{
			string[] p = entry.Trim().Split(' ');
			l.names[p[0]] = p[1];
		}
	}

	static void Inactive(Layout l, string list) { l.inactive.UnionWith(list.Split(' ')); }

	static T Build<T>(Layout l) where T : MonoBehaviour
	{
		// Reset so that each scene's placeholders start from Place's first grid slot.
		s_slot = 0;
		var root = new GameObject(typeof(T).Name) { tag = "GameState" };
		T ctl = root.AddComponent<T>();
		foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			Type t = f.FieldType;
			// GetValue gives a plain reference, so a field already holding a value, from a field
			// initializer for example, is kept; only null fields are filled.
			if (f.GetValue(ctl) != null) continue;
			if (t.IsArray && typeof(UnityEngine.Object).IsAssignableFrom(t.GetElementType()))
			{
				// Length comes from sizes, else 2: Title's m_snd gets 10 placeholders, and an
				// unlisted array gets two.
				Array a = Array.CreateInstance(t.GetElementType(), l.sizes.TryGetValue(f.Name, out int n) ? n : 2);
				for (int i = 0; i < a.Length; i++) a.SetValue(Placeholder(t.GetElementType(), f.Name, i, l), i);
				f.SetValue(ctl, a);
			}
			else if (typeof(UnityEngine.Object).IsAssignableFrom(t)) f.SetValue(ctl, Placeholder(t, f.Name, -1, l));
		}
		return ctl;
	}

	static UnityEngine.Object Placeholder(Type type, string field, int index, Layout l)
	{
		string item = index < 0 ? field : field + "[" + index + "]";
		// Lookup order is the exact element key, then the field's name plus the index, else the
		// key itself. Title's m_butSnd[1] gives butSound, Lobby's m_butslot_skill[3] gives
		// butSkillSelectl3, and Title's m_snd[3] stays m_snd[3]. For a single field the key is the
		// field name, so the first lookup decides.
		string name = l.names.TryGetValue(item, out string n) ? n : l.names.TryGetValue(field, out n) ? n + index : item;
		if (!typeof(Component).IsAssignableFrom(type))
		{
			var asset = (UnityEngine.Object)Activator.CreateInstance(type);
			asset.name = name;
			return asset;
		}
		GameObject go = name != item ? Button(name) : Place(new GameObject(name));
		// An existing component is reused, as with Transform on every GameObject or UIImageButton
		// and GameButtonClick on a button, so a type is never added twice.
		Component c = go.GetComponent(type) ?? go.AddComponent(type);
		// For Camera, whose ScreenPointToRay subtracts half of the 960 x 640 screen, this maps
		// screen (0, 0) to world (0, -640) and (960, 640) to (960, 0), clear of Place's grid at x
		// 2000 and up.
		if (c is Camera || c is EasyMotion2D.Camera2D || c is UICamera) go.transform.position = new Vector3(480, -320, 0);
		if (l.inactive.Contains(item) || l.inactive.Contains(field)) go.SetActive(false);
		return c;
	}

	static GameObject Place(GameObject go)
	{
		// Fifty slots a row, 100 apart: slot 0 sits at (2000, 1000) and slot 51 at (2100, 1100),
		// so no two placed objects share a spot.
		go.transform.position = new Vector3(2000 + 100 * (s_slot % 50), 1000 + 100 * (s_slot / 50), 0);
		s_slot++;
		return go;
	}

	/// <summary>A button of the scene: an NGUI image button that reports its clicks to the GameState.</summary>
	public static GameObject Button(string name)
	{
		GameObject go = Place(new GameObject(name));
		go.AddComponent<UIImageButton>();
		go.AddComponent<GameButtonClick>();
		return go;
	}
}
