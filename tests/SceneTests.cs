// The title, the lobby and the scene flow, played through the host's commands as a new player would.
using UnityEngine;
using Xunit;

/// <summary>
/// Each test builds a fresh Harness and plays the game through text commands ("click", "tap",
/// "drag", "wait", "key", "network off"). It then checks the static define fields, PlayerPrefs,
/// live scene objects and the harness log. Tests change define directly before the click that reads
/// it, so the order of setup and commands matters.
/// </summary>
public class SceneTests
{
	/// <summary>
	/// GameObject.Find returns null for an absent or inactive object, so this throws rather than
	/// returning a name when the button is not shown.
	/// </summary>
	static string Sprite(string name) { return GameObject.Find(name).GetComponentInChildren<UISprite>().spriteName; }

	/// <summary>
	/// Gives false for a missing object instead of throwing, so a hidden button and a disabled one
	/// are checked the same way.
	/// </summary>
	static bool Clickable(string name)
	{
		GameObject go = GameObject.Find(name);
		return go != null && go.collider.enabled;
	}

	/// <summary>A new game: the title, the prologue, then the lobby.</summary>
	static Harness Lobby(int coin = 0)
	{
		var h = new Harness();
		// The balance is set after the harness exists but before any command runs, so the lobby
		// opens with it; the default gives an empty purse.
		define._coin = coin;
		// On a new game butGoBattle leads to the prologue first, so butNext is needed to reach the
		// lobby; each wait 4 outlasts a scene fade.
		h.Run("click butGoBattle", "wait 4", "click butNext", "wait 4");
		Assert.NotNull(Harness.Scene<GameLobby>());
		return h;
	}

	[Fact]
	public void Title_music_and_sound_toggles_are_saved_and_swap_sprites()
	{
		var h = new Harness();
		h.Run("wait 0.1", "click butMusic", "click butSound");
		Assert.False(define._enablemusic);
		Assert.False(define._enablesound);
		Assert.Equal("title_bgm00", Sprite("butMusic"));
		Assert.Equal("title_sound00", Sprite("butSound"));
		// The default passed is the opposite of the expected value, so the check passes only if
		// the key was really written.
		Assert.Equal(0, PlayerPrefs.GetInt("enablemusic", 1));
		h.Run("click butMusic");
		Assert.Equal("title_bgm01", Sprite("butMusic"));
		Assert.Equal(1, PlayerPrefs.GetInt("enablemusic", 0));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void Title_options_and_reset_progress()
	{
		var h = new Harness();
		GameTitle title = Harness.Scene<GameTitle>();
		define._coin = 500;
		h.Run("click butOption", "click butReset");
		// Reset opens panel 2 on top of the options panel 1.
		Assert.True(title.m_panels[2].gameObject.activeSelf);
		// NO closes both panels and leaves the 500 coins untouched.
		h.Run("click butResetNO");
		Assert.False(title.m_panels[1].gameObject.activeSelf);
		Assert.False(title.m_panels[2].gameObject.activeSelf);
		Assert.Equal(500, define._coin);
		h.Run("click butOption", "click butReset", "click butResetOK");
		Assert.Equal(100, define._coin);
		// The default of 0 proves that the reset balance of 100 was saved, not just held in
		// memory.
		Assert.Equal(100, PlayerPrefs.GetInt("coin", 0));
		// The options panel still opens after a reset.
		h.Run("click butOption");
		Assert.True(title.m_panels[1].gameObject.activeSelf);
		h.Run("click butOptionCancel");
		Assert.False(title.m_panels[1].gameObject.activeSelf);
	}

	[Fact]
	public void Title_more_games_opens_links_or_tells_of_no_network()
	{
		var h = new Harness();
		h.Run("click butMoreGame");
		Assert.True(Harness.Scene<GameTitle>().m_panels[3].gameObject.activeSelf);
		h.Run("click butLinkAlice");
		// Only the store prefix is checked, so the app id that follows is not pinned.
		Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=", h.Log);
		// a second message takes the first one's place with a fresh timer
		h.Run("network off", "click butLinkEternity", "wait 1", "click butLinkEternity", "wait 2");
		// The check runs three seconds after the first click and two after the second, so the
		// message shows only if the second click restarted its timer.
		Assert.StartsWith("Connect Failed.", GameObject.Find("strCommentMessage").GetComponent<UISysFontLabel>().Text);
		h.Run("wait 1", "click butMoreGameCancel");
		// One more second and the message object is gone.
		Assert.Null(GameObject.Find("strCommentMessage"));
		Assert.False(Harness.Scene<GameTitle>().m_panels[3].gameObject.activeSelf);
	}

	[Fact]
	public void Escape_asks_before_quitting()
	{
		var h = new Harness();
		h.Run("key Escape");
		Assert.Equal("Are you sure quit?", GameObject.Find("strComment").GetComponent<UISysFontLabel>().Text);
		h.Run("click butAlertNO");
		// NO clears the alert object without quitting; only YES sets Engine.Quitting.
		Assert.True(AlertWindow.m_alertobject == null);
		Assert.False(Engine.Quitting);
		h.Run("key Escape", "click butAlertYES");
		Assert.True(Engine.Quitting);
	}

	[Fact]
	public void A_new_game_plays_the_prologue_once_and_the_title_leads_to_the_lobby_after_it()
	{
		var h = new Harness();
		h.Run("click butGoBattle", "wait 4");
		Assert.NotNull(Harness.Scene<GamePrologue>());
		// The prologue is reached without a Loading object.
		Assert.Null(GameObject.Find("Loading(Clone)"));
		h.Run("click butNext", "wait 4");
		Assert.NotNull(Harness.Scene<GameLobby>());
		// The saved prologue flag is what sends the later title click straight to the lobby.
		Assert.Equal(1, PlayerPrefs.GetInt("prologue", 0));
		// Escape opens the quit alert, and NO dismisses it before the title button is used.
		h.Run("key Escape", "click butAlertNO", "click butGoTitle", "wait 4");
		Assert.NotNull(Harness.Scene<GameTitle>());
		h.Run("click butGoBattle", "wait 4");
		Assert.NotNull(Harness.Scene<GameLobby>());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void The_ending_marks_the_game_cleared_and_goes_to_the_lobby()
	{
		var h = new Harness();
		// Loads build index 6 directly with 1.5-second fades out and in, so the wait 4 covers
		// both, 1.5 + 1.5 = 3 seconds.
		AutoFade.LoadLevel(6, 1.5f, 1.5f, Color.black);
		h.Run("wait 4", "click butNext", "wait 4");
		Assert.Equal(1, PlayerPrefs.GetInt("iscleared", 0));
		Assert.NotNull(Harness.Scene<GameLobby>());
	}

	[Fact]
	public void The_world_map_shows_open_cleared_and_locked_waves_and_links_the_worlds()
	{
		var h = Lobby();
		// On a new game only wave 0 shows zone01, and the later waves show zone00.
		Assert.Equal("battlemap_zone01", Sprite("butWave00"));
		Assert.Equal("battlemap_zone00", Sprite("butWave01"));
		Assert.Equal("battlemap_zone00", Sprite("butWave09"));
		define._waveclear[0] = 1;
		define._waveclear[8] = 1;
		// The map redraws only on this click, so the cleared flags set above are not shown before
		// it.
		h.Run("click butBackToWorld");
		// Wave 0 now shows the cleared sprite, and wave 1 opens because wave 0 is cleared.
		Assert.Equal("battlemap_zone03", Sprite("butWave00"));
		Assert.Equal("battlemap_zone01", Sprite("butWave01"));
		// Clearing entry 8 turns the wave 9 button into the link to the next world.
		Assert.Equal("lobby_nextworld00", Sprite("butWave09"));
		h.Run("click butWave09");
		// The link switches GameRuns.m_worldno and the world title; wave 0 then links back.
		Assert.Equal(1, GameRuns.m_worldno);
		Assert.Equal(define.Instance.get_string(631), Harness.Scene<GameLobby>().m_worldtitle.Text);
		Assert.Equal("lobby_prevworld00", Sprite("butWave00"));
		h.Run("click butWave00");
		Assert.Equal(0, GameRuns.m_worldno);
	}

	[Fact]
	public void A_chosen_wave_goes_to_battle_after_the_fight_start_pause()
	{
		var h = Lobby();
		h.Run("click butWave01");
		// Wave 1 is still locked, so choosing it shows no battle button.
		Assert.Null(GameObject.Find("butGoBattle"));
		h.Run("click butWave00", "click butGoBattle");
		// The battle button first shows the fightstart object.
		Assert.NotNull(GameObject.Find("fightstart(Clone)"));
		h.Run("wait 1.5");
		// After 1.5 seconds the game is still in the lobby, and only after the further wait does
		// GameRuns start at wave 0.
		Assert.NotNull(Harness.Scene<GameLobby>());
		h.Run("wait 4");
		Assert.NotNull(Harness.Scene<GameRuns>());
		Assert.Equal(0, GameRuns.m_waveno);
	}

	[Fact]
	public void An_event_wave_shows_its_reward_and_its_hero_restriction()
	{
		var h = Lobby();
		GameLobby lobby = Harness.Scene<GameLobby>();
		// Clearing entries 0 to 8 opens the event wave behind butWave10.
		for (int w = 0; w < 9; w++) define._waveclear[w] = 1;
		h.Run("click butBackToWorld", "click butWave10");
		Assert.True(lobby.m_panels[2].gameObject.activeSelf);
		// Event type 1 shows a reward, named by string 3, and leaves YES clickable.
		Assert.Equal(1, GameLobby.m_eventtype);
		Assert.Equal(define.Instance.get_string(3), lobby.m_event_strname[0].Text);
		Assert.True(Clickable("butMissonYES"));
		h.Run("click butMissonNO");
		Assert.False(lobby.m_panels[2].gameObject.activeSelf);
		// world 1's wave 5: no heroes 1 and 7, and hero 1 is in the party
		define._worldno = 1;
		// The loop marks entries 31 to 34, from 30 + 1 to 30 + 4, as cleared.
		for (int w = 1; w < 5; w++) define._waveclear[30 + w] = 1;
		h.Run("click butWave09", "click butWave05");
		Assert.Equal(2, GameLobby.m_eventtype);
		// The restriction keeps YES present but with its collider off, which is why Clickable is
		// used rather than Find.
		Assert.False(Clickable("butMissonYES"));
		h.Run("click butMissonNO");
		Assert.False(lobby.m_panels[2].gameObject.activeSelf);
	}

	[Fact]
	public void The_shop_buys_and_sells_by_drag_and_by_its_button()
	{
		var h = Lobby(100000);
		GameLobby lobby = Harness.Scene<GameLobby>();
		h.Run("click butGoShop");
		int item = GameLobby.m_update_shoplist[0].idx;
		// ItemData.arrays is indexed from 0 while idx starts at 1, so item 5 is arrays[4]; the buy
		// price comes from a fresh slot of that item.
		int price = ItemData.arrays[item - 1].get_buyprice(ItemSlot.create(item));
		// Dragging shop slot 0 onto inventory slot 0 buys the item.
		h.Run("drag m_butslot_shop_shop[0] m_butslot_shop_inven[0]");
		Assert.Equal(item, define._inven[0].idx);
		Assert.Equal(100000 - price, define._coin);
		Assert.Equal(define._coin, PlayerPrefs.GetInt("coin", 0));
		// The gold label must match the saved balance.
		Assert.Equal("" + define._coin, lobby.m_shop_gold[0].text);
		// The sell price comes from the owned slot, not a fresh one.
		int sell = ItemData.arrays[item - 1].get_sellprice(define._inven[0]);
		int before = define._coin;
		// Dropping the owned item on a shop slot sells it and leaves idx 0, an empty slot.
		h.Run("drag m_butslot_shop_inven[0] m_butslot_shop_shop[5]");
		Assert.Equal(0, define._inven[0].idx);
		Assert.Equal(before + sell, define._coin);
		// Tap then button buys shop slot 1 into the freed inventory slot 0.
		h.Run("tap m_butslot_shop_shop[1]", "click butBuySell");
		Assert.Equal(GameLobby.m_update_shoplist[1].idx, define._inven[0].idx);
		// Selling by the button takes two clicks before the slot is empty.
		h.Run("tap m_butslot_shop_inven[0]", "click butBuySell", "click butBuySell");
		Assert.Equal(0, define._inven[0].idx);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void The_smith_equips_upgrades_with_a_rank_up_and_uses_the_magic_ticket()
	{
		var h = Lobby(100000);
		GameLobby lobby = Harness.Scene<GameLobby>();
		int old = define._playeritem[0].idx;
		// List.Find returns the first item with kind 0, cls 0 and rank 2, or null, which would
		// fail at next.idx.
		aItem next = ItemData.arrays.Find(i => i.kind == 0 && i.cls == 0 && i.rank == 2);
		define._inven[0] = ItemSlot.create(next.idx);
		define._inven[1] = ItemSlot.create(121);
		// Equipping swaps the items: the new item goes on and the old one returns to inventory
		// slot 0.
		h.Run("click butGoArmory", "click butSmithPlayer0", "drag butSlot_i0 butSlot_e0");
		Assert.Equal(next.idx, define._playeritem[0].idx);
		Assert.Equal(old, define._inven[0].idx);
		h.Run("drag butSlot_i1 butSlot_e3");
		Assert.Equal(121, define._playeritem[3].idx);
		// Dragging equip slot 3 to inventory slot 5 empties the equip slot.
		h.Run("drag butSlot_e3 butSlot_i5");
		Assert.Equal(0, define._playeritem[3].idx);
		Assert.Equal(121, define._inven[5].idx);

		// the ticket in inventory slot 0 is not the selected equip slot 0
		define._inven[0] = ItemSlot.create(153);
		// One upgrade raises Lv to 2 and charges the upgrade price of a fresh slot of the item.
		h.Run("tap butSlot_e0", "click butSmithUpgrade");
		Assert.Equal(2, define._playeritem[0].Lv);
		Assert.Equal(100000 - next.get_upgradeprice(ItemSlot.create(next.idx)), define._coin);
		// A second upgrade ranks the item up to rank 3 of the same kind and cls, and Lv goes back
		// to 1.
		h.Run("click butSmithUpgrade");
		aItem ranked = ItemData.arrays[define._playeritem[0].idx - 1];
		Assert.Equal(new[] { 3, 0, 0, 1 }, new[] { ranked.rank, ranked.kind, ranked.cls, define._playeritem[0].Lv });
		// The status label must show the hero object's m_atk after the rank-up.
		Assert.Equal("" + GameObject.Find("army00(Clone)").GetComponent<GPlayer>().m_atk, lobby.m_smith_str_status[0].Text);

		h.Run("tap butSlot_i0", "click butSmithUpgrade", "click butSlot_e0");
		Assert.Equal(define.Instance.get_string(613), GameObject.Find("strComment").GetComponent<UISysFontLabel>().Text);
		// YES applies the ticket, filling opvalue[0] and emptying its inventory slot.
		h.Run("click butAlertYES");
		Assert.True(define._playeritem[0].opvalue[0] > 0);
		Assert.Equal(0, define._inven[0].idx);

		// hero 0 may wear kind 9 by its own skill slot 9, whichever hero is picked
		define._skillLv[9] = 1;
		define._inven[4] = ItemSlot.create(78);
		// With hero 1 picked, the overlay is shown for hero 1 and stays hidden for hero 0.
		h.Run("click butSmithPlayer1", "tap butSlot_i4");
		Assert.False(lobby.m_smith_hero_disable[0].gameObject.activeSelf);
		Assert.True(lobby.m_smith_hero_disable[1].gameObject.activeSelf);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void The_hero_home_hires_heroes_moves_them_and_sells_the_fourth_slot()
	{
		var h = Lobby(10000);
		GameLobby lobby = Harness.Scene<GameLobby>();
		h.Run("click butGoHeroShop", "click butSelectHeroRight");
		Assert.Equal(define.Instance.get_string(324), lobby.m_home_itemname[0].Text);
		// Hiring charges ArmyData.arrays[3].cost, puts 4 in _holdheros[0] and leaves 2 the only
		// roaming hero.
		h.Run("click butHeroEmploy");
		Assert.Equal(10000 - ArmyData.arrays[3].cost, define._coin);
		Assert.Equal(4, define._holdheros[0]);
		Assert.Equal(new[] { 2 }, define._roamheros.ToArray());
		h.Run("click butSelectHeroR0");
		Assert.Equal(new[] { 0, 1, 3 }, define._players.ToArray());
		// Removing party slot 0 drops hero 0 from _players and sets _holdheros[0] to 1.
		h.Run("click butSelectHeroCur0");
		Assert.Equal(new[] { 1, 3 }, define._players.ToArray());
		Assert.Equal(1, define._holdheros[0]);
		// Two clicks on the fourth slot raise the buy alert, and YES takes 2000 coins and sets
		// _playercount to 4.
		h.Run("click butSelectHeroCur3", "click butSelectHeroCur3", "click butAlertYES");
		Assert.Null(GameObject.Find("alertwindow(Clone)"));
		Assert.Equal(4, define._playercount);
		Assert.Equal(10000 - ArmyData.arrays[3].cost - 2000, define._coin);
		h.Run("click butBackFromHome");
		Assert.True(lobby.m_panels[0].gameObject.activeSelf);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void The_skill_shop_upgrades_for_catnip_where_the_tree_allows()
	{
		var h = Lobby();
		define._catnip = 1000;
		h.Run("click butGoSkillShop", "click butSkillSelectl1", "click butSkillUpgrade");
		aSkill skill = SkillData.getskill(ArmyData.arrays[0].skill[1]);
		Assert.Equal(1, define._skillLv[1]);
		// The cost is get_catnip(0), the price of the first level.
		Assert.Equal(1000 - skill.get_catnip(0), define._catnip);
		h.Run("click butSkillSelectl3");
		// Slot 3 is not yet open in the tree, so its upgrade button is disabled.
		Assert.False(Clickable("butSkillUpgrade"));
		h.Run("click butSkillHero1", "click butSkillUpgrade");
		// For hero 1 the entry checked is index 11, and one upgrade leaves it at 2.
		Assert.Equal(2, define._skillLv[11]);
	}

	[Fact]
	public void The_bank_asks_the_billing_which_answers_unpaid_and_only_a_paid_answer_credits()
	{
		var h = Lobby(50);
		h.Run("click butGoBank", "click butCashGold0");
		Assert.Contains("purchase asked for com.wildcats.gold00", h.Log);
		// Asking for a purchase shows no Loading object.
		Assert.Null(GameObject.Find("Loading(Clone)"));
		h.Run("wait 4");
		// After the billing answers unpaid, the balance stays at 50.
		Assert.Equal(50, define._coin);
		// A paid answer for a different product than the one asked for is raised directly, and it
		// is the one credited.
		GoogleIABManager.raise_purchaseSucceeded(new GooglePurchase { productId = "com.wildcats.gold01" });
		h.Run("wait 3.5");
		// 3.5 seconds later the balance is 50 + 9000, and the purchase flag is saved.
		Assert.Equal(9050, define._coin);
		Assert.Equal(1, PlayerPrefs.GetInt("ispurchase", 0));
	}

	[Fact]
	public void The_lobby_tutorial_walks_through_hiring_a_hero()
	{
		var h = Lobby(1000);
		GameLobby lobby = Harness.Scene<GameLobby>();
		Assert.Equal(define.Instance.get_string(636), lobby.m_tutorial_comment[0].Text);
		h.Run("click butTutorialType00Next");
		// The first Next shows the second tutorial anchor, and the second opens panel 7.
		Assert.True(lobby.m_tutorial_anchor[1].gameObject.activeSelf);
		h.Run("click butTutorialType01Next");
		Assert.True(lobby.m_panels[7].gameObject.activeSelf);
		h.Run("click butTutorialType00Next", "click butTutorialType02Next");
		// The tutorial's hire step puts 3 in _holdheros[0].
		Assert.Equal(3, define._holdheros[0]);
		Assert.Equal(define.Instance.get_string(639), lobby.m_tutorial_comment[0].Text);
		h.Run("click butTutorialType00Next");
		// The last Next saves the tutorial flag and hides the tutorial anchor.
		Assert.Equal(1, PlayerPrefs.GetInt("tutorial_lobby", 0));
		Assert.False(lobby.m_tutorial_anchor[0].gameObject.activeSelf);
	}

	[Theory]
	[InlineData("butAlertYES", 1000)]
	[InlineData("butAlertNO", 0)]
	public void The_review_prompt_before_a_wave_boss(string answer, int reward)
	{
		var h = new Harness();
		// Stage 5 makes the review prompt appear when the lobby is reached.
		define._stageno = 5;
		h.Run("click butGoBattle", "wait 4", "click butNext", "wait 4");
		Assert.Equal(define.Instance.get_string(629), GameObject.Find("strComment").GetComponent<UISysFontLabel>().Text);
		h.Run("click " + answer);
		// YES gives 1000 coins and opens a URL, while NO gives nothing; both set _isreview and
		// close the alert.
		Assert.Equal(reward, define._coin);
		Assert.Equal(1, define._isreview);
		Assert.Equal(reward > 0, h.Log.Contains("OpenURL"));
		Assert.True(AlertWindow.m_alertobject == null);
	}
}
