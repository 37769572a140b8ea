// The battle: heroes and monsters in GameRuns as the host builds it, played through the host's commands from
// the lobby as a new player, and the rules the fight rests on.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test builds its own Harness through Battle, but the game's statics (define,
/// GameRuns.m_state, GPlayer.m_selecthero, GClient lists) are shared between tests, so each test
/// ends by asserting that Engine.Errors stayed empty.
/// </summary>
public class BattleTests
{
	/// <summary>A new player in the battle of a wave of world 0, the earlier waves cleared, the heroes at
	/// their posts and no monster out yet.</summary>
	static Harness Battle(int wave = 0, Action setup = null)
	{
		var h = new Harness();
		// The clicks and waits lead from the lobby into the world map; clears and setup changes
		// are written afterwards and saved before the wave is picked, so the lobby reads them when
		// the wave button is clicked.
		h.Run("click butGoBattle", "wait 4", "click butNext", "wait 4");
		for (int w = 0; w < wave; w++) define._waveclear[w] = 1;
		setup?.Invoke();
		define.Instance.save_information();
		// wave.ToString("00") gives names such as butWave05; wave 10 is confirmed with
		// butMissonYES instead of butGoBattle, and the 9.5 seconds end before the first monster
		// comes out.
		h.Run("click butWave" + wave.ToString("00"), wave == 10 ? "click butMissonYES" : "click butGoBattle", "wait 9.5");
		Assert.NotNull(Harness.Scene<GameRuns>());
		return h;
	}

	/// <summary>
	/// The slot indexes define.Instance.m_players, so Hero(0) is the first hero placed and Hero(1)
	/// the second.
	/// </summary>
	static GPlayer Hero(int slot) { return define.Instance.m_players[slot].GetComponent<GPlayer>(); }

	/// <summary>
	/// Every object tagged Mob is read as its GClient, dead or alive, in the order
	/// FindGameObjectsWithTag gives.
	/// </summary>
	static GClient[] Mobs() { return GameObject.FindGameObjectsWithTag("Mob").Select(o => o.GetComponent<GClient>()).ToArray(); }

	static void Until(Harness h, Func<bool> done, float seconds = 60)
	{
		// Steps the game 0.1 seconds at a time until done holds or the time is spent; 60 seconds
		// allow about 600 steps, and the final assert turns a time-out into a failure instead of a
		// test that goes on in the wrong state.
		for (float t = 0; t < seconds && !done(); t += 0.1f) h.Run("wait 0.1");
		Assert.True(done());
	}

	[Fact]
	public void The_first_wave_is_fought_through_to_the_clear_which_pays_and_saves()
	{
		var h = Battle();
		BattleData.arrays[0].maxno = 4;	// its list holds 3
		GPlayer hero = Hero(0);
		// The first hero starts at its post, idle and at full health.
		Assert.Equal(new Vector3(480, -320, 100), hero.transform.position);
		Assert.Equal(GClient.State.Idle, hero.m_state);
		Assert.Equal(hero.m_mhp, hero.m_chp);
		Assert.Empty(Mobs());
		int coin = define._coin, catnip = define._catnip;

		// A monster below full health shows the fight has begun, and by then the hero must have
		// chosen a target.
		Until(h, () => Mobs().Any(m => m.m_chp < m.m_mhp));
		Assert.NotNull(hero.m_target);
		Until(h, () => Harness.Scene<GameRuns>() != null && GameRuns.m_state == GameRuns.GameState.GameClear, 120);
		Assert.NotNull(GameObject.Find("gameclear(Clone)"));
		// no pause on the clear screen, so no resume that would clear and pay again
		h.Run("click butPause", "click butResume", "wait 1");
		Assert.Equal(GameRuns.GameState.GameClear, GameRuns.m_state);
		// Splitting the log on the phrase gives two pieces only when it appears exactly once, so
		// the clear was announced once.
		Assert.Equal(2, h.Log.Split("Game Clear!!!").Length);
		Assert.Equal(GClient.State.Victory, hero.m_state);
		// Wave 0 pays 40 coins and 3 catnip, and the clear is both in define._waveclear and in the
		// saved "waveclear" string.
		Assert.Equal(coin + 40, define._coin);
		Assert.Equal(catnip + 3, define._catnip);
		Assert.Equal(1, define._waveclear[0]);
		Assert.StartsWith("1,", PlayerPrefs.GetString("waveclear"));
		// Eleven seconds after the clear the game is back in the lobby with the heroes hidden.
		h.Run("wait 11");
		Assert.NotNull(Harness.Scene<GameLobby>());
		Assert.False(hero.gameObject.activeSelf);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void A_tapped_hero_is_selected_and_dragging_it_targets_moves_or_warps_it()
	{
		// _skillLv holds 11 entries for each hero slot, so 1 * 11 + 7 is entry 18, the one that
		// the asserts below show gives the archer passive 82.
		var h = Battle(0, () => define._skillLv[1 * 11 + 7] = 1);
		GPlayer knight = Hero(0), archer = Hero(1);
		GameRuns runs = Harness.Scene<GameRuns>();
		// Tapping selects the hero and shows only its first active skill button, with sprite
		// skill01.
		h.Run("tap army00(Clone)");
		Assert.Same(knight.gameObject, GPlayer.m_selecthero);
		Assert.NotNull(GameObject.Find("herochoiced(Clone)"));
		Assert.True(runs.m_butActiveSkill[0].gameObject.activeSelf);
		Assert.Equal("skill01", runs.m_butActiveSkill[0].normalSprite);
		Assert.False(runs.m_butActiveSkill[1].gameObject.activeSelf);

		// passive 82, its time come: the archer stands at the point at once
		Assert.True(archer.find_passiveskill(82));
		// Setting the warp timer to WARPTIME makes the warp ready; after the drag the hero stands
		// at the point with z 10 and the timer has started again.
		archer.m_timer_warp = GPlayer.WARPTIME;
		h.Run("drag army01(Clone) 600 -250");
		Assert.Same(archer.gameObject, GPlayer.m_selecthero);
		Assert.Equal(new Vector3(600, -250, 10), archer.transform.position);
		Assert.True(archer.m_timer_warp < 0.5f);
		Assert.NotNull(GameObject.Find("antifar(Clone)"));

		// without it the knight walks there
		h.Run("drag army00(Clone) 400 -500");
		Assert.Equal(GClient.State.Move, knight.m_state);
		Assert.Null(knight.m_target);
		h.Run("wait 1");
		Assert.True(Vector2.Distance(knight.transform.position, new Vector2(400, -500)) < 100);

		// Once two monsters are out and the knight aims at one, dragging it onto the other's
		// position makes that other its target.
		Until(h, () => Mobs().Length == 2 && knight.m_target != null);
		GClient other = Mobs().First(m => m.gameObject != knight.m_target);
		Vector3 at = other.transform.position;
		h.Run("drag army00(Clone) " + at.x + " " + at.y);
		Assert.Same(other.gameObject, knight.m_target);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void A_skill_cools_down_then_its_button_freezes_the_field_and_the_skill_lands()
	{
		// Putting hero 2 into the second place is what makes Hero(1) the one tapped as
		// army02(Clone) further down.
		var h = Battle(0, () => define._players[1] = 2);
		GPlayer knight = Hero(0);
		GameRuns runs = Harness.Scene<GameRuns>();
		float cooltime = knight.m_activeskill[0].cooltime;
		h.Run("tap army00(Clone)");
		// cooling down: the veil shows and the button does nothing
		Assert.True(knight.m_timer_skill[0] < cooltime);
		Assert.True(runs.m_slidActiveskill[0].gameObject.activeSelf);
		h.Run("click butActiveSkill0");
		Assert.Equal(0f, GameRuns.m_timer_skillrunning);

		// ready: a signal of one frame, which hides the veil
		Until(h, () => knight.m_target != null && knight.m_timer_skill[0] > cooltime - 0.2f);
		Until(h, () => knight.m_sign_skill[0] > 0 || !runs.m_slidActiveskill[0].gameObject.activeSelf, 1);
		// Two steps: in one the ready sign is raised and in the next it is cleared, after which
		// the timer rests at cooltime and the veil is hidden.
		Engine.Step();
		Engine.Step();
		Assert.Equal(0, knight.m_sign_skill[0]);
		Assert.Equal(cooltime, knight.m_timer_skill[0]);
		Assert.False(runs.m_slidActiveskill[0].gameObject.activeSelf);

		// frozen or stunned: no skill
		knight.set_badstatus(0.2f);
		h.Run("click butActiveSkill0");
		Assert.Equal(0f, GameRuns.m_timer_skillrunning);
		// The 0.3 seconds outlast the 0.2-second bad status, so the next click works.
		h.Run("wait 0.3");

		GClient target = knight.m_target.GetComponent<GClient>();
		Vector3 at = target.transform.position;
		int hp = target.m_chp;
		// While the skill runs the field is frozen, so the target stays where it was and its
		// health only drops once the blow lands.
		h.Run("click butActiveSkill0", "wait 0.3");
		Assert.True(GameRuns.m_timer_skillrunning > 0);
		Assert.Equal(0f, knight.m_timer_skill[0]);
		Assert.Equal(at, target.transform.position);
		Assert.NotNull(GameObject.Find("skillready(Clone)"));
		h.Run("wait 0.4");
		Assert.Equal(GClient.State.Skill00, knight.m_state);
		Assert.NotNull(GameObject.Find("skilleft01(Clone)"));
		Assert.Equal(hp, target.m_chp);
		h.Run("wait 0.35");
		// The blow is m_atk times get_point, rounded, less the target's defence; for example m_atk
		// 40 and a point of 2.5 give 100, so a target with defence 30 loses 70, and Math.Max keeps
		// health from going below zero.
		int point = Mathf.RoundToInt(knight.m_atk * knight.m_activeskill[0].get_point());
		Assert.Equal(Math.Max(0, hp - (point - target.m_def)), target.m_chp);
		Assert.NotNull(GameObject.Find("damagezone(Clone)"));
		Assert.Equal(at, target.transform.position);
		h.Run("wait 1");
		// About two seconds after the click the freeze is over, the knight has left Skill00 and
		// the veil is back.
		Assert.Equal(0f, GameRuns.m_timer_skillrunning);
		Assert.NotEqual(GClient.State.Skill00, knight.m_state);
		Assert.True(runs.m_slidActiveskill[0].gameObject.activeSelf);

		// a skill that needs its target in front is held for the hero that began it while another is
		// picked, and its freeze runs out when no hero is picked
		GPlayer spear = Hero(1);
		Until(h, () => spear.m_target != null);
		// Standing 300 to the right of its target leaves the spear without its target in front, so
		// its skill is held and not used at once.
		spear.transform.position = spear.m_target.transform.position + new Vector3(300, 0, 0);
		spear.m_timer_skill[0] = spear.m_activeskill[0].cooltime;
		// The spear is picked and its skill started; 0.48 seconds later the knight is picked while
		// the spear's skill is still held.
		h.Run("tap army02(Clone)", "click butActiveSkill0", "wait 0.48", "tap army00(Clone)", "wait 0.5");
		Assert.Same(knight.gameObject, GPlayer.m_selecthero);
		// m_haveto_skill stays 1 on the spear that began the skill and 0 on the knight now picked.
		Assert.Equal(new[] { 1, 0 }, new[] { spear.m_haveto_skill, knight.m_haveto_skill });
		// A blow of health plus defence takes the knight to exactly zero, so no hero is picked and
		// the held skill then goes off.
		knight.set_damage(null, knight.m_chp + knight.m_def);
		Until(h, () => spear.m_state == GClient.State.Skill00, 10);
		Until(h, () => GameRuns.m_timer_skillrunning == 0f, 3);
		Until(h, () => GameRuns.m_state == GameRuns.GameState.GameClear, 120);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void Pause_stops_the_field_resume_goes_on_and_escape_returns_to_the_lobby()
	{
		var h = Battle();
		GPlayer knight = Hero(0);
		// The knight must be walking, so a position that stays the same can only come from the
		// pause.
		Until(h, () => knight.m_state == GClient.State.Move);
		h.Run("click butPause");
		Assert.Equal(GameRuns.GameState.Pause, GameRuns.m_state);
		Vector3 at = knight.transform.position;
		h.Run("wait 1");
		Assert.Equal(at, knight.transform.position);
		h.Run("click butResume", "wait 0.5");
		Assert.Equal(GameRuns.GameState.Run, GameRuns.m_state);
		Assert.NotEqual(at, knight.transform.position);
		// Escape from the pause sets the heroes idle at once and the lobby follows within five
		// seconds.
		h.Run("click butPause", "click butEscape");
		Assert.Equal(GClient.State.Idle, knight.m_state);
		h.Run("wait 5");
		Assert.NotNull(Harness.Scene<GameLobby>());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void Losing_every_hero_fails_the_wave_and_the_lobby_stands_them_up_again()
	{
		var h = Battle();
		GPlayer knight = Hero(0), archer = Hero(1);
		GameRuns runs = Harness.Scene<GameRuns>();
		// With no attack the heroes can't kill anything, and one health each lets the next monster
		// blow finish them.
		knight.m_atk = archer.m_atk = 0;
		h.Run("tap army00(Clone)");
		Until(h, () => knight.m_chp < knight.m_mhp);
		knight.m_chp = archer.m_chp = 1;
		Until(h, () => knight.m_chp == 0, 10);
		// a fallen hero: its dying clip, no selection, no monster aims at it, then out of the list
		Assert.Equal(GClient.State.Die, knight.m_state);
		Assert.True(knight.m_anim.IsPlaying("die"));
		Assert.Null(GPlayer.m_selecthero);
		Assert.False(runs.m_butActiveSkill[0].gameObject.activeSelf);
		// Once fallen, the knight is no monster's target, and a second later it is hidden and out
		// of GClient.m_armies.
		Assert.DoesNotContain(Mobs(), m => m.m_target == knight.gameObject);
		h.Run("wait 1");
		Assert.False(knight.gameObject.activeSelf);
		Assert.DoesNotContain(knight.gameObject, GClient.m_armies);

		Until(h, () => GameRuns.m_state == GameRuns.GameState.Failed);
		Assert.NotNull(GameObject.Find("gamefailed(Clone)"));
		// Pause does nothing on the failure screen, and no clear is recorded.
		h.Run("click butPause");
		Assert.Equal(GameRuns.GameState.Failed, GameRuns.m_state);
		Assert.Equal(0, define._waveclear[0]);
		h.Run("wait 10");
		Assert.NotNull(Harness.Scene<GameLobby>());
		// Back in the lobby the fallen hero is at full health and idle again.
		Assert.Equal(knight.m_mhp, knight.m_chp);
		Assert.Equal(GClient.State.Idle, knight.m_state);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void A_fallen_monster_plays_its_dying_clip_leaves_the_lists_and_its_pool_brings_it_back()
	{
		var h = Battle();
		Until(h, () => Mobs().Length > 0);
		GClient mob = Mobs()[0];
		// A blow of health plus defence leaves exactly zero; a further blow keeps it at zero, as
		// health never goes below it.
		mob.set_damage(null, mob.m_chp + mob.m_def);
		Assert.Equal(0, mob.m_chp);
		Assert.Equal(GClient.State.Die, mob.m_state);
		Assert.True(mob.m_anim.IsPlaying("die"));
		mob.set_damage(null, 50);
		Assert.Equal(0, mob.m_chp);
		// The dying clip takes about a second: at 0.5 seconds the monster is still in
		// GClient.m_mobs, at one second it is hidden and out of the list.
		h.Run("wait 0.5");
		Assert.Contains(mob.gameObject, GClient.m_mobs);
		h.Run("wait 0.5");
		Assert.False(mob.gameObject.activeSelf);
		Assert.DoesNotContain(mob.gameObject, GClient.m_mobs);
		// The pool brings back the same object within 20 seconds, at full health and in Retreat.
		Until(h, () => mob.gameObject.activeSelf, 20);
		Assert.Equal(mob.m_mhp, mob.m_chp);
		Assert.Equal(GClient.State.Retreat, mob.m_state);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void A_hero_has_its_base_stats_with_its_equipment_and_its_options_and_passives_as_percents()
	{
		Battle(0, () =>
		{
			// Entry 1 of slot 0 in _skillLv gives the first hero passive 37; option type 0 with
			// value 10 adds 10 per cent to attack and type 4 with value 20 sets the gold buff to
			// 1.2.
			define._skillLv[0 * 11 + 1] = 1;
			ItemSlot weapon = define._playeritem[0];
			weapon.optype[0] = 0; weapon.opvalue[0] = 10;
			weapon.optype[1] = 4; weapon.opvalue[1] = 20;
		});
		GPlayer knight = Hero(0);
		int atk = ArmyData.getatt(0), def = ArmyData.getdef(0), chp = ArmyData.getchp(0);
		for (int cls = 0; cls < 4; cls++)
		{
			ItemSlot slot = define._playeritem[cls];
			// idx 0 marks an empty slot; ItemData.arrays is indexed by idx - 1.
			if (slot.idx == 0) continue;
			aItem item = ItemData.arrays[slot.idx - 1];
			atk += item.get_atk(slot.Lv); def += item.get_def(slot.Lv); chp += item.chp;
		}
		float passive = SkillData.getskill(37).point[0];
		Assert.True(knight.find_passiveskill(37));
		// For example a summed attack of 100 with a passive point of 0.05 gives 100 * 1.15 = 115;
		// defence and health take no percents here.
		Assert.Equal(Mathf.RoundToInt(atk * (1f + 0.1f + passive)), knight.m_atk);
		Assert.Equal(def, knight.m_def);
		Assert.Equal(chp, knight.m_mhp);
		Assert.Equal(1.2f, GClient.m_goldbuff, 3);
		Assert.Equal(1f, GClient.m_catnipbuff);
		// Only the first active skill has a level; the other two are at 0.
		Assert.Equal(new[] { 1, 0, 0 }, knight.m_activeskill.Select(s => s.Lv));
	}

	[Fact]
	public void Blows_lose_the_defence_but_take_one_at_least_and_chivalry_and_zones_share_in_them()
	{
		var h = Battle();
		GPlayer knight = Hero(0), archer = Hero(1);
		knight.m_chp = archer.m_chp = 200;
		// A blow of defence plus 30 takes 30; one below the defence still takes 1.
		knight.set_damage(null, knight.m_def + 30);
		Assert.Equal(170, knight.m_chp);
		knight.set_damage(null, knight.m_def - 5);
		Assert.Equal(169, knight.m_chp);
		// the chivalry hero takes half of a blow dealt to another
		GPlayer.m_chivalry = archer;
		// The knight gets half the blow, defence plus 10, less its defence, so 10 and 169 - 10 =
		// 159; the archer takes the same half less its own defence, at least 1.
		knight.set_damage(null, 2 * (knight.m_def + 10));
		Assert.Equal(159, knight.m_chp);
		Assert.Equal(200 - Math.Max(1, knight.m_def + 10 - archer.m_def), archer.m_chp);
		// A blow dealt to the chivalry hero itself is not shared back, so the knight keeps 159.
		archer.set_damage(null, archer.m_def + 10);
		Assert.Equal(159, knight.m_chp);
		GPlayer.m_chivalry = null;

		// a burning zone takes a share of the health a second, past the defence
		knight.m_chp = 200;
		GameObject zone = GameRuns.find_charobj("prefabs/damagezone");
		zone.GetComponent<GDamageZone>().initialize(1000, 1000, "Army", 0.05f);
		h.Run("wait 1.1");
		// Each second the zone deals its share of maximum health plus the defence, at least 10,
		// and the defence then comes off; for example maximum health 400 and defence 15 give
		// max(10, 35) - 15 = 20.
		Assert.Equal(200 - (Math.Max(10, knight.m_def + Mathf.RoundToInt(knight.m_mhp * 0.05f)) - knight.m_def), knight.m_chp);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void Actors_take_the_nearest_living_enemy_and_a_healer_the_most_hurt_hero()
	{
		var h = Battle(0, () => define._players[1] = 4);
		GPlayer knight = Hero(0), healer = Hero(1);
		// Hero kind 4 in the second place has m_atype 1, which is the healer here.
		Assert.Equal(1, healer.m_atype);
		Until(h, () => healer.m_state == GClient.State.Idle, 3);
		knight.m_chp = knight.m_mhp / 2;
		h.Run("wait 0.1");
		Assert.Same(knight.gameObject, healer.m_target);
		// The knight lies within the healer's range but farther than 100 from it.
		Assert.True(healer.is_frontage(knight.gameObject, healer.m_range));
		Assert.False(healer.is_frontage(knight.gameObject, 100));
		Until(h, () => knight.m_chp > knight.m_mhp / 2, 3);
		Assert.NotNull(GameObject.Find("heal(Clone)"));

		Until(h, () => knight.m_target != null);
		// Nearest means the living monster at the least distance from the knight.
		Func<GameObject> nearest = () => Mobs().Where(m => m.m_chp > 0).OrderBy(m => Vector2.Distance(m.transform.position, knight.transform.position)).First().gameObject;
		Assert.Same(nearest(), knight.m_target);
		GClient first = knight.m_target.GetComponent<GClient>();
		Until(h, () => Mobs().Length == 2);
		first.set_damage(null, first.m_chp + first.m_def);
		// Killing the target clears it at once, and one step later the knight takes the next
		// nearest.
		Assert.Null(knight.m_target);
		Engine.Step();
		Assert.Same(nearest(), knight.m_target);
		Assert.NotSame(first.gameObject, knight.m_target);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void A_boss_calls_in_monsters_shows_its_health_on_a_bar_and_its_fall_ends_the_wave()
	{
		var h = Battle(5);
		RegenData regen = Harness.Scene<GameRuns>().get_regendata();
		// Wave 5 of world 0 has boss 20; the monsters it calls in come from the list of its first
		// warsno battle.
		Assert.Equal(20, regen.bossidnr);
		GBoss boss = null;
		Until(h, () => (boss = Mobs().OfType<GBoss>().FirstOrDefault()) != null, 15);
		Assert.Equal(boss.m_mhp, boss.m_chp);
		GProgressBar bar = boss.GetComponentInChildren<GProgressBar>();
		Until(h, () => Mobs().Length > 1, 15);
		Assert.Contains(Mobs(), m => BattleData.arrays[regen.warsno[0]].mobs.Contains(m.m_kind));
		Until(h, () => boss.m_chp < boss.m_mhp);
		// The bar's progress clip time follows the boss's share of health, to three decimals.
		Assert.Equal((float)boss.m_chp / boss.m_mhp, bar.progressBarAnimation["progress"].normalizedTime, 3);

		Until(h, () => boss.m_chp == 0, 150);
		// When the boss falls its battle list is emptied, and the clear follows.
		Assert.Empty(regen.warsno);
		Until(h, () => GameRuns.m_state == GameRuns.GameState.GameClear, 60);
		Assert.Equal(1, define._waveclear[5]);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void The_timed_event_wave_runs_on_the_clock_and_pays_its_reward_item()
	{
		var h = Battle(10);
		Assert.Equal(1, GameLobby.m_eventtype);
		GameRuns runs = Harness.Scene<GameRuns>();
		// The event clock first reads 02 and never reads 03 by the clear; the reward is an item
		// with idx 3 in the inventory.
		Assert.Equal("02", runs.m_strEventTime[0].text);
		Until(h, () => GameRuns.m_state == GameRuns.GameState.GameClear, 175);
		Assert.NotEqual("03", runs.m_strEventTime[0].text);
		Assert.Contains(define._inven, s => s.idx == 3);
		Assert.Empty(Engine.Errors);
	}
}
