// The components the host's scenes and prefabs place, doing their work where the game uses them
// (menu: labels, screens, portrait camera, fade, kept objects; battle: background effects, pools, damage labels,
// skill messages and effects, status icons, sounds).
using System.Linq;
using Spine.Unity;
using UnityEngine;
using Xunit;

public class ComponentTests : Play
{
	static string Text(Transform t)
	{
		return t.GetComponent<UILabel>().text;
	}

	static int Children(string name)
	{
		return Game.Find(name).transform.childCount;
	}

	static string Icon(string name)
	{
		return Game.Find(name)?.GetComponent<UISprite>().spriteName;
	}

	static bool Played(string sound, float volume)
	{
		return AudioController.sounds.Any(s => s.audioID == sound && Mathf.Abs(s.volume - volume * AudioController.GetCategoryVolume("FX")) < 1e-4f);
	}

	[Fact]
	public void MenuLabelsScreensPortraitCameraAndTheStageFadeDoTheirWork()
	{
		Game.Click("Tutorial Panel");
		Assert.Equal("Party", Text(Game.Find("Party Button").transform.Find("Label"))); // SetDefaultLocalText, sheet GENERAL
		Assert.Null(Game.Find("Map Title"));
		Game.Toggle("Map Button", true);
		Assert.NotNull(Game.Find("Map Title")); // AutoActive follows the mission screen
		Game.Click("Tutorial Panel");
		Game.Toggle("Option Button", true);
		Game.Wait(0.1f);
		Assert.Null(Game.Find("Map Title"));
		Assert.Equal("Music", Text(Game.Find("Music").transform.Find("Label")));
		Assert.Equal("Version 1.0.2", Text(Game.Find("Version").transform));

		Game.Toggle("Party Button", true);
		Game.Click("Banner 1");
		Game.Wait(0.6f);
		Game.Click("Tutorial Panel");
		Game.Click("Status 1");
		for (int i = 0; i < 3; i++)
		{
			Game.WaitFor(() => Game.Click("Tutorial Panel"), 1);
		}
		// UIViewport: the portrait's one-unit box, centred, as the menu camera sees it (360 px a unit on 1280x720).
		var portrait = Game.Find("Portrait Camera").GetComponent<Camera>();
		Assert.True(portrait.enabled);
		Assert.Equal(new Rect(0.359375f, 0.25f, 0.28125f, 0.5f), portrait.rect);
		Assert.Equal(0.5f, portrait.orthographicSize);

		Game.Click("Back To Party");
		Game.Toggle("Map Button", true);
		// IndicatorRenderer.CreateBlock: 1280x720 in 160x180 blocks, 8 columns of the table, clear at rest.
		GameObject fade = Game.Find("Fading Indicator");
		fade.GetComponent<IndicatorRenderer>().CreateBlock(); // made again: every old block goes first
		UISprite[] blocks = fade.GetComponentsInChildren<UISprite>();
		Assert.Equal((32, 8), (blocks.Length, fade.GetComponent<UITable>().columns));
		Assert.All(blocks, b => Assert.Equal(0, b.alpha));
		Game.Click("Stage 1-1");
		Game.Wait(0.15f); // the fade out darkens from the bottom row up
		Assert.True(blocks.Skip(24).Min(b => b.alpha) > 0.3f, Game.Show());
		Assert.True(blocks.Take(8).Max(b => b.alpha) < 0.1f, Game.Show());
		Assert.True(Game.WaitFor(() => Game.Scene == Game.Story, 1));
		Assert.Single(EngineHost.Roots, r => r.name == "Audio Listener"); // NoDestroyObject kept it
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void InBattleTheBackgroundPoolsDamageLabelsSkillEffectsMessagesStatusIconsAndSoundsDoTheirWork()
	{
		UnlockUpTo(4, 1); // world 4: the entrance smoke, a crow flying round; monster 6 casts Dimension
		foreach (int id in new[] { 2, 4 })
		{
			Save.characterList.UnlockNewCharacter(id);
		}
		Save.partyData = new JSONObject("[1,2,4]"); // Bash, Critical Wound, Shield
		Save.mp = 100;
		ToStage(4, 1);
		UISprite[] blocks = Game.Find("Fading Indicator").GetComponentsInChildren<UISprite>();
		Assert.Equal(12, blocks.Length); // 320x240 blocks
		Assert.All(blocks, b => Assert.Equal(0, b.alpha)); // faded in from black
		GameObject smoke = Game.Find("Intro Smoke");
		Assert.NotNull(smoke);
		Transform crow = Game.Find("Crow").transform;
		Vector3 crowAt = crow.localPosition;
		Assert.False(Played("Boss_Boom1", 0.3f)); // the pooled Dimension effects are silent until they play
		Start();

		// A tap: each hero's hit shows a pooled hit effect and a damage label that floats left and hands itself back.
		Hero[] heroes = Battle.players;
		int enemyHp = Battle.enemy.hp;
		Tap();
		DmgLabelAnimation[] labels = Game.Find("Damage Labels").GetComponentsInChildren<DmgLabelAnimation>();
		Assert.Equal(3, labels.Length);
		Assert.Equal(enemyHp - Battle.enemy.hp, labels.Sum(l => int.Parse(l.uiLabel.text)));
		Assert.All(labels, l => Assert.True(l.isLock && l.isEnemy));
		float labelX = labels[0].transform.localPosition.x;
		Assert.Equal(10 - 3, Children("Player FX Pool"));
		Assert.Equal(3, Battle.enemy.GetComponentsInChildren<UI2DSpriteAnimation>().Count(a => a.name == "Hit FX"));

		Game.Click("Skill 1");
		Game.Click("Skill 2");
		Game.Click("Skill 3");
		SkillManager.instance.ActivateSkill(Battle.enemy, SkillManager.DIMENSION); // as its skill timer does
		Frames(2);
		Assert.Equal(0, Children("Charge FX Pool")); // three casting heroes and the enemy
		Assert.All(heroes, h => Assert.NotNull(h.heroAnim.fxTransform.Find("Charge FX")));
		Vector3 orb = Game.Find("Orb 1").transform.localPosition; // moveToPathLoop: from its start (-40,-40) along the path
		Assert.True(orb.x == orb.y && orb.x > -40 && orb.x < 0, orb.ToString());
		Game.Wait(0.55f);
		Assert.Equal(new Vector3(0, 60, 0), Game.Find("Orb 1").transform.localPosition); // ... and its path's end
		Assert.True(labels[0].transform.localPosition.x < labelX - 50 && labels[0].transform.localScale.x < 1);
		Assert.Equal(10, Children("Player FX Pool"));

		// CharacterMessage: each caster's skill name in a bubble sized to it, from the pool and back.
		Game.Wait(0.2f);
		Assert.Equal(new[] { "Bash", "Critical Wound", "Shield" }, heroes.Select(h => Text(h.heroAnim.messageTransform.Find("Message/Message Text"))));
		Assert.Equal(1, Children("Message Pool"));
		var bubble = heroes[1].heroAnim.messageTransform.Find("Message/Message Background").GetComponent<UISprite>();
		Assert.True(bubble.width > 120);
		// sound_fx_play of the Bash effect on the enemy: its sound, after its delay.
		Assert.True(Game.WaitFor(() => AudioController.sounds.Any(s => s.audioID == "W_attack" && s.startedAt > Time.time), 1));
		Assert.True(Battle.enemy.transform.Find("Bash").gameObject.activeSelf);
		// enableEffect: the shield's glow hidden as it shows, then lit.
		Transform shield = null;
		Assert.True(Game.WaitFor(() => (shield = heroes[0].heroAnim.fxTransform.Find("Shield")) != null && shield.gameObject.activeSelf && !shield.Find("Shield Glow").gameObject.activeSelf, 1));
		Assert.True(Game.WaitFor(() => shield.Find("Shield Glow").gameObject.activeSelf, 0.5f));
		Assert.True(Played("debuff", 1)); // sound_level_max of the Critical Wound effect

		// DimensionAnimation: the rifts on each hero play their animation, scaled 1-2, with its sound_fx_set_player.
		Assert.True(Game.WaitFor(() => heroes.All(h => h.heroAnim.fxTransform.Find("Dimension/Rift 5") != null), 1));
		SkeletonAnimation[] rifts = heroes[0].heroAnim.fxTransform.Find("Dimension").GetComponentsInChildren<SkeletonAnimation>();
		Assert.All(rifts, r => Assert.True(r.AnimationName == "animation" && r.transform.localScale.x >= 1 && r.transform.localScale.x <= 2));
		Assert.True(Played("Boss_Boom1", 0.3f));
		Assert.Equal(4, Children("Charge FX Pool"));
		Assert.All(labels, l => Assert.True(!l.gameObject.activeSelf && !l.isLock && l.transform.localPosition == Vector3.zero));

		// StatusDisplay: the Bash's stun and the party's buffs as icons.
		Assert.True(Game.WaitFor(() => Icon("Enemy Status Icon 1") == "icon-stun", 1), Game.Show());
		Assert.Equal(new[] { "icon-cri-up", "icon-shield" }, new[] { Icon("Hero 1 Status Icon 1"), Icon("Hero 1 Status Icon 2") });

		Assert.True(Game.WaitFor(() => rifts.All(r => !r.gameObject.activeSelf && r.AnimationName == null), 2));
		Assert.Equal(4, Children("Message Pool"));
		Assert.Equal(120, bubble.width);
		Assert.True(Game.WaitFor(() => Icon("Enemy Status Icon 1") == null, 3)); // the stun ran out
		Assert.True(smoke == null); // destroyEffect: gone 2.5 s after the background came
		Assert.True(Vector3.Distance(crowAt, crow.localPosition) > 100); // moveToPathLoop01
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void InStageOneOneTheBackgroundTwinklesAndTheEnemysFlareDrawsItsBeamAndTurnsItsRays()
	{
		ToStage(1, 1); // world 1: fireflies and leaves; monster 1 casts Flare
		Start();
		SkillManager.instance.ActivateSkill(Battle.enemy, SkillManager.FLARE); // as its skill timer does
		Transform flare = null;
		// rotationLineBattleEffect: the rays hidden as the flare shows on its target, then shown at their places,
		// turning from +-60 degrees to 0.
		Assert.True(Game.WaitFor(() => (flare = Battle.players[0].heroAnim.fxTransform.Find(SkillManager.FLARE)) != null
			&& flare.gameObject.activeSelf && !flare.Find("Flare Rays/Ray 1").gameObject.activeSelf, 1.5f));
		Transform[] rays = { flare.Find("Flare Rays/Ray 1"), flare.Find("Flare Rays/Ray 2") };
		Assert.True(Game.WaitFor(() => rays[0].gameObject.activeSelf, 0.5f));
		Assert.Equal(60, rays[0].localEulerAngles.z, 0.01);
		Assert.True(Game.WaitFor(() => rays[1].gameObject.activeSelf, 0.5f));
		Game.Wait(0.4f);
		Assert.Equal(new[] { new Vector3(-30, 0, 0), new Vector3(30, 0, 0) }, rays.Select(r => r.localPosition));
		Assert.All(rays, r => Assert.True(r.localEulerAngles.z < 1 || r.localEulerAngles.z > 359));
		// line2pos: the beam from the flare's origin to its target, where the flare now is.
		var beam = flare.GetComponentInChildren<LineRenderer>();
		Assert.Equal((flare.Find("Flare Origin").position, flare.Find("Flare Target").position), (beam.GetPosition(0), beam.GetPosition(1)));

		// randomEnableEffect (a firefly) and randomSpawnEffect (a leaf): shown and hidden in turn, at random places.
		Transform firefly = Game.Find("Fireflies").transform.GetChild(0);
		Transform leaf = Game.Find("Leaves").transform.GetChild(0);
		var seen = new[] { firefly, leaf }.ToDictionary(t => t, t => new System.Collections.Generic.List<(bool, Vector3)>());
		Game.WaitFor(() =>
		{
			foreach (var t in seen.Keys)
			{
				seen[t].Add((t.gameObject.activeSelf, t.localPosition));
			}
			return false;
		}, 3.5f);
		Assert.All(seen.Values, s => Assert.True(s.Count(x => x.Item1) >= 15 && s.Count(x => !x.Item1) >= 15)); // each for 0.5 s or more
		Assert.True(seen[firefly].Where(x => x.Item1).Select(x => x.Item2).Distinct().Count() >= 2);
		Assert.All(seen[firefly], x => Assert.True(Mathf.Abs(x.Item2.x) <= 500 && Mathf.Abs(x.Item2.y) <= 200));
		Assert.All(seen[leaf], x => Assert.True(Mathf.Abs(x.Item2.x) <= 600 && x.Item2.y >= 100 && x.Item2.y <= 300));
		Assert.Empty(EngineHost.Errors);
	}
}
