// The battle scene "S01 - GamePlay" of the host: the objects, components and field values the battle
// scripts look up, as the scene file would hold them (blank placeholder art).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the battle scene from the prefabs above. Scene objects are wired to one another by direct
/// field assignment, not by name lookup.
/// </summary>
public static class BattleScene
{
	public const string Name = "S01 - GamePlay";

	/// <summary>
	/// Prefabs come first because BuildScene reads BattlePrefabs' static fields. BuildScene is
	/// handed over as a delegate here, not run.
	/// </summary>
	public static void Register()
	{
		BattlePrefabs.Register();
		EngineHost.RegisterScene(Name, BuildScene);
	}

	// A row of status icons (StatusDisplay on a UIGrid), each icon with its scale and alpha tweens.
	static StatusDisplay Statuses(Transform parent, string name)
	{
		var go = Build.Go(name, parent);
		var grid = BattlePrefabs.Off(Build.Add<UIGrid>(go));
		grid.cellWidth = grid.cellHeight = 40;
		for (int i = 1; i <= 5; i++)
		{
			var icon = Build.Sprite(go.transform, name + " Icon " + i);
			BattlePrefabs.Off(Build.Add<TweenScale>(icon.gameObject)).duration = 0.3f;
			BattlePrefabs.Off(Build.Add<TweenAlpha>(icon.gameObject)).duration = 0.3f;
		}
		return Build.Add<StatusDisplay>(go);
	}

	/// <summary>
	/// Sets x and y with z = 0 and returns the same transform, so a Build call can be placed in one
	/// expression.
	/// </summary>
	static Transform At(Transform t, float x, float y)
	{
		t.localPosition = new Vector3(x, y, 0);
		return t;
	}

	static void BuildScene()
	{
		var root = Build.Go("UI Root").transform;
		// With this scale 720 px make 2 units, so y = ±360 px maps to ±1.
		root.localScale = Vector3.one * (2f / 720f); // pixels to world units, the camera seeing -1..1 high

		var camGo = Build.Go("Camera", root);
		camGo.tag = "MainCamera";
		var cam = Build.Add<Camera>(camGo);
		// A disabled zoom from size 1 to 0.6 over 0.3 s. SkillManager receives it further down.
		var ortho = BattlePrefabs.Off(Build.Add<TweenOrthoSize>(camGo));
		ortho.from = 1f;
		ortho.to = 0.6f;
		ortho.duration = 0.3f;

		var bm = Build.Add<BattleManager>("Battle Manager");
		// Player and GameOverManager share the Battle Manager object; BattleManager keeps the
		// Player through playerController.
		var player = Build.Add<Player>(bm.gameObject);
		Build.Add<GameOverManager>(bm.gameObject);
		var ui = Build.Add<BattleUIManager>("Battle UI");
		var sm = Build.Add<SkillManager>("Skill Manager");

		// ---- the stage: background, then heroes and enemies on the battle panel
		var bgPanel = Build.Go("Background Panel", root).transform;
		var battlePanel = Build.Go("Battle Panel", root).transform;
		var playerRoot = Build.Go("Player Root", battlePanel).transform;
		// The four hero spots form two staggered columns (x −420 and −260), each lower than the
		// last.
		At(Build.Go("P1", playerRoot).transform, -420, -40);
		At(Build.Go("P2", playerRoot).transform, -260, -100);
		At(Build.Go("P3", playerRoot).transform, -420, -180);
		At(Build.Go("P4", playerRoot).transform, -260, -240);
		var mobPosition = At(Build.Go("Mob Position", battlePanel).transform, 300, -60);
		var tapArea = Build.Go("Tap Area", battlePanel);
		// A collider covering the whole 1280×720 screen, on the same object as TabManager.
		Build.Add<BoxCollider>(tapArea).size = new Vector3(1280, 720, 1);
		var tab = Build.Add<TabManager>(tapArea);

		// ---- the HUD
		var enemyHud = At(Build.Go("Enemy HUD", root).transform, 300, 300);
		ui.enemyHpBar = Build.Slider(enemyHud, "Enemy HP Bar");
		ui.enemyHpLabel = Build.Label(enemyHud, "Enemy HP");
		ui.enemyName = Build.Label(enemyHud, "Enemy Name");
		ui.enemyDisplayStatus = Statuses(enemyHud, "Enemy Status");

		var party = Build.Go("Party HUD", root).transform;
		// All six HUD arrays are sized from slots, so index i means the same hero in each.
		int slots = 4;
		ui.playerHpSet = new GameObject[slots];
		ui.playerHpBar = new UISlider[slots];
		ui.playerHpLabel = new UILabel[slots];
		ui.playerIcon = new UISprite[slots];
		ui.playerNameLabel = new UILabel[slots];
		ui.playerStatus = new StatusDisplay[slots];
		for (int i = 0; i < slots; i++)
		{
			string n = "Hero " + (i + 1);
			// Hero HUDs are built inactive at x = −560, −280, 0 and 280 (−560 + 280·i), 320 px
			// down.
			var set = At(Build.Go(n + " HUD", party, false).transform, -560 + 280 * i, -320);
			ui.playerHpSet[i] = set.gameObject;
			ui.playerIcon[i] = Build.Sprite(set, n + " Icon");
			ui.playerNameLabel[i] = Build.Label(set, n + " Name");
			ui.playerHpBar[i] = Build.Slider(set, n + " HP Bar");
			ui.playerHpLabel[i] = Build.Label(set, n + " HP");
			ui.playerStatus[i] = Statuses(set, n + " Status");
		}

		var hud = Build.Go("Battle HUD", root).transform;
		string[] coins = { "Melee Souls", "Range Souls", "Magic Souls" };
		ui.currencyLabel = new NumberAnimation[coins.Length];
		for (int i = 0; i < coins.Length; i++)
		{
			// Three counters at x = −560, −400 and −240, each starting at "0" with a
			// NumberAnimation on the label.
			ui.currencyLabel[i] = Build.Add<NumberAnimation>(At(Build.Label(hud, coins[i], "0").transform, -560 + 160 * i, 320).gameObject);
		}
		ui.itemPool = At(Build.Go("Item Pool", hud).transform, -100, 320);
		// Non-null only because Register ran BattlePrefabs.Register before this builder.
		ui.itemPrototype = BattlePrefabs.ItemDrop;
		ui.itemDropList = new List<ItemDrop>();

		var mp = Build.Add<MPManager>("MP Gauge", hud);
		mp.mpBar = Build.Slider(mp.transform, "MP Bar", 0f);
		mp.mpLabel = Build.Label(mp.transform, "MP");
		var clock = Build.Add<MissionClock>("Mission Clock", hud);
		clock.clockLabel = Build.Label(clock.transform, "Clock");
		ui.waveLabel = Build.Label(hud, "Wave");

		var auto = Build.Sprite(hud, "Auto Button", "btn-auto");
		Build.Add<BoxCollider>(auto.gameObject);
		var autoAttacker = Build.Add<AutoAttacker>(auto.gameObject);
		autoAttacker.autoButton = auto;
		Build.Label(auto.transform, "Auto Text", "AUTO");

		// The pause button is hidden when the battle ends (QuitDialogGo).
		ui.QuitDialogGo = Build.Send(hud, "Pause Button", "II", ui.gameObject, "DisplayQuitDialog");

		// Skill buttons: laid out by the grid once SkillManager has set up those of the party.
		var grid = BattlePrefabs.Off(Build.Add<UIGrid>("Skill Grid", hud));
		grid.cellWidth = 160;
		At(grid.transform, -240, -220);
		var skillButtons = new SkillBtn[4];
		for (int i = 0; i < skillButtons.Length; i++)
		{
			string n = "Skill " + (i + 1);
			var go = Build.Go(n, grid.transform, false);
			Build.Add<BoxCollider>(go);
			var btn = skillButtons[i] = Build.Add<SkillBtn>(go);
			btn.skillIcon = Build.Sprite(go.transform, n + " Icon");
			btn.coolDownText = Build.Label(go.transform, n + " Cooldown");
			btn.mpCostLabel = Build.Label(go.transform, n + " MP Cost");
		}
		// The same four SkillBtn instances go to TabManager here and to SkillManager below.
		tab.SkillButtons = skillButtons;

		// Damage numbers: each label floats away and hands itself back when its tween ends.
		ui.dmgLabelGroup = Build.Go("Damage Labels", root).transform;
		// Twelve damage labels, each with a disabled rise to y = 150 and a shrink from 1 to 0.
		for (int i = 1; i <= 12; i++)
		{
			var label = Build.Label(ui.dmgLabelGroup, "Damage " + i);
			var tp = BattlePrefabs.Off(Build.Add<TweenPosition>(label.gameObject));
			tp.to = new Vector3(0, 150, 0);
			var ts = BattlePrefabs.Off(Build.Add<TweenScale>(label.gameObject));
			ts.from = Vector3.one;
			ts.to = Vector3.zero;
			var dmg = Build.Add<DmgLabelAnimation>(label.gameObject);
			dmg.uiLabel = label;
			// The hand-back hangs on the position tween's end, so AnimateComplete runs when the
			// rise finishes.
			tp.onFinished.Add(new EventDelegate(dmg, "AnimateComplete"));
		}

		// The pools are told to start with 10 hit effects and 5 critical effects.
		ui.playerFx = Pool<UI2DSpritePoolManager>(battlePanel, "Player FX Pool", BattlePrefabs.HitFx, 10);
		ui.criticalFxPool = Pool<UI2DSpritePoolManager>(battlePanel, "Critical FX Pool", BattlePrefabs.CriticalFx, 5);

		// ---- panels over the battle
		var black = Build.Sprite(root, "Black Screen", "black");
		black.color = Color.black;
		black.width = 1280;
		black.height = 720;
		ui.blackScreenSprite = black.gameObject;
		ui.missionCompleteUI = Build.Go("Mission Complete", root, false).transform;
		Build.Label(ui.missionCompleteUI, "Mission Complete Text", "MISSION COMPLETE");
		ui.gameOverUI = Build.Go("Game Over", root, false).transform;
		Build.Label(ui.gameOverUI, "Game Over Text", "GAME OVER");

		var dialog = Build.Sprite(root, "Quit Dialog", "dialog");
		dialog.gameObject.SetActive(false);
		// The dialog starts inactive. Its disabled tween scales it up from 0.1 over 0.2 s.
		ui.quitDialog = BattlePrefabs.Off(Build.Add<TweenScale>(dialog.gameObject));
		ui.quitDialog.from = new Vector3(0.1f, 0.1f, 1);
		ui.quitDialog.duration = 0.2f;
		Build.Label(dialog.transform, "Quit Text", "Leave the battle?");
		Build.Send(dialog.transform, "Quit Button", "Quit", ui.gameObject, "QuitBattle");
		Build.Send(dialog.transform, "Cancel Button", "Cancel", ui.gameObject, "QuitCancel");

		// Tap to start: StartBattle plays its scale tween, whose end hides the panel.
		var start = Build.Send(root, "Tap To Start", null, bm.gameObject, "StartBattle");
		start.SetActive(false);
		Build.Label(start.transform, "Tap To Start Text", "TAP TO START");
		var startTween = BattlePrefabs.Off(Build.Add<TweenScale>(start));
		// Shrinks the panel to 0.01 in 0.3 s. Its finish calls OnTapToStartTweenFinish on the
		// BattleManager component.
		startTween.to = new Vector3(0.01f, 0.01f, 1);
		startTween.duration = 0.3f;
		startTween.onFinished.Add(new EventDelegate(bm, "OnTapToStartTweenFinish"));
		ui.tapToStartPanel = start.transform;

		ui.stageBackgroundRoot = Build.Go("Stage Background", bgPanel).transform;

		// The fade: a table of black blocks made as the editor's CreateBlock leaves them in the scene.
		var fade = Build.Add<IndicatorRenderer>("Fading Indicator", root);
		Build.Add<UITable>(fade.gameObject);
		// The table sits at (−640, 360), the top-left corner of the 1280×720 reference.
		At(fade.transform, -640, 360);
		fade.BlackBlockPrototype = BattlePrefabs.Block;
		fade.ReferenceSize = new Vector2(1280, 720);
		fade.DelayPerRow = 0.1f;
		fade.AlphaTweenDuration = 0.4f;
		// Prototype, reference size and timings are all set before CreateBlock is called here at
		// build time.
		fade.CreateBlock();
		ui.FadingIndicatorRenderer = fade;

		// ---- tutorial: a panel and the black background behind it, both clickable
		var tutorial = Build.Add<TutorialUI>("Tutorial UI", root);
		var tutorialBack = Build.Sprite(tutorial.transform, "Tutorial Background", "black");
		Build.Add<BoxCollider>(tutorialBack.gameObject);
		// The tutorial background starts hidden while the panel stays active. Both carry
		// colliders.
		tutorialBack.gameObject.SetActive(false);
		tutorial.blackground = tutorialBack.gameObject;
		var tutorialPanel = Build.Sprite(tutorial.transform, "Tutorial Panel", "dialog");
		Build.Add<BoxCollider>(tutorialPanel.gameObject);
		tutorial.panel = tutorialPanel.gameObject;
		tutorial.textLabel = Build.Label(tutorialPanel.transform, "Tutorial Text");

		// ---- skills
		sm.tweenOrtho = ortho;
		sm.cameraMain = cam;
		sm.battlePanel = battlePanel;
		sm.backgroundPanel = bgPanel;
		sm.skillButton = skillButtons;
		// An empty holder for skill objects. The message and charge pools start with four each.
		sm.skillPool = Build.Go("Skill Pool", root).transform;
		sm.messagePool = Pool<PoolManager>(root, "Message Pool", BattlePrefabs.Message, 4);
		sm.chargeFxPool = Pool<PoolManager>(root, "Charge FX Pool", BattlePrefabs.ChargeFx, 4);

		// The groups the host's `show` prints as panels.
		foreach (string p in new[] { "Battle Panel", "Enemy HUD", "Party HUD", "Battle HUD", "Damage Labels", "Mission Complete", "Game Over", "Quit Dialog", "Tap To Start", "Fading Indicator", "Tutorial UI" })
		{
			Build.Panels.Add(p);
		}

		// BattleManager is wired last, after every object it references exists.
		bm.playerRoot = playerRoot;
		bm.playerController = player;
		bm.battleUIManager = ui;
		bm.battlePanel = battlePanel.gameObject;
		bm.mobPosition = mobPosition;
		bm.missionClock = clock;
		bm.mpManager = mp;
		bm.autoAttacker = autoAttacker;
	}

	/// <summary>
	/// Adds T on a new named child and sets its prototype and starting count. The PoolManager
	/// constraint gives access to both fields on subtypes such as UI2DSpritePoolManager.
	/// </summary>
	static T Pool<T>(Transform parent, string name, GameObject prototype, int count) where T : PoolManager
	{
		var pool = Build.Add<T>(name, parent);
		pool.prototype = prototype;
		pool.initiateNumber = count;
		return pool;
	}
}
