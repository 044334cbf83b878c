// The battle scene "S01 - GamePlay" as the host builds it, reached from the menu's map.
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests : Play
{
	static string Text(string name)
	{
		return Game.Find(name)?.GetComponent<UILabel>().text;
	}

	static Hero Hero(int i)
	{
		return Battle.players[i];
	}

	static int[] Coins()
	{
		return new[] { Save.meleeResource.Value, Save.rangeResource.Value, Save.magicResource.Value };
	}

	// The enemy on screen made too strong to fall during a rule test.
	static void Toughen()
	{
		Battle.enemy.hpMax = 100000;
		Battle.enemy.hp = 100000;
	}

	static JSONObject SavedHero(int id)
	{
		JSONObject data;
		Save.characterList.GetCharacterData(id, out data);
		return data;
	}

	// An attack command as the enemy's hits and skills send it.
	static JSONObject Hit(int dmg)
	{
		var cmd = new JSONObject(JSONObject.Type.OBJECT);
		cmd.AddField("dmg", dmg);
		return cmd;
	}

	static bool ToMenu(float seconds)
	{
		return Game.WaitFor(() =>
		{
			if (Game.Scene == Game.Story)
			{
				Game.Click("Story");
			}
			return Game.Scene == Game.Menu;
		}, seconds);
	}

	// After a battle lost or left: a restart finds the Knight's hp and the mp saved, and the next stage still locked.
	void RestartKeepsHpAndMpAndLocks(int hp, int mp, int world, int stage)
	{
		Assert.Empty(EngineHost.Errors);
		Game.Setup(dir);
		Assert.Equal((hp, mp), ((int)SavedHero(1)["hp"].n, Save.mp));
		Assert.False(new MissionInfo(Save.availableStage).isUnlock(world, stage));
	}

	[Fact]
	public void WinningStageOneOneByTapsUnlocksTheNextStageAndKeepsCoinsAndItems()
	{
		Assert.Equal(4, ToStage(1, 1)); // the story before 1-1, then the battle's four tutorials
		Assert.Equal("1 / 2", Text("Wave"));
		Start();
		TapUntilDown();
		// The story after wave 1; the battle comes back at wave 2, its tutorials seen and skipped.
		Assert.Equal(0, ToTapToStart());
		Assert.Equal("2 / 2", Text("Wave"));
		Start();
		TapUntilDown();
		Assert.True(Game.WaitFor(() => Game.Find("Mission Complete") != null, 5));
		Assert.True(ToMenu(20));
		Assert.Empty(EngineHost.Errors);
		int[] coins = Coins();
		Assert.True(coins.Sum() > 0);

		Game.Setup(dir);
		Assert.True(new MissionInfo(Save.availableStage).isUnlock(1, 2));
		Assert.Equal(coins, Coins());
		Assert.Equal(1, Save.bag.GetAmount(1)); // monster 1 always drops item 1
	}

	// The Knight wearing the Lucky Clover (item 5, passive LUCKY_STAR), as the status screen's Equip leaves the save.
	static void EquipLuckyClover()
	{
		var clover = new JSONObject(JSONObject.Type.OBJECT);
		clover.AddField("equipment_id", 5);
		clover.AddField("bonus_hp", 0);
		clover.AddField("bonus_power", 1);
		clover.AddField("bonus_speed", 0f);
		clover.AddField("bonus_critical_chance", 0);
		clover.AddField("bonus_critical_damage", 0);
		clover.AddField("bonus_passive_codename", "LUCKY_STAR");
		Save.characterList.EquipItem(1, clover);
		Save.SaveGame();
	}

	[Fact]
	public void AClearedWaveDropsIntoTheSaveAndTheNextEnemySlidesInWithLuckyStarDoublingTheItemChance()
	{
		UnlockUpTo(1, 2);
		EquipLuckyClover();
		ToStage(1, 2); // waves: monster 2 (item 2 at 50%), then monster 3
		Start();
		Enemy first = Battle.enemy;
		Assert.Equal(2, first.mobId);
		Assert.True(Battle.HasLuckyStar());
		// 50% doubled is every time; without the star, not every time.
		Assert.All(Enumerable.Range(0, 100), _ => Assert.True(first.dropItemList().HasField("itemId")));
		Status star = Hero(0).statusEffect.Single(s => s.Codename == Status.Kind.LUCKY_STAR);
		Hero(0).statusEffect.Remove(star);
		Assert.False(Battle.HasLuckyStar());
		Assert.Contains(Enumerable.Range(0, 100), _ => !first.dropItemList().HasField("itemId"));
		Hero(0).statusEffect.Add(star);

		TapUntilDown();
		AnimatedColor tint = first.GetComponentInChildren<EnemyAnimator>().GetComponent<AnimatedColor>();
		Assert.True(Game.WaitFor(() => tint.color.a < 0.9f, 2), tint.color.ToString()); // the death fade goes on past its first frame
		Assert.True(Game.WaitFor(() => Battle.enemy != first && Battle.CurrentState == BattleManager.State.Battle, 10));
		Assert.Equal(3, Battle.enemy.mobId);
		Assert.True(Battle.enemy.gameObject.activeInHierarchy);
		Assert.False(first.gameObject.activeSelf);
		Assert.Equal("2 / 2", Text("Wave"));
		Assert.Equal("200", Text("Enemy HP"));
		Assert.Equal(1, Save.bag.GetAmount(2));
		Game.Wait(1);
		Assert.Equal(Coins().Select(c => c.ToString()), new[] { "Melee Souls", "Range Souls", "Magic Souls" }.Select(Text));
		Assert.True(Battle.enemy.transform.localPosition.magnitude < 0.5f); // slid back from 1000 to its place
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void AStunStopsAHerosAttackUntilItRunsOutAShieldHalvesItsDamageAndTheBackgroundSavesItsHp()
	{
		ToStage(1, 1);
		Start();
		Toughen();
		Hero knight = Hero(0);
		CharacterStatusProcess.AddStatus(knight, 2, Status.Kind.STUN); // as the enemy's Bash lands
		int enemyHp = Battle.enemy.hp;
		Tap(3);
		Assert.Equal(enemyHp, Battle.enemy.hp);
		Game.Wait(2f); // STUN lasts 2 s
		Assert.False(CharacterStatusProcess.HasStatus(knight, Status.Kind.STUN));
		Tap();
		Assert.True(Battle.enemy.hp < enemyHp);

		int hp = knight.hp;
		knight.OnHit(Hit(10));
		Assert.Equal(hp - 10, knight.hp);
		CharacterStatusProcess.AddStatus(knight, 4, Status.Kind.SHIELD);
		knight.OnHit(Hit(10));
		Assert.Equal(hp - 15, knight.hp);
		Assert.Equal((hp - 15).ToString(), Text("Hero 1 HP"));

		hp = knight.hp;
		EngineHost.Pause(true);
		EngineHost.Pause(false);
		Assert.Empty(EngineHost.Errors);
		Game.Setup(dir);
		Assert.Equal(hp, (int)SavedHero(1)["hp"].n);
	}

	[Fact]
	public void TheEnemysDimensionHitsEachHeroForItsOwnDamage()
	{
		Save.characterList.UnlockNewCharacter(2);
		Save.characterList.UnlockNewCharacter(3);
		Save.partyData = new JSONObject("[1,2,3]");
		UnlockUpTo(4, 1);
		ToStage(4, 1); // monster 6 casts Dimension
		Start();
		CharacterStatusProcess.AddStatus(Battle.enemy, 2, Status.Kind.STUN); // no attacks of its own for 2 s
		Hero[] heroes = Battle.players;
		foreach (Hero h in heroes)
		{
			h.hpMax = 1000;
			h.hp = 1000;
		}
		int[] expected = heroes.Select(h => 1000 - SkillCalculator.Dimension(Battle.enemy, h)).ToArray();
		Assert.Equal(3, expected.Distinct().Count()); // the power of each
		SkillManager.instance.ActivateSkill(Battle.enemy, SkillManager.DIMENSION);
		Assert.True(Game.WaitFor(() => heroes.All(h => h.hp < 1000), 1.8f));
		Assert.Equal(expected, heroes.Select(h => h.hp));
	}

	[Fact]
	public void TheEnemysFlareIsReducedByItsPowerOverTheTargetsNotZeroed()
	{
		ToStage(1, 1);
		Start();
		Enemy enemy = Battle.enemy;
		Hero knight = Hero(0);
		CharacterStatusProcess.AddStatus(enemy, 2, Status.Kind.STUN);
		Assert.Equal((1, 10), (enemy.power, knight.power));
		enemy.atkMin = 400;
		enemy.atkMax = 400;
		enemy.atkSpeed = 1;
		int hp = knight.hp;
		SkillManager.instance.ActivateSkill(enemy, SkillManager.FLARE);
		Assert.True(Game.WaitFor(() => knight.hp < hp, 1.8f));
		Assert.Equal(40, hp - knight.hp); // a tenth of 400
	}

	[Fact]
	public void TheSavedPartyAndMpStartTheBattleTapsRaiseMpByTheRatioToTheCapAndSkillsAreRefusedWhenShortStunnedPausedDeadOrBusy()
	{
		Save.characterList.UnlockNewCharacter(2);
		Save.partyData = new JSONObject("[1,2,0]");
		SavedHero(1)["hp"].n = 50;
		Save.mp = 95;
		ToStage(1, 1);
		Assert.Equal(("50", "80", "95 / 100"), (Text("Hero 1 HP"), Text("Hero 2 HP"), Text("MP")));
		Assert.Equal(("20MP", "25MP"), (Text("Skill 1 MP Cost"), Text("Skill 2 MP Cost")));
		Start();
		Toughen();
		MPManager mp = Battle.mpManager;
		Tap(4);
		Assert.Equal(97, mp.MP); // a tap is worth 6 x 6 / 60 MP, the rest carried over
		Tap();
		Assert.Equal(98, mp.MP);
		Game.Click("Auto Button");
		int enemyHp = Battle.enemy.hp;
		Game.Wait(1.2f);
		Assert.True(Battle.enemy.hp < enemyHp); // auto attack hits but gives no MP
		Assert.Equal(98, mp.MP);
		Game.Click("Auto Button");
		Tap(5);
		Assert.Equal((100, "100 / 100"), (mp.MP, Text("MP")));

		mp.MP = 10;
		Game.Click("Skill 1");
		Assert.Equal(10, mp.MP);
		mp.MP = 100;
		CharacterStatusProcess.AddStatus(Hero(1), 2, Status.Kind.STUN);
		Game.Click("Skill 2");
		Assert.Equal(100, mp.MP);
		Game.Click("Pause Button");
		Game.Click("Skill 1");
		Assert.Equal(100, mp.MP);
		Game.Click("Cancel Button");
		Hero(1).OnHit(Hit(9999));
		Assert.True(Hero(1).IsDead);
		Game.Click("Skill 2");
		Assert.Equal(100, mp.MP);
		Assert.Equal(BattleManager.State.Battle, Battle.CurrentState); // the Knight fights on

		Game.Click("Skill 1");
		Assert.Equal(80, mp.MP);
		Assert.Equal("15", Text("Skill 1 Cooldown"));
		enemyHp = Battle.enemy.hp;
		Tap();
		Game.Click("Skill 1");
		Assert.Equal((enemyHp, 80), (Battle.enemy.hp, mp.MP)); // the Knight is busy casting: no attack, no skill
		Game.Wait(3f);
		Assert.True(CharacterStatusProcess.HasStatus(Battle.enemy, Status.Kind.STUN)); // the Bash landed
		Game.Click("Skill 1");
		Assert.Equal(80, mp.MP); // cooling down
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void InWorldFiveTheClockRunsTwiceAsLongAndAtZeroTheBattleIsLostHpAndMpSavedBackToTheMenu()
	{
		UnlockUpTo(5, 1);
		ToStage(5, 1);
		Assert.Equal("10:00", Text("Clock"));
		Start();
		Tap(5);
		Hero knight = Hero(0);
		Assert.True(Game.WaitFor(() => knight.hp < knight.hpMax, 10));
		Battle.missionClock.timeout = 1.05f;
		Game.Wait(0.5f);
		Assert.Equal("0:01", Text("Clock"));
		Assert.True(Game.WaitFor(() => Battle.busy, 1));
		Assert.Equal("0:00", Text("Clock"));
		int hp = knight.hp;
		int mpLeft = Battle.mpManager.MP;
		Assert.Equal(hp, (int)SavedHero(1)["hp"].n);
		Assert.True(Game.WaitFor(() => Game.Find("Game Over") != null, 2));
		Assert.True(ToMenu(10));
		RestartKeepsHpAndMpAndLocks(hp, mpLeft, 5, 2);
	}

	[Fact]
	public void ThePauseDialogFreezesTheBattleCancelResumesItAndQuitSavesAndGoesBackToTheMenu()
	{
		ToStage(1, 1);
		Start();
		Toughen();
		Tap(5);
		Game.Click("Pause Button");
		Assert.NotNull(Game.Find("Quit Dialog"));
		float clock = Battle.missionClock.timeout;
		int enemyHp = Battle.enemy.hp;
		int heroHp = Hero(0).hp;
		Game.Wait(1);
		Tap(2);
		Assert.Equal((clock, enemyHp, heroHp, 3), (Battle.missionClock.timeout, Battle.enemy.hp, Hero(0).hp, Battle.mpManager.MP));
		Game.Click("Cancel Button");
		Assert.Null(Game.Find("Quit Dialog"));
		Tap();
		Game.Wait(0.5f);
		Assert.True(Battle.enemy.hp < enemyHp);
		Assert.True(Battle.missionClock.timeout < clock);

		Hero(0).OnHit(Hit(30));
		Game.Click("Pause Button");
		int hp = Hero(0).hp;
		int mpLeft = Battle.mpManager.MP;
		Game.Click("Quit Button");
		Assert.True(Game.WaitFor(() => Game.Scene == Game.Menu, 5));
		RestartKeepsHpAndMpAndLocks(hp, mpLeft, 1, 2);
	}

	[Fact]
	public void TheFinalBossAtZeroHpHealsVanishesTheHeroesAndEndsOnItsGameOverStory()
	{
		UnlockUpTo(4, 4);
		ToStage(4, 4);
		Start();
		LastBoss boss = Battle.enemy as LastBoss;
		Assert.NotNull(boss);
		Assert.Equal("?????????", Text("Enemy HP"));
		boss.hp = 1; // through its component, as a long fight would leave it
		Tap();
		Assert.True(boss.IsDead);
		Assert.True(Game.WaitFor(() => boss.hp > 0, 3)); // it heals
		Assert.All(Battle.players, h => Assert.False(h.isActive)); // the heroes are stopped
		Assert.True(Game.WaitFor(() => Hero(0).IsDead, 5)); // its vanish
		Assert.True(Game.WaitFor(() => Game.Find("Game Over") != null, 3));
		Assert.True(Game.WaitFor(() => Game.Scene == Game.Story && Text("Story Title") == "The Last Light", 10));
		Assert.True(ToMenu(10));
		Assert.True(Save.storyManager.IsRead(StoryDataManager.FinalBossGameOverStoryId));
		Assert.Empty(EngineHost.Errors);
	}
}
