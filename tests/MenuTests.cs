// The main menu "S02 - MainMenu" as the host builds it, driven as a player would
// (clicks and toggles by object name), each test from a fresh game in its own data folder (Play).
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

public class MenuTests : Play
{
	static UIManager UI
	{
		get { return UIManager.Instance; }
	}

	static string Text(string name)
	{
		return Game.Plain(Game.Find(name)?.GetComponent<UILabel>().text);
	}

	static bool Shown(string name)
	{
		return Game.Find(name) != null;
	}

	static bool CloseTutorial()
	{
		return Game.Click("Tutorial Panel");
	}

	static int[] Souls()
	{
		return new[] { Save.meleeResource.Value, Save.rangeResource.Value, Save.magicResource.Value };
	}

	static int[] Heroes()
	{
		return Save.characterList.data.list.Select(c => (int)c["character_id"].n).ToArray();
	}

	static JSONObject Hero(int id)
	{
		JSONObject c;
		Save.characterList.GetCharacterData(id, out c);
		return c;
	}

	// A banner opens (or switches) with a 0.25 s slide; closing the open one first doubles it.
	static void OpenBanner(int id)
	{
		Game.Click("Banner " + id);
		Game.Wait(0.6f);
	}

	static bool ToMenuScreen()
	{
		return Game.WaitFor(() => Game.Scene == Game.Menu && UI != null && UI.CurrentState != UIManager.State.None, 5);
	}

	[Fact]
	public void FirstLaunchStartsFromThePrototypesSavesEncryptedAndASecondStartLoadsIt()
	{
		Assert.True(File.Exists(Path.Combine(dir, "game.db"))); // the database copied from StreamingAssets
		Assert.Equal(new[] { 1 }, Heroes());
		Assert.Equal(0, Save.bag.data.Count);
		Assert.Equal(new JSONObject(Game.Resource("StagePrototype").text).ToString(), Save.availableStage.ToString());
		Assert.Equal(new JSONObject(Game.Resource("PartyPrototype").text).ToString(), Save.partyData.ToString());
		Assert.True(Save.isMusicOn && Save.isSoundOn);
		Assert.Equal(("bgm_shop", false), (AudioController.currentMusic, AudioController.musicPaused));
		Assert.True(AudioController.GetCategoryVolume("FX") > 0);
		// "Tutorial Party 1" unseen: the party screen, its tutorial on top (and now marked seen in the save).
		Assert.Equal(UIManager.State.PartyUI, UI.CurrentState);
		Assert.True(Shown("Tutorial Panel"));
		string file = Encoding.Latin1.GetString(File.ReadAllBytes(Path.Combine(dir, Save.fileName)));
		Assert.DoesNotContain("stage001", file); // AES: no plain JSON in the file
		Assert.DoesNotContain("character_id", file);

		Save.meleeResource.Value = 1234;
		Save.magicResource.Value = 7;
		EngineHost.Quit(); // saves
		Assert.Empty(EngineHost.Errors);

		Game.Setup(dir);
		Assert.Equal(new[] { 1234, 0, 7 }, Souls());
		Assert.Equal(UIManager.State.MissionUI, UI.CurrentState); // the party tutorial was seen
		Assert.Equal(new[] { 1 }, Heroes());
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void PartyUnlocksAddsRemovesAndRecoversWithSoulsRefusingWhatItCannotPay()
	{
		CloseTutorial();
		Assert.False(Game.Find("Banner 3").GetComponent<BoxCollider>().enabled); // the Mage, until 1-1 is passed
		UnlockUpTo(1, 2);
		Game.Toggle("Map Button", true);
		CloseTutorial();
		Game.Toggle("Party Button", true);
		Assert.True(Game.Find("Banner 3").GetComponent<BoxCollider>().enabled); // shown again: can be unlocked
		OpenBanner(2); // the Archer: not owned, can be bought for 10 orange souls
		Assert.True(Shown("Unlock 2"));
		Assert.False(Shown("Status 2") || Shown("Add 2"));
		Game.Click("Unlock 2");
		Assert.True(AudioController.IsPlaying("W_click")); // refused: the button shakes, nothing changes
		Assert.Equal(new[] { 1 }, Heroes());
		Assert.Equal(new[] { 0, 0, 0 }, Souls());

		Save.rangeResource.Value = 15;
		Game.Click("Unlock 2");
		Assert.Equal(new[] { 1, 2 }, Heroes());
		Assert.Equal(new[] { 0, 5, 0 }, Souls());
		Assert.Equal("5", Text("Orange Souls"));
		Assert.False(Shown("Unlock 2"));

		Game.Click("Add 2");
		Assert.Equal("[1,2,0]", Save.partyData.ToString());
		Assert.Equal("icon-hero-002", Game.Find("Slot 2 Icon").GetComponent<UISprite>().spriteName);
		Game.Click("Remove 2");
		Assert.Equal("[1,0,0]", Save.partyData.ToString());
		Assert.Equal(0, Game.Find("Slot 2 Icon").GetComponent<UISprite>().alpha);
		Assert.True(Shown("Add 2"));

		Hero(1)["hp"].n = 40;
		OpenBanner(1); // switches: the Archer's banner closes, the Knight's opens
		Assert.False(Shown("Remove 1")); // never the last member
		Game.Click("Recover 1"); // 60 blue souls needed, none owned
		Assert.Equal(40, Hero(1)["hp"].n);
		Save.meleeResource.Value = 100;
		Game.Click("Recover 1");
		Assert.Equal(100, Hero(1)["hp"].n);
		Assert.Equal(new[] { 40, 5, 0 }, Souls());
		Assert.False(Shown("Recover 1"));

		Game.Click("Status 1");
		Assert.True(Game.WaitFor(() => UI.CurrentState == UIManager.State.StatusUI && Text("Hero Name") == "Knight", 1));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void StatusEquipsFromTheBagSellsForSoulsCountsDownHpAndGoesBackToTheParty()
	{
		CloseTutorial();
		Hero(1)["hp"].n = 60;
		Save.bag.Modify(6, 2);
		OpenBanner(1);
		CloseTutorial(); // "Tutorial Party 2"
		Game.Click("Status 1");
		for (int i = 1; i <= 3; i++)
		{
			Assert.True(Game.WaitFor(CloseTutorial, 1), "status tutorial " + i);
		}
		Assert.False(Shown("Party Button")); // the menu bar gives way to the back button
		Assert.Equal(1, Save.bag.GetAmount(1)); // the tutorials' item
		Assert.Equal("(max. in 8 mins.)", Text("HP Countdown")); // 40 of 100 HP missing, 5% a minute

		Game.Click("Item 1");
		Game.Click("Equip");
		Game.Click("Equip Yes");
		Assert.Equal((1, 10), ((int)Hero(1)["equipment_id"].n, (int)Hero(1)["bonus_hp"].n));
		Assert.Equal(0, Save.bag.GetAmount(1));
		Assert.False(Shown("Item 1"));

		Game.Click("Item 6");
		Game.Click("Equip");
		Game.Click("Equip Yes");
		Assert.Equal((6, 20, 3), ((int)Hero(1)["equipment_id"].n, (int)Hero(1)["bonus_hp"].n, (int)Hero(1)["bonus_power"].n));
		Assert.Equal((1, 1), (Save.bag.GetAmount(1), Save.bag.GetAmount(6))); // the old item back in the bag
		Assert.Equal("(max. in 10 mins.)", Text("HP Countdown")); // now 60 of 120
		Assert.Equal("item-006", Game.Find("Equipped Icon").GetComponent<UISprite>().spriteName);

		Game.Click("Item 6");
		Game.Click("Sell");
		Game.Click("Sell Yes");
		Assert.Equal(0, Save.bag.GetAmount(6));
		Assert.Equal(new[] { 0, 0, 100 }, Souls()); // item 6 sells for 100 purple souls
		Assert.Equal("100", Text("Status Purple Souls"));

		Game.Click("Back To Party");
		Assert.True(Game.WaitFor(() => UI.CurrentState == UIManager.State.PartyUI, 1));
		Assert.True(Shown("Party Button") && !Shown("Back To Party") && !Shown("Status Main"));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void MapPagesThroughUnlockedWorldsAndAStageOpensItsUnreadStoryThenTheBattle()
	{
		CloseTutorial();
		var map = new MissionInfo(Save.availableStage);
		map.UplockNextStage(1, 3); // worlds 2 and 3 open at their first stage
		map.UplockNextStage(2, 3);
		Save.battleWorld = 2;
		Save.battleStage = 3;
		Game.Toggle("Map Button", true);
		CloseTutorial();
		Assert.True(Shown("Stage 1-3") && Shown("Next") && !Shown("Back"));
		Game.Click("Next");
		Game.Click("Next");
		Assert.True(Shown("Stage 3-1") && !Shown("Stage 1-1") && !Shown("Next"));
		Assert.False(Game.Find("Stage 3-2").GetComponent<BoxCollider>().enabled); // not reached yet
		Game.Click("Back");
		Assert.True(Shown("Stage 2-1") && Shown("Next") && Shown("Back"));
		Game.Click("Back");

		Game.Click("Stage 1-1");
		Assert.Equal((1, 1), (Save.battleWorld, Save.battleStage));
		Assert.True(Game.WaitFor(() => Game.Scene == Game.Story && Text("Story Title") == "The Journey Begins", 2));
		Game.Click("Story");
		Game.Click("Story");
		Assert.True(Save.storyManager.IsRead("BSB010100"));
		Assert.True(Game.WaitFor(() => Game.Scene == SceneConfiguration.BATTLE_SCENE, 2));
		Assert.Empty(EngineHost.Errors);

		Game.Setup(dir); // read, so played no more: straight through the preload scene
		CloseTutorial();
		Game.Click("Stage 1-1");
		bool story = false;
		bool preload = false;
		Assert.True(Game.WaitFor(() =>
		{
			story |= Game.Scene == Game.Story;
			preload |= Game.Scene == Game.Preload;
			return Game.Scene == SceneConfiguration.BATTLE_SCENE;
		}, 3));
		Assert.True(preload && !story);
	}

	[Fact]
	public void OptionsSwitchMusicAndSoundAndTheDebugToolsResetAndFillTheSaveForTheNextStart()
	{
		CloseTutorial();
		Save.storyManager.MarkRead("BSB010100");
		Game.Toggle("Option Button", true);
		Assert.True(Game.Find("Music").GetComponent<UIToggle>().value && Game.Find("Sound").GetComponent<UIToggle>().value);
		Game.Toggle("Music", false);
		Game.Toggle("Sound", false);
		Assert.True(AudioController.musicPaused);
		Assert.Equal(0, AudioController.GetCategoryVolume("FX"));
		Assert.False(Shown("Add Souls")); // until the developer switch
		Game.Click("Developer");
		Game.Click("Add Souls");
		Game.Click("Add Items");
		Assert.Equal(new[] { 9999999, 9999999, 9999999 }, Souls());
		Assert.All(Enumerable.Range(1, 6), id => Assert.Equal(1, Save.bag.GetAmount(id)));
		Game.Click("Reset Tutorial");
		Assert.Equal(0, Save.tutorialCheckList.Count);
		Game.Click("Reset Story"); // saves and goes back to the title
		Assert.False(Save.storyManager.IsRead("BSB010100"));
		Assert.Equal(Game.Title, Game.Scene);
		Assert.True(ToMenuScreen());
		Assert.Equal(UIManager.State.PartyUI, UI.CurrentState); // the party tutorial unseen again
		Assert.True(Shown("Tutorial Panel"));
		Assert.Empty(EngineHost.Errors);

		Game.Setup(dir);
		Assert.False(Save.isMusicOn || Save.isSoundOn);
		Assert.True(AudioController.musicPaused);
		Assert.Equal(0, AudioController.GetCategoryVolume("FX"));
		Assert.Equal(new[] { 9999999, 9999999, 9999999 }, Souls());
		Assert.Equal(6, Save.bag.data.Count);
		Assert.False(Save.storyManager.IsRead("BSB010100"));
		Game.Toggle("Option Button", true);
		Game.Toggle("Music", true);
		Assert.True(Save.isMusicOn && AudioController.IsPlaying(UIManager.BgmName));
		Save.ActivateMusic(false);
		Save.ActivateMusic(true); // as RefreshAudioSettings turns it back on: the music resumes
		Assert.True(AudioController.IsPlaying(UIManager.BgmName));
	}

	[Fact]
	public void MenuBarSwitchesScreensAndTheStoryButtonReplaysTheReadStoriesThenReturns()
	{
		CloseTutorial();
		Assert.False(Shown("Tutorial Background"));
		Game.Toggle("Map Button", true);
		Assert.True(Game.WaitFor(CloseTutorial, 1)); // "Tutorial Mission 1"
		Assert.Equal(UIManager.State.MissionUI, UI.CurrentState);
		Assert.True(Shown("Mission") && !Shown("Party"));
		Game.Toggle("Option Button", true);
		Assert.Equal(UIManager.State.OptionUI, UI.CurrentState);
		Assert.True(Shown("Option") && !Shown("Mission"));
		Game.Toggle("Party Button", true);
		Assert.Equal(UIManager.State.PartyUI, UI.CurrentState);
		Assert.True(Shown("Party") && !Shown("Option"));
		Assert.False(Shown("Tutorial Panel")); // seen: TutorialUI calls back at once

		Save.storyManager.MarkRead("BSB010100");
		Game.Toggle("Story Button", true);
		Assert.True(Game.WaitFor(() => Game.Scene == Game.Story && Text("Story Title") == "The Journey Begins", 1));
		Assert.Equal("Monsters gather at the village gate.", Text("Story Text"));
		Game.Click("Story");
		Assert.Equal("Knight: I will drive them back!", Text("Story Text"));
		Game.Click("Story");
		Assert.True(ToMenuScreen());
		Assert.Equal(UIManager.State.MissionUI, UI.CurrentState);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void AfterTheStoryButtonTheNewPartyScreensBannersStillFollowRegeneration()
	{
		CloseTutorial();
		Save.storyManager.MarkRead("BSB010100");
		Game.Toggle("Story Button", true);
		Assert.True(Game.WaitFor(() =>
		{
			Game.Click("Story");
			return Game.Scene == Game.Menu;
		}, 5));
		Assert.True(ToMenuScreen());
		Game.Toggle("Party Button", true);
		Hero(1)["hp"].n = 10;
		Game.Wait(HPGenerator.instance.periodInSeconds + 0.5f);
		Assert.Equal(15, Hero(1)["hp"].n);
		Assert.Equal("HP 15", Text("HP 1"));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void HeroesRegainHpForThePeriodsSinceTheTimestampUpToFullAndTheBannersAreTold()
	{
		HPGenerator gen = HPGenerator.instance;
		float period = gen.periodInSeconds; // 5% of full HP each
		Hero(1)["hp"].n = 10;
		DateTime away = DateTime.Now.AddSeconds(-3.5 * period);
		Save.hpGeneratateTimestamp = away;
		Save.SaveGame();

		Game.Setup(dir); // the game was closed for three and a half periods
		Game.Wait(0.1f);
		Assert.Equal(25, Hero(1)["hp"].n);
		Assert.Equal(away.AddSeconds(3 * period), Save.hpGeneratateTimestamp, TimeSpan.FromMilliseconds(1));

		int told = 0;
		HPGenerator.instance.GeneratedNotify += () => told++;
		Game.Toggle("Party Button", true);
		Hero(1)["bonus_hp"].n = 20;
		Hero(1)["hp"].n = 115;
		Game.Wait(period / 2 + 0.5f); // the half period left over, played
		Assert.Equal(120, Hero(1)["hp"].n); // capped at hp_max + bonus_hp
		Assert.Equal(1, told);
		Assert.Equal("HP 120", Text("HP 1"));

		Hero(1)["hp"].n = 0;
		Save.hpGeneratateTimestamp = DateTime.Now.AddSeconds(-2 * period);
		EngineHost.Pause(true); // two periods in the background
		EngineHost.Pause(false);
		Game.Wait(0.1f);
		Assert.Equal(12, Hero(1)["hp"].n);
		Assert.Equal(2, told);
		Assert.Empty(EngineHost.Errors);
	}
}
