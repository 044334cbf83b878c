// Steps the tests share: a fresh game in its own temp data folder (Game.Setup), and for battles the map to a stage
// as a player goes there, the stories and tutorials clicked away, the tap to start, taps.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public abstract class Play : IDisposable
{
	protected readonly string dir = Path.Combine(Path.GetTempPath(), "tb-" + Guid.NewGuid().ToString("N"));

	protected Play()
	{
		UnityEngine.Random.InitState(7);
		Game.Setup(dir);
	}

	public void Dispose()
	{
		EngineHost.Reset();
		try
		{
			Directory.Delete(dir, true);
		}
		catch (IOException)
		{
		}
	}

	protected static SaveGameManager Save
	{
		get { return SaveGameManager.instance; }
	}

	protected static BattleManager Battle
	{
		get { return BattleManager.instance; }
	}

	protected static void Frames(int n)
	{
		for (int i = 0; i < n; i++)
		{
			EngineHost.Frame();
		}
	}

	// A prepared save: every stage before world-stage unlocked (as won battles leave it).
	protected static void UnlockUpTo(int world, int stage)
	{
		var map = new MissionInfo(Save.availableStage);
		for (int w = 1; w <= world; w++)
		{
			for (int s = 1; s <= 4; s++)
			{
				if (w < world || s < stage)
				{
					map.UplockNextStage(w, s);
				}
			}
		}
		Save.availableStage = map.data;
		Save.SaveGame();
	}

	static bool CloseTutorial()
	{
		return Game.Click("Tutorial Panel");
	}

	// From the menu: the map, its world pages, the stage button; then stories and tutorials up to the tap to start.
	protected static int ToStage(int world, int stage)
	{
		CloseTutorial();
		Assert.True(Game.Toggle("Map Button", true));
		string name = "Stage " + world + "-" + stage;
		Assert.True(Game.WaitFor(() =>
		{
			CloseTutorial();
			if (Game.Find(name) == null)
			{
				Game.Click("Next");
			}
			return Game.Find(name) != null;
		}, 10));
		Game.Click(name);
		return ToTapToStart();
	}

	// Story pages and tutorials clicked away until the battle shows its tap-to-start panel; the tutorials closed.
	protected static int ToTapToStart()
	{
		int tutorials = 0;
		Assert.True(Game.WaitFor(() =>
		{
			if (Game.Scene == Game.Story)
			{
				Game.Click("Story");
			}
			if (CloseTutorial())
			{
				tutorials++;
			}
			return Game.Find("Tap To Start") != null;
		}, 30), Game.Show());
		return tutorials;
	}

	protected static void Start()
	{
		Game.Click("Tap To Start");
		Assert.True(Game.WaitFor(() => Battle.CurrentState == BattleManager.State.Battle && Game.Find("Tap To Start") == null, 2));
	}

	protected static void Tap(int times = 1)
	{
		for (int i = 0; i < times; i++)
		{
			Game.Click("Tap Area");
			Frames(3);
		}
	}

	// Taps until the enemy on screen is down (a player's pace: ten taps a second, at most a minute).
	protected static void TapUntilDown()
	{
		Enemy enemy = Battle.enemy;
		for (int i = 0; i < 600 && !enemy.IsDead; i++)
		{
			Tap();
		}
		Assert.True(enemy.IsDead, Game.Show());
	}
}
