/*
 * Checks the game's table data and the save in define: CSV splitting, the row counts of the loaded
 * tables, item price and stat formulas, the chain of item upgrades, how areas open along each
 * world's main path, BattleData reloading, and a full save and read through PlayerPrefs. Load
 * fills the four item, army, skill and monster tables that most tests read first. The tables and
 * define's fields are static and shared by every test, so the tests that write define._waveclear
 * clear it before or after use.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class DataTests
{
	/// <summary>
	/// Fills the four tables in this order: items, armies, skills, monsters.
	/// </summary>
	static void Load()
	{
		ItemData.initialize();
		ArmyData.initialize();
		SkillData.initialize();
		MobData.initialize();
	}

	[Fact]
	public void CsvGrid_QuotedCommas_AndOneRowMoreThanLines()
	{
		string[,] grid = CSVReader.SplitCsvGrid("idx,name\n1,\"a, \"\"b\"\"\"\n2,c\n");
		// 4 lines (the last one empty after the trailing newline) give rows 0..4.
		Assert.Equal(4, grid.GetUpperBound(1));
		// The first index is the column and the second the row; a quoted field keeps its comma,
		// and a doubled quote becomes one.
		Assert.Equal("a, \"b\"", grid[1, 1]);
		Assert.Equal("c", grid[1, 2]);

		// The loaders' `y < GetUpperBound(1) - 1` reads every data row of the real files.
		Load();
		Assert.Equal(153, ItemData.arrays.Count);
		Assert.Equal(153, ItemData.arrays[152].idx);
		Assert.Equal(12, ArmyData.arrays.Count);
		Assert.Equal(29, MobData.arrays.Count);
		Assert.Equal(Enumerable.Range(1, SkillData.arrays.Count), SkillData.arrays.Select(s => s.idx));

		// the tables' decimal points read the same on a device whose locale writes a decimal comma
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try {
			// The list is emptied first so the rows are read again under the German culture, and
			// the culture is put back in finally so that a failure doesn't leave it set for later
			// tests.
			SkillData.arrays.Clear();
			SkillData.initialize();
		} finally {
			CultureInfo.CurrentCulture = culture;
		}
		// The runtime reads as 1.2 even though the German culture writes decimals with a comma.
		Assert.Equal(1.2f, SkillData.getskill(1).runtime);
	}

	[Fact]
	public void ItemPricesAndStats_GrowByLevel_MagicCostsDouble()
	{
		Load();
		aItem sword = ItemData.arrays[5 - 1];	// rank 5 sword, base price 650, attack 51
		ItemSlot slot = ItemSlot.create(5);
		// Level 2 costs 1.5 times the base and level 3 2.5 times; selling gives a quarter by
		// integer division, so 975 / 4 = 243.
		int[] buy = { 650, 975, 1625 };
		for (int lv = 1; lv <= 3; lv++) {
			slot.Lv = lv;
			Assert.Equal(buy[lv - 1], sword.get_buyprice(slot));
			Assert.Equal(buy[lv - 1] / 4, sword.get_sellprice(slot));
		}
		slot.Lv = 1;
		// An upgrade from level 1 costs half the base price, from level 2 the full base price.
		Assert.Equal(325, sword.get_upgradeprice(slot));
		slot.Lv = 2;
		Assert.Equal(650, sword.get_upgradeprice(slot));
		slot.opvalue[0] = 5;
		// Any option value doubles the buy price: 975 * 2 = 1950.
		Assert.Equal(975 * 2, sword.get_buyprice(slot));

		// Attack rises by 10 a level, and for a weapon the main point is its attack.
		Assert.Equal(new[] { 51, 61, 71 }, new[] { 1, 2, 3 }.Select(sword.get_atk));
		Assert.Equal(sword.get_atk(3), sword.get_mainpoint(3));
		aItem mail = ItemData.arrays[50 - 1];	// rank 1 body armour: the main point is defence
		Assert.True(mail.def > 0 && mail.atk == 0);
		Assert.Equal(mail.get_def(2), mail.get_mainpoint(2));

		// A dragged inventory item carries idx + 1000; copying it back drops the mark.
		ItemSlot drag = new ItemSlot();
		Assert.Equal(0, drag.idx);
		drag.copy(slot);
		drag.idx += 1000;
		ItemSlot back = ItemSlot.create(0);
		// Copying from a dragged slot with idx 1005 gives idx 5, keeping level 2 and option value
		// 5.
		back.copy(drag);
		Assert.Equal(5, back.idx);
		Assert.Equal(new[] { 2, 5 }, new[] { back.Lv, back.opvalue[0] });
		back.empty();
		// empty leaves idx 0, level 1 and option value 0.
		Assert.Equal(new[] { 0, 1, 0 }, new[] { back.idx, back.Lv, back.opvalue[0] });
	}

	[Fact]
	public void UpgradeChain_LeadsToTheNextRank_OfTheSameKindAndSlot()
	{
		Load();
		// Every item below kind 12 and rank 7 must have a next item, and First throws if none
		// exists.
		foreach (aItem item in ItemData.arrays.Where(i => i.kind < 12 && i.rank < 7)) {
			// The smith takes the first item of rank + 1 with the same kind and cls.
			aItem next = ItemData.arrays.First(n => n.rank == item.rank + 1 && n.kind == item.kind && n.cls == item.cls);
			// The next rank at level 1 beats this rank at level 3 and costs more.
			Assert.True(next.get_mainpoint(1) > item.get_mainpoint(3), "item " + item.idx);
			Assert.True(next.price > item.price);
		}
		Assert.True(ItemData.arrays.Where(i => i.idx >= 121 && i.idx <= 140 || i.idx == 153).All(i => i.kind == 13));
	}

	[Fact]
	public void Areas_OpenByTheirParent_AndProgressFollowsTheMainPath()
	{
		Load();
		Array.Clear(define._waveclear, 0, define._waveclear.Length);
		RegenData map = new RegenData();
		map.read_areainfo(0);
		// With nothing cleared, area 0 is open and area 1 is not; the argument is the world
		// number.
		Assert.True(map.areas[0].isclear_parent(0));
		Assert.False(map.areas[1].isclear_parent(0));
		define._waveclear[0] = 1;
		// Clearing wave 0 opens area 1 while area 0 still has a child left; clearing wave 1 ends
		// that.
		Assert.True(map.areas[1].isclear_parent(0) && map.areas[0].noclear_child(0));
		define._waveclear[1] = 1;
		Assert.False(map.areas[0].noclear_child(0));

		// Clear every world as GameRuns.set_gameclear moves the stage: the stage stays on open
		// main battles, and shops and loot find items at every rank they use.
		Array.Clear(define._waveclear, 0, define._waveclear.Length);
		var events = new HashSet<int>();
		var bosses = new HashSet<int>();
		// Areas per world: 11, 12, 13 and 15.
		int[] areacount = { 11, 12, 13, 15 };
		for (int world = 0; world < 4; world++) {
			map.read_areainfo(world);
			Assert.Equal(areacount[world], map.wavecount);
			Assert.Equal(world > 0 ? 1 : 0, map.areas[0].attribute);
			RegenData r = new RegenData();
			for (int w = 0; w < map.wavecount; w++) {
				r.read_regen(world, w);
				bosses.Add(r.bossidnr);
				events.Add(map.areas[w].eventno);
				// Areas with an attribute are skipped; every main battle has a shop rank from 2 to
				// 7, at least eight items at that rank and items of both kind groups one rank
				// below.
				if (map.areas[w].attribute > 0) continue;
				Assert.InRange(r.shoprank, 2, 7);
				Assert.NotEmpty(r.warsno);
				Assert.True(ItemData.arrays.Count(i => i.kind < 12 && i.rank == r.shoprank) >= 8);
				Assert.Contains(ItemData.arrays, i => i.kind <= 6 && i.rank == r.shoprank - 1);
				Assert.Contains(ItemData.arrays, i => i.kind > 6 && i.kind <= 11 && i.rank == r.shoprank - 1);
			}

			// The main path starts at stage 1 in every world after the first, whose area 0 has
			// attribute 1.
			int stage = (world > 0) ? 1 : 0;
			while (true) {
				aArea area = map.areas[stage];
				Assert.True(area.attribute == 0 && area.eventno == 0 && area.isclear_parent(world) && area.noclear_child(world));
				r.read_regen(world, stage);
				// define._waveclear keeps 30 slots a world, so world 2 stage 4 is entry 64.
				define._waveclear[world * 30 + stage] = 1;
				// Bosses 23 to 26 end a world's path; outside world 3 they must open a child area
				// with attribute 2.
				if (r.bossidnr >= 23 && r.bossidnr <= 26) {
					Assert.True(world == 3 || area.childno.Any(c => map.areas[c - 1].attribute == 2 && map.areas[c - 1].isclear_parent(world)));
					break;
				}
				// childno is 1-based; the path moves to the highest child, which must lie further
				// on so the loop ends.
				Assert.True(area.childno.Max() - 1 > stage);
				stage = area.childno.Max() - 1;
			}
		}
		Assert.Equal(new[] { 0, 1, 2, 3, 4 }, events.OrderBy(e => e));
		// Events 0 to 4 and bosses 20 to 27 all occur somewhere, 0 being no boss.
		Assert.Equal(new[] { 0, 20, 21, 22, 23, 24, 25, 26, 27 }, bosses.OrderBy(b => b));
		Assert.True(ItemData.arrays.Count(i => i.kind >= 12 && i.rank == 3) >= 1);
		Assert.True(new[] { 1, 2 }.All(rank => ItemData.arrays.Count(i => i.kind >= 12 && i.rank == rank) >= 2));
	}

	[Fact]
	public void BattleData_Reloads_AfterABattleEmptiedIt()
	{
		BattleData.initialize();
		// the first spawn of a battle takes maxno monsters off its list
		Assert.All(BattleData.arrays, b => Assert.True(b.mobs.Count >= b.maxno));
		int count = BattleData.arrays.Count;
		aBattle first = BattleData.arrays[0];
		int mobs = first.mobs.Count;
		first.mobs.Clear();
		first.isturn = 1;

		// A second initialize rebuilds the same number of rows, with the list refilled and isturn
		// back at 0.
		BattleData.initialize();
		Assert.Equal(count, BattleData.arrays.Count);
		Assert.Equal(mobs, BattleData.arrays[0].mobs.Count);
		Assert.Equal(0, BattleData.arrays[0].isturn);
	}

	[Fact]
	public void Define_SavesAndReadsBackEverySlot()
	{
		Load();
		string oldpath = PlayerPrefs.FilePath;
		// A temporary file keeps the real prefs untouched; setting FilePath also drops the values
		// already read.
		PlayerPrefs.FilePath = Path.GetTempFileName();
		try {
			define.Instance.reset_information();
			// The values vary with i through %, so slots that were swapped or dropped would show
			// in the comparison.
			for (int i = 0; i < 16; i++) {
				define._inven[i] = ItemSlot.create(i + 1);
				define._inven[i].Lv = i % 3 + 1;
				define._inven[i].optype[2] = i % 7;
				define._inven[i].opvalue[2] = i;
			}
			for (int i = 0; i < 48; i++) {
				define._playeritem[i] = ItemSlot.create(100 + i);
				define._playeritem[i].optype[1] = 6;
				define._playeritem[i].opvalue[0] = i + 1;
			}
			define._players.Clear();
			define._players.AddRange(new[] { 3, 0, 7 });
			define._roamheros.Clear();
			define._roamheros.AddRange(new[] { 5, 9 });
			for (int i = 0; i < 10; i++) define._holdheros[i] = i % 2 * 3;
			for (int i = 0; i < 132; i++) define._skillLv[i] = i % 4;
			for (int i = 0; i < 120; i++) define._waveclear[i] = i % 2;
			define._coin = 1234;
			define._catnip = 56;
			define._worldno = 2;
			define._stageno = 7;
			define._playercount = 4;
			define._tutorial_smith = 1;
			define.Instance.save_information();

			// Joins every saved field into one string, so a single assert compares them all.
			string Dump() =>
				string.Join(";", define._inven.Concat(define._playeritem).Select(s => s.idx + "," + s.Lv + "," + string.Join(",", s.optype) + "," + string.Join(",", s.opvalue)))
				+ "|" + string.Join(",", define._players) + "|" + string.Join(",", define._roamheros) + "|" + string.Join(",", define._holdheros)
				+ "|" + string.Join(",", define._skillLv) + "|" + string.Join(",", define._waveclear)
				+ "|" + define._coin + "," + define._catnip + "," + define._worldno + "," + define._stageno + "," + define._playercount + "," + define._tutorial_smith;
			string saved = Dump();

			// Scramble the state, keeping the slot objects that read_information fills in.
			foreach (ItemSlot s in define._inven.Concat(define._playeritem)) s.empty();
			define._players.Clear();
			define._roamheros.Clear();
			Array.Clear(define._holdheros, 0, 10);
			Array.Clear(define._skillLv, 0, 132);
			Array.Clear(define._waveclear, 0, 120);
			define._coin = define._catnip = define._worldno = define._stageno = define._tutorial_smith = 0;
			define._playercount = 3;

			define.Instance.read_information();
			Assert.Equal(saved, Dump());
		} finally {
			// Deletes the temporary file, restores the old path and clears the wave flags for
			// later tests.
			File.Delete(PlayerPrefs.FilePath);
			PlayerPrefs.FilePath = oldpath;
			Array.Clear(define._waveclear, 0, define._waveclear.Length);
		}
	}
}
