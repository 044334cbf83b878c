// The host's scenes "S00 - Title", "S03 - Preload Battle", "S04 - Story" and the menu's prefabs, built in code as the scene files would hold them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
	public const string SavePassword = "battle-rpg-save";

	// Integers read from the shipped database (StreamingAssets/game.db) while building: counts the scene files were made for.
	public static List<int> DbInts(string sql)
	{
		var list = new List<int>();
		string path = Path.Combine(Application.streamingAssetsPath, "game.db");
		var db = new SQLiteDB();
		db.Open(path);
		var q = new SQLiteQuery(db, sql);
		while (q.Step())
		{
			list.Add(q.GetInteger("n"));
		}
		q.Release();
		db.Close();
		return list;
	}

	public static int CharacterCount
	{
		get { return DbInts("SELECT COUNT(*) AS n FROM db_character")[0]; }
	}

	public static void RegisterPrefabs()
	{
		// The status screen's full-size hero pictures.
		for (int id = 1; id <= CharacterCount; id++)
		{
			string name = "Full" + id.ToString("00");
			EngineHost.RegisterPrefab("FullCharacter/" + name, EngineHost.BuildPrefab(() => Build.Sprite2D(null, name).gameObject));
		}
	}

	public static void BuildTitle()
	{
		var db = Build.Add<DBManager>("DBManager");
		db.pathType = DBManager.PathType.StreamingAssetsPath;
		db.readMode = DBManager.ReadMode.Disk;
		db.path = "";
		db.fileName = "game.db";
		db.version = "1.0";
		db.syncToPersistPath = true;

		var save = Build.Add<SaveGameManager>("SaveGameManager");
		save.fileName = "EncryptedData";
		save.es2Password = SavePassword;
		save.saveLocation = ES2Settings.SaveLocation.File;
		save.stagePrototype = Game.Resource("StagePrototype");
		save.partyPrototype = Game.Resource("PartyPrototype");

		var hp = Build.Add<HPGenerator>("HPGenerator");
		hp.periodInSeconds = 60f;
		hp.periodRecoverRate = 0.05f;

		Build.Add<NoDestroyObject>("Audio Listener");

		Transform title = Build.Panel("Title").transform;
		Build.Label(title, "Game Title", "Battle RPG");
		Build.Label(title, "Loading Text", "Loading...");
		Build.Add<TitleLoader>("Title Loader");
	}

	public static void BuildPreload()
	{
		Transform p = Build.Panel("Preload").transform;
		Build.Label(p, "Loading Text", "Loading...");
		Build.Add<BattleLoader>("BattleLoader");
	}

	public static void BuildStory()
	{
		GameObject story = Build.Panel("Story");
		story.AddComponent<BoxCollider>();
		var sm = story.AddComponent<StoryManager>();
		sm.titleLabel = Build.Label(story.transform, "Story Title");
		sm.textLabel = Build.Label(story.transform, "Story Text");
		Build.Label(story.transform, "Story Hint", "(tap to go on)");
	}

	// PlayMaker wiring helpers: an owner that is another object, and an event sent on a click.
	public static FsmOwnerDefault Target(GameObject go)
	{
		return new FsmOwnerDefault { OwnerOption = OwnerDefaultOption.SpecifyGameObject, GameObject = go };
	}

	public static PlayMakerFSM AddFsm(GameObject go)
	{
		return go.AddComponent<PlayMakerFSM>();
	}
}

// The title goes on to the main menu once the kept managers are up (the menu's UIManager connects the database).
public class TitleLoader : MonoBehaviour
{
	IEnumerator Start()
	{
		while (DBManager.instance == null || SaveGameManager.instance == null)
		{
			yield return null;
		}
		yield return new WaitForSeconds(0.5f);
		SceneManager.LoadScene(SceneConfiguration.MAIN_MENU_SCENE);
	}
}

// An FSM action that runs host code: what the FSM asset's built-in actions (set property, set label, send event...) do.
public class Do : FsmStateAction
{
	readonly Action<Fsm> action;
	public Do(Action<Fsm> action)
	{
		this.action = action;
	}

	public override void OnEnter()
	{
		action(Fsm);
		Finish();
	}
}
