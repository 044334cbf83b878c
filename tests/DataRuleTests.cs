// Rules the scripts apply to the shipped data (StreamingAssets/game.db), on a started game's DBManager.
// (DBManager's typed rows are covered by DatabaseToolsTests; the soul counters' save round trip by MenuTests.)
using Xunit;

public class DataRuleTests : Play
{
	[Fact]
	public void MissionInfoUnlocksTheNextStageThenTheNextWorldAndNothingPastTheLastWorld()
	{
		var map = new MissionInfo(new JSONObject("{\"stage001\":[1]}"));
		map.UplockNextStage(1, 1);
		map.UplockNextStage(1, 1);
		Assert.Equal("[1,2]", map.data["stage001"].ToString()); // once only
		map.UplockNextStage(1, 3); // world 1's last stage
		Assert.Equal("{\"stage001\":[1,2],\"stage002\":[1]}", map.data.ToString());

		map = new MissionInfo(new JSONObject("{\"stage001\":[1],\"stage002\":[1],\"stage003\":[1],\"stage004\":[1],\"stage005\":[1,2,3]}"));
		string before = map.data.ToString();
		map.UplockNextStage(MissionInfo.MAXIMUM_WORLD, 3);
		Assert.Equal(before, map.data.ToString());
		int world;
		int stage;
		map.FindLastWorldAndStage(out world, out stage);
		Assert.Equal((5, 3), (world, stage));
	}

	[Fact]
	public void NewCharacterComesFromItsRowAndSkillAndALevelUpAddsTheNextStatRowAndHeals()
	{
		var heroes = new CharacterManager(null);
		heroes.UnlockNewCharacter(2);
		heroes.UnlockNewCharacter(2);
		Assert.Equal(1, heroes.data.Count);
		JSONObject archer;
		heroes.GetCharacterData(2, out archer);
		// db_character 2: Archer, Hero002, range, level_max 5, hp 80, power 12, attack_speed 1.2, critical_dmg 50, skill 5.
		Assert.Equal("{\"character_id\":2,\"codename\":\"Archer\",\"prefab_code\":\"Hero002\",\"attack_type\":\"range\",\"level\":1,\"level_max\":5," +
			"\"hp\":80,\"hp_max\":80,\"power\":12,\"speed\":1.2,\"critical_chance\":0,\"critical_damage\":50,\"skill_id\":5," +
			"\"skill_codename\":\"CRITICAL_WOUND\",\"skill_cooldown\":20,\"equipment_id\":0,\"bonus_hp\":0,\"bonus_power\":0,\"bonus_speed\":0," +
			"\"bonus_critical_chance\":0,\"bonus_critical_damage\":0,\"bonus_passive_codename\":\"\"}", archer.ToString());

		archer["bonus_hp"].n = 10;
		archer["hp"].n = 5;
		heroes.UpgradeHero(2, 1); // db_stat level 2: hp +20, power +2
		Assert.Equal((2f, 100f, 110f, 14f), (archer["level"].n, archer["hp_max"].n, archer["hp"].n, archer["power"].n));
	}

	[Fact]
	public void InventoryAmountsStayBetweenZeroAndTheMaximum()
	{
		var bag = new Inventory(null);
		bag.Modify(3, 5);
		bag.Modify(3, 200);
		Assert.Equal(Inventory.MAXIMUM, bag.GetAmount(3));
		bag.Modify(3, -500);
		Assert.Equal(0, bag.GetAmount(3));
		Assert.Equal(1, bag.data.Count);
	}
}
