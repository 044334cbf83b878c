// The host's "S02 - MainMenu" scene: UIManager with its menu bar, party, status, mission and option screens, tutorial, fades and dialogs.
using System.Collections;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Set by BuildMenu before BuildStatus reads it as the portrait viewport's source camera.
	/// </summary>
	static Camera menuCamera;

	/// <summary>
	/// Builds the main menu: a camera, then a UI root holding UIManager, the four screens, the menu
	/// bar, fades, dialogs and the tutorial.
	/// </summary>
	public static void BuildMenu()
	{
		GameObject cam = Build.Go("Main Camera");
		cam.tag = "MainCamera";
		menuCamera = cam.AddComponent<Camera>();

		GameObject rootGo = Build.Go("UI Root");
		Transform root = rootGo.transform;
		var ui = rootGo.AddComponent<UIManager>();

		UILabel mapTitle = Build.Label(root, "Map Title", "WORLD MAP");
		// Hidden at first and passed to the mission screen's AutoActive as its target.
		mapTitle.gameObject.SetActive(false);

		// Must run after menuCamera is set above, since BuildStatus hands it to UIViewport.
		ui.PartyScene = BuildParty(root);
		ui.StatusScene = BuildStatus(root);
		ui.MissionScene = BuildMission(root, mapTitle.transform);
		ui.OptionScene = BuildOption(root);
		ui.MenuBar = BuildMenuBar(root);

		UISprite fade = Build.Sprite(root, "Fade Black", "black");
		// The sprite starts fully transparent. Its disabled tween fades from black to clear in 0.5
		// s, and the object starts inactive.
		fade.color = new Color(0, 0, 0, 0);
		var tc = fade.gameObject.AddComponent<TweenColor>();
		tc.from = new Color(0, 0, 0, 1);
		tc.to = new Color(0, 0, 0, 0);
		tc.duration = 0.5f;
		tc.enabled = false;
		fade.gameObject.SetActive(false);
		ui.FadeBlack = tc;
		ui.FadingIndicatorRenderer = BuildIndicator(root);
		BuildDialogs(root);
		BuildTutorial(root);
	}

	/// <summary>
	/// A label whose text is filled by SetDefaultLocalText from the given sheet and key. The sheet
	/// defaults to "GENERAL".
	/// </summary>
	static UILabel LocalLabel(Transform parent, string name, string key, string sheet = "GENERAL")
	{
		UILabel l = Build.Label(parent, name);
		var s = l.gameObject.AddComponent<SetDefaultLocalText>();
		s.sheetName = sheet;
		s.textCodename = key;
		return l;
	}

	/// <summary>
	/// A button with a localized child named "Label".
	/// </summary>
	static UIButton LocalButton(Transform parent, string name, string key)
	{
		UIButton b = Build.Button(parent, name);
		LocalLabel(b.transform, "Label", key);
		return b;
	}

	/// <summary>
	/// A disabled 0.25 s position tween with no from or to set.
	/// </summary>
	static void AddTween(GameObject go)
	{
		var t = go.AddComponent<TweenPosition>();
		t.duration = 0.25f;
		t.enabled = false;
	}

	static MenuBar BuildMenuBar(Transform root)
	{
		GameObject go = Build.Panel("Menu Bar", root);
		var mb = go.AddComponent<MenuBar>();
		mb.ToggleGroup = Build.Go("Menu Toggles", go.transform);
		Transform g = mb.ToggleGroup.transform;
		mb.PartyButton = Build.Toggle(g, "Party Button", false, 1);
		mb.MapButton = Build.Toggle(g, "Map Button", false, 1);
		mb.OptionButton = Build.Toggle(g, "Option Button", false, 1);
		mb.StoryButton = Build.Toggle(g, "Story Button");
		string[] keys = { "PARTY", "MISSION", "OPTION", "STORY" };
		int i = 0;
		// Children are visited in the order they were added, so Party gets PARTY, Map MISSION,
		// Option OPTION and Story STORY. keys needs one entry per toggle.
		foreach (Transform t in g)
		{
			LocalLabel(t, "Label", keys[i++]);
		}
		// The back button is hidden at first.
		mb.GoToPartyButton = LocalButton(go.transform, "Back To Party", "BACK").gameObject;
		mb.GoToPartyButton.SetActive(false);
		return mb;
	}

	static PartyUI BuildParty(Transform root)
	{
		GameObject go = Build.Panel("Party", root, false);
		var party = go.AddComponent<PartyUI>();
		party.BlueSoulAmount = Build.Label(go.transform, "Blue Souls", "0");
		party.OrangeSoulAmout = Build.Label(go.transform, "Orange Souls", "0");
		party.PurpleSoulAmount = Build.Label(go.transform, "Purple Souls", "0");

		var banners = Build.Add<UIGrid>("Banners", go.transform);
		banners.arrangement = UIGrid.Arrangement.Vertical;
		banners.cellHeight = 120;
		// Banners are named from 1 but stored from index 0, so "Hero 1" is CharacterBanners[0].
		int n = CharacterCount;
		party.CharacterBanners = new GameObject[n];
		// Every banner gets five submenu buttons, such as "Status 2" with key "STATUS" from
		// ToUpperInvariant.
		string[] subs = { "Status", "Add", "Remove", "Unlock", "Recover" };
		for (int i = 1; i <= n; i++)
		{
			GameObject banner = Build.Go("Hero " + i, banners.transform);
			var submenu = Build.Add<UIGrid>("Submenu " + i, banner.transform);
			submenu.cellWidth = 110;
			AddTween(submenu.gameObject);
			foreach (string s in subs)
			{
				LocalButton(submenu.transform, s + " " + i, s.ToUpperInvariant());
			}

			GameObject body = Build.Button(banner.transform, "Banner " + i).gameObject;
			AddTween(body);
			Build.Sprite(body.transform, "Banner Art " + i);
			Build.Label(body.transform, "Name " + i);
			Build.Label(body.transform, "Level " + i);
			Build.Label(body.transform, "HP " + i);
			Build.Label(body.transform, "Cost " + i);
			Build.Sprite(body.transform, "Cost Icon " + i);
			party.CharacterBanners[i - 1] = banner;
		}

		var slots = Build.Add<UIGrid>("Party Slots", go.transform);
		// The slot count is the number of entries in the PartyPrototype resource's JSON.
		int count = new JSONObject(Game.Resource("PartyPrototype").text).Count;
		party.PartySlots = new GameObject[count];
		for (int i = 1; i <= count; i++)
		{
			GameObject slot = Build.Go("Slot " + i, slots.transform);
			slot.AddComponent<BoxCollider>();
			Build.Sprite(slot.transform, "Slot Frame " + i, "slot");
			Build.Sprite(slot.transform, "Slot " + i + " Icon");
			party.PartySlots[i - 1] = slot;
		}
		return party;
	}

	static string ItemName(int id)
	{
		// The id goes in as a query parameter. The as cast gives null when the value fetched is
		// not a string.
		return DBManager.instance.fetchOne("SELECT name FROM db_equipment WHERE equipment_id=?", "name", new ArrayList { id }) as string;
	}

	// The status screen: MainObject and its FSM "FSM" as the PlayMaker asset holds them (hero page, bag, item detail, equip and sell).
	static StatusUI BuildStatus(Transform root)
	{
		GameObject go = Build.Panel("Status", root, false);
		var status = go.AddComponent<StatusUI>();
		GameObject main = Build.Go("Status Main", go.transform);
		status.MainObject = main;
		PlayMakerFSM mainFsm = AddFsm(main);
		FsmVariables mv = mainFsm.FsmVariables;

		GameObject portrait = Build.Go("Hero Portrait", main.transform);
		status.Hero = portrait;
		// The portrait's corners sit at ±0.5 local units and bound the UIViewport, which renders
		// from the menu camera.
		Transform tl = Build.Go("Portrait Top Left", portrait.transform).transform;
		Transform br = Build.Go("Portrait Bottom Right", portrait.transform).transform;
		tl.localPosition = new Vector3(-0.5f, 0.5f, 0);
		br.localPosition = new Vector3(0.5f, -0.5f, 0);
		GameObject vpGo = Build.Go("Portrait Camera", main.transform);
		vpGo.AddComponent<Camera>();
		var vp = vpGo.AddComponent<UIViewport>();
		vp.sourceCamera = menuCamera;
		vp.topLeft = tl;
		vp.bottomRight = br;

		Transform info = Build.Go("Hero Info", main.transform).transform;
		UILabel name = Build.Label(info, "Hero Name");
		UILabel level = Build.Label(info, "Hero Level");
		UILabel hp = Build.Label(info, "Hero HP");
		UILabel power = Build.Label(info, "Hero Power");
		UILabel speed = Build.Label(info, "Hero Speed");
		UILabel crit = Build.Label(info, "Hero Critical");
		UILabel skill = Build.Label(info, "Hero Skill");
		UILabel passive = Build.Label(info, "Hero Passive");
		UILabel countdown = Build.Label(info, "HP Countdown");

		UILabel blue = Build.Label(main.transform, "Status Blue Souls");
		UILabel orange = Build.Label(main.transform, "Status Orange Souls");
		UILabel purple = Build.Label(main.transform, "Status Purple Souls");
		UISprite eq = Build.Sprite(main.transform, "Equipped Icon");
		PlayMakerFSM eqFsm = AddFsm(eq.gameObject);
		UILabel eqName = Build.Label(main.transform, "Equipped Item");
		// RELOAD gets three actions in order: the first fills sSprite, the second is bound to that
		// variable, the third writes the label. For id 7 the sprite is "item-007"; an id of 0 or
		// less gives "item-none".
		eqFsm.AddAction("RELOAD", new Do(f =>
		{
			int id = eqFsm.FsmVariables.GetFsmInt("nEquipmentId").Value;
			eqFsm.FsmVariables.GetFsmString("sSprite").Value = id > 0 ? "item-" + id.ToString("000") : "item-none";
		}));
		eqFsm.AddAction("RELOAD", new NguiChangeSprite { gameObject = new FsmOwnerDefault(), spriteName = eqFsm.FsmVariables.GetFsmString("sSprite") });
		eqFsm.AddAction("RELOAD", new Do(f =>
		{
			int id = eqFsm.FsmVariables.GetFsmInt("nEquipmentId").Value;
			// An empty slot reads "EQUIPPED -".
			eqName.text = "EQUIPPED " + (id > 0 ? ItemName(id) : "-");
		}));

		// The bag: one choice per item id, spread over the three groups.
		var groups = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			groups[i] = Build.Add<UIGrid>("Items " + new[] { "I", "II", "III" }[i], main.transform).gameObject;
		}
		// The bag's choices are every id from MELEE_SOUL through BONUS_POINT_X2, inclusive.
		int first = (int)ItemIndex.MELEE_SOUL;
		int last = (int)ItemIndex.BONUS_POINT_X2;
		var choices = new List<PlayMakerFSM>();

		GameObject detail = Build.Panel("Item Detail", main.transform, false);
		PlayMakerFSM detailFsm = AddFsm(detail);
		FsmVariables dv = detailFsm.FsmVariables;
		GameObject equipConfirm = Build.Panel("Equip Confirm", main.transform, false);
		AddFsm(equipConfirm);
		GameObject sellConfirm = Build.Panel("Sell Confirm", main.transform, false);
		PlayMakerFSM sellFsm = AddFsm(sellConfirm);
		FsmVariables sv = sellFsm.FsmVariables;

		for (int id = first; id <= last; id++)
		{
			// A for loop's variable is shared by all its iterations, so closures capture this
			// per-iteration copy; otherwise every choice would see the final id.
			int item = id;
			// Integer division splits the ids evenly over three groups. With nine ids, offsets 0–2
			// go to group 0, 3–5 to 1 and 6–8 to 2. The largest offset always stays below 3.
			UIButton b = Build.Button(groups[(id - first) * 3 / (last - first + 1)].transform, "Item " + id);
			PlayMakerFSM fsm = AddFsm(b.gameObject);
			fsm.FsmVariables.GetFsmInt("nEquipmentId").Value = id;
			Build.Sprite(b.transform, "Item Art " + id, "item-" + id.ToString("000"));
			UILabel text = Build.Label(b.transform, "Item Text " + id);
			fsm.AddAction("RELOAD", new Do(f =>
			{
				int amount = fsm.FsmVariables.GetFsmInt("nAmount").Value;
				text.text = ItemName(item) + " x" + amount;
				// A choice with zero items hides its button.
				b.gameObject.SetActive(amount > 0);
			}));
			fsm.AddAction("CLICK", new Do(f =>
			{
				// CLICK passes the chosen id and its button to the item detail FSM, then opens it
				// with SHOW.
				dv.GetFsmInt("nEquipmentId").Value = item;
				dv.GetFsmGameObject("myItemChoice").Value = b.gameObject;
				detailFsm.SendEvent("SHOW");
			}));
			Build.OnClick(b, () => fsm.SendEvent("CLICK"));
			choices.Add(fsm);
		}

		// Status page events: RELOAD redraws the hero, RESET also refills the bag and closes the item detail.
		var reload = new List<FsmStateAction>
		{
			new Do(f =>
			{
				JSONObject c;
				int id = mv.GetFsmInt("nCharacterId").Value;
				SaveGameManager.instance.characterList.GetCharacterData(id, out c);
				if (c == null)
				{
					// With no data for the id, nothing is redrawn and the labels keep their
					// previous text.
					return;
				}
				name.text = Language.Get("Character" + id.ToString("000"), "CHARACTER_NAME");
				level.text = "LEVEL " + c["level"].n + " / " + c["level_max"].n;
				// The maximum includes the bonus: hp 80, hp_max 100 and bonus_hp 20 show "HP 80 /
				// 120".
				hp.text = "HP " + (int)c["hp"].n + " / " + (int)(c["hp_max"].n + c["bonus_hp"].n);
				power.text = "POWER " + c["power"].n + Bonus(c["bonus_power"].n, "");
				speed.text = "SPEED " + c["speed"].n + Bonus(c["bonus_speed"].n, "");
				crit.text = "CRITICAL " + c["critical_chance"].n + "%" + Bonus(c["bonus_critical_chance"].n, "%") + " DAMAGE " + c["critical_damage"].n + "%" + Bonus(c["bonus_critical_damage"].n, "%");
				skill.text = "SKILL " + Language.Get(c["skill_codename"].str, "SKILL");
				string p = c["bonus_passive_codename"].str;
				passive.text = string.IsNullOrEmpty(p) ? "" : "PASSIVE " + Language.Get(p, "SKILL");
				// The equipped id goes to both the main FSM and the icon's FSM before the icon's
				// RELOAD redraws it.
				mv.GetFsmInt("nEquipmentId").Value = (int)c["equipment_id"].n;
				eqFsm.FsmVariables.GetFsmInt("nEquipmentId").Value = (int)c["equipment_id"].n;
				eqFsm.SendEvent("RELOAD");
				SaveGameManager save = SaveGameManager.instance;
				blue.text = save.meleeResource.Value.ToString();
				orange.text = save.rangeResource.Value.ToString();
				purple.text = save.magicResource.Value.ToString();
			}),
			new GetHPRefreshDelay { gameObject = new FsmOwnerDefault(), delay = mv.GetFsmFloat("fDelay"), countdownString = mv.GetFsmString("sCountdown") },
			new Do(f => countdown.text = mv.GetFsmString("sCountdown").Value),
		};
		foreach (var a in reload)
		{
			mainFsm.AddAction("RELOAD", a);
			mainFsm.AddAction("RESET", a);
		}
		// RESET then re-reads every choice's amount from the bag, redraws it and closes the item
		// detail.
		mainFsm.AddAction("RESET", new Do(f =>
		{
			foreach (PlayMakerFSM c in choices)
			{
				c.FsmVariables.GetFsmInt("nAmount").Value = SaveGameManager.instance.bag.GetAmount(c.FsmVariables.GetFsmInt("nEquipmentId").Value);
				c.SendEvent("RELOAD");
			}
			detailFsm.SendEvent("RESET");
		}));
		mainFsm.AddAction("DEBUG", new DebugSetHeroData());
		// DEBUG applies DebugSetHeroData, then redraws everything through RESET.
		mainFsm.AddAction("DEBUG", new Do(f => mainFsm.SendEvent("RESET")));
		Build.OnClick(Build.Button(main.transform, "Debug Set Hero Data", "Set hero data (debug)"), () => mainFsm.SendEvent("DEBUG"));

		// Item detail (the item manager FSM) and the two confirm dialogs.
		Transform d = detail.transform;
		UILabel stock = Build.Label(d, "Item Stock");
		Transform sc = sellConfirm.transform;
		UILabel sellAmount = Build.Label(sc, "Sell Amount");
		UILabel sellTotal = Build.Label(sc, "Sell Total");
		// Makes a fresh SetEquipmentData on each call. Find creates missing labels and icons on
		// first use, so later calls share them. imageOnly is true only for the sell dialog.
		SetEquipmentData SetData(bool imageOnly)
		{
			return new SetEquipmentData
			{
				gameObject = new FsmOwnerDefault(), statusManager = main, confirmSellManager = sellConfirm, imageOnly = imageOnly,
				labelName = Find(d, "Item Name"), labelDesc = Find(d, "Item Description"), labelHP = Find(d, "Item HP"), labelPower = Find(d, "Item Power"),
				labelCriChance = Find(d, "Item Critical"), labelCriDamage = Find(d, "Item Critical Damage"), labelASPD = Find(d, "Item Speed"),
				labelEquipped = Find(d, "Equipped"), sprIcon = Find(d, "Item Icon", true), labelSellValue = Find(d, "Sell Price"), sprSellIcon = Find(d, "Sell Price Icon", true),
				sprConfirmIcon = Find(sc, "Sell Item Icon", true), labelSellConfirmValue = sellTotal.gameObject, sprSellConfirmIcon = Find(sc, "Sell Soul Icon", true),
				labelSellAmount = sellAmount.gameObject,
			};
		}
		// SHOW opens the detail with both confirm dialogs closed, fills it, then shows the stock.
		detailFsm.AddAction("SHOW", new Do(f =>
		{
			detail.SetActive(true);
			equipConfirm.SetActive(false);
			sellConfirm.SetActive(false);
		}));
		detailFsm.AddAction("SHOW", SetData(false));
		detailFsm.AddAction("SHOW", new Do(f => stock.text = "IN BAG x" + SaveGameManager.instance.bag.GetAmount(dv.GetFsmInt("nEquipmentId").Value)));
		detailFsm.AddAction("RESET", new Do(f =>
		{
			detail.SetActive(false);
			equipConfirm.SetActive(false);
			sellConfirm.SetActive(false);
		}));
		detailFsm.AddAction("EQUIP", new EquipItem
		{
			gameObject = Target(main), fsmEquipment = eq.gameObject, equipmentId = dv.GetFsmInt("nEquipmentId"),
			groupI = groups[0], groupII = groups[1], groupIII = groups[2], fsmStock = dv.GetFsmGameObject("myItemChoice"),
			fsmConfirm = equipConfirm, StoreForceCloseItemDetail = dv.GetFsmBool("bForceClose"),
		});
		// After equipping, the confirm closes and the hero page reloads. bForceClose, set by
		// EquipItem, decides between closing the detail and redrawing it.
		detailFsm.AddAction("EQUIP", new Do(f =>
		{
			equipConfirm.SetActive(false);
			mainFsm.SendEvent("RELOAD");
			detailFsm.SendEvent(dv.GetFsmBool("bForceClose").Value ? "RESET" : "SHOW");
		}));
		// A sale starts at one item of the shown id, priced at the current nSellPrice.
		detailFsm.AddAction("ASK_SELL", new Do(f =>
		{
			sv.GetFsmInt("nAmount").Value = 1;
			sv.GetFsmInt("nSellId").Value = dv.GetFsmInt("nEquipmentId").Value;
			sellAmount.text = "1";
			sellTotal.text = sv.GetFsmInt("nSellPrice").Value.ToString();
		}));
		detailFsm.AddAction("ASK_SELL", SetData(true));
		detailFsm.AddAction("ASK_SELL", new Do(f => sellConfirm.SetActive(true)));
		UILabel question = Build.Label(equipConfirm.transform, "Equip Question");
		// The Equip button only opens the confirm with the item's name; EQUIP is sent by its Yes
		// button.
		Build.OnClick(LocalButton(d, "Equip", "EQUIP"), () =>
		{
			equipConfirm.SetActive(true);
			question.text = "Equip " + ItemName(dv.GetFsmInt("nEquipmentId").Value) + "?";
		});
		Build.OnClick(LocalButton(d, "Sell", "SELL"), () => detailFsm.SendEvent("ASK_SELL"));
		Build.OnClick(Build.Button(d, "Close Item", "Close"), () => detailFsm.SendEvent("RESET"));

		Build.OnClick(Build.Button(equipConfirm.transform, "Equip Yes", "Yes"), () => detailFsm.SendEvent("EQUIP"));
		Build.OnClick(Build.Button(equipConfirm.transform, "Equip No", "No"), () => equipConfirm.SetActive(false));

		sellFsm.AddAction("CHANGE", new Do(f =>
		{
			// The amount is kept within 1 and max(1, nStock): with stock 3, amount 5 becomes 3 and
			// 0 becomes 1. With stock 0 it stays 1. The total is then amount × price, e.g. 3 × 50
			// = 150.
			int amount = Mathf.Clamp(sv.GetFsmInt("nAmount").Value, 1, Mathf.Max(1, sv.GetFsmInt("nStock").Value));
			sv.GetFsmInt("nAmount").Value = amount;
			sellAmount.text = amount.ToString();
			sellTotal.text = (amount * sv.GetFsmInt("nSellPrice").Value).ToString();
		}));
		sellFsm.AddAction("SELL", new SellItem { gameObject = Target(main), fsmItemManager = detail, fsmEquipment = eq.gameObject, fsmConfirmSell = sellConfirm });
		sellFsm.AddAction("SELL", new Do(f =>
		{
			sellConfirm.SetActive(false);
			// The detail is refreshed only if it is still open after the sale.
			if (detail.activeSelf)
			{
				detailFsm.SendEvent("SHOW");
			}
		}));
		// Plus and minus change the amount without bounds; CHANGE then clamps it and redraws.
		Build.OnClick(Build.Button(sc, "Sell Plus", "+"), () =>
		{
			sv.GetFsmInt("nAmount").Value++;
			sellFsm.SendEvent("CHANGE");
		});
		Build.OnClick(Build.Button(sc, "Sell Minus", "-"), () =>
		{
			sv.GetFsmInt("nAmount").Value--;
			sellFsm.SendEvent("CHANGE");
		});
		Build.OnClick(Build.Button(sc, "Sell Yes", "Sell"), () => sellFsm.SendEvent("SELL"));
		Build.OnClick(Build.Button(sc, "Sell No", "Cancel"), () => sellConfirm.SetActive(false));
		return status;
	}

	static string Bonus(float v, string unit)
	{
		// Only positive bonuses show: 5 with "%" gives " (+5%)", and zero or less gives "".
		return v > 0 ? " (+" + v + unit + ")" : "";
	}

	// The named child of the item detail / confirm dialogs, made on first use (label, or sprite for icons).
	static GameObject Find(Transform parent, string name, bool sprite = false)
	{
		// An existing child is returned, so repeat lookups share one object.
		Transform t = parent.Find(name);
		if (t != null)
		{
			return t.gameObject;
		}
		// "Equipped" is the one child created with text ("EQUIPPED"); the rest start empty.
		if (name == "Equipped")
		{
			GameObject e = Build.Label(parent, name, "EQUIPPED").gameObject;
			return e;
		}
		return sprite ? Build.Sprite(parent, name).gameObject : Build.Label(parent, name).gameObject;
	}

	static MissionUI BuildMission(Transform root, Transform mapTitle)
	{
		GameObject go = Build.Panel("Mission", root, false);
		var m = go.AddComponent<MissionUI>();
		go.AddComponent<AutoActive>().targetObject = mapTitle;
		Transform boards = Build.Go("Boards", go.transform).transform;
		// Gives one count of stages per world. stages[w − 1] needs at least MAXIMUM_WORLD rows,
		// ordered by world.
		List<int> stages = DbInts("SELECT COUNT(*) AS n FROM db_mission GROUP BY world ORDER BY world");
		for (int w = 1; w <= MissionInfo.MAXIMUM_WORLD; w++)
		{
			GameObject board = Build.Go("World " + w, boards, false);
			Build.Label(board.transform, "World " + w + " Title", "WORLD " + w);
			var list = Build.Add<UIGrid>("World " + w + " Stages", board.transform);
			for (int s = 1; s <= stages[w - 1]; s++)
			{
				// Stage buttons are named by world and stage, such as "Stage 2-3", and labelled
				// with the stage number.
				UIButton b = Build.Button(list.transform, "Stage " + w + "-" + s);
				Build.Sprite(b.transform, "Stage Art", "stage");
				Build.Label(b.transform, "Label", s.ToString());
			}
		}
		m.BackButton = LocalButton(go.transform, "Back", "BACK").gameObject;
		m.NextButton = LocalButton(go.transform, "Next", "NEXT").gameObject;
		// The map marker prefab is a 2D sprite built through EngineHost.
		m.CharacterPrefab = EngineHost.BuildPrefab(() => Build.Sprite2D(null, "Marker").gameObject);
		return m;
	}

	static OptionUI BuildOption(Transform root)
	{
		GameObject go = Build.Panel("Option", root, false);
		var o = go.AddComponent<OptionUI>();
		o.MusicToggle = Build.Toggle(go.transform, "Music");
		LocalLabel(o.MusicToggle.transform, "Label", "MUSIC");
		// Each toggle's change passes its own value to the handler through the delegate parameter.
		o.MusicToggle.onChange.Add(new EventDelegate(o, "BGMButton_Clicked") { parameters = { new EventDelegate.Parameter(o.MusicToggle, "value") } });
		o.SoundToggle = Build.Toggle(go.transform, "Sound");
		LocalLabel(o.SoundToggle.transform, "Label", "SOUND");
		o.SoundToggle.onChange.Add(new EventDelegate(o, "SoundButton_Clicked") { parameters = { new EventDelegate.Parameter(o.SoundToggle, "value") } });

		GameObject reset = Build.Send(go.transform, "Reset Tutorial", "Reset tutorial", go, "ResetTutorialButton_Clicked");
		GameObject tools = Build.Go("Debug Tools", go.transform);
		Build.Send(tools.transform, "Add Souls", "Souls x9999999", go, "Add9999KSoulButton_Clicked");
		Build.Send(tools.transform, "Add Items", "One of every item", go, "AddAllItemButton_Clicked");
		Build.Send(tools.transform, "Reset Story", "Reset stories", go, "ResetStory_Clicked");
		o.ResetTutorialButton = reset;
		o.DebugTools = tools;
		// The hidden developer switch (NGUI's UIButtonActivate in the scene file) shows the tools.
		Build.OnClick(Build.Button(go.transform, "Developer", "Developer"), () =>
		{
			reset.SetActive(true);
			tools.SetActive(true);
		});
		Build.Label(go.transform, "Version").gameObject.AddComponent<VersionDisplay>();
		return o;
	}

	static IndicatorRenderer BuildIndicator(Transform root)
	{
		GameObject go = Build.Go("Fading Indicator", root);
		go.AddComponent<UITable>();
		var ind = go.AddComponent<IndicatorRenderer>();
		// The menu's blocks are 160×180 and start transparent, fading in from 0 to 1 over 0.25 s,
		// the reverse of the battle's black block.
		ind.BlackBlockPrototype = EngineHost.BuildPrefab(() =>
		{
			UISprite s = Build.Sprite(null, "Black Block", "black");
			s.width = 160;
			s.height = 180;
			s.alpha = 0;
			var t = s.gameObject.AddComponent<TweenAlpha>();
			t.duration = 0.25f;
			t.from = 0;
			t.to = 1;
			t.enabled = false;
			return s.gameObject;
		});
		ind.ReferenceSize = new Vector2(1280, 720);
		ind.DelayPerRow = 0.05f;
		ind.AlphaTweenDuration = 0.25f;
		ind.CreateBlock();
		return ind;
	}

	static void BuildDialogs(Transform root)
	{
		var dm = Build.Add<DialogManager>("Dialogs", root);
		dm.ConfirmDialog = Dialog(dm, "Confirm Dialog", "Confirm OK");
		// The confirm dialog gets one button and the decision dialog two. The field name
		// DicisionDialog is used as it stands.
		dm.DicisionDialog = Dialog(dm, "Decision Dialog", "Decision Yes", "Decision No");
	}

	// Children: 0 frame, 1 title, 2 text (DialogManager sizes it), then the buttons, whose index is reported.
	static GameObject Dialog(DialogManager dm, string name, params string[] buttons)
	{
		GameObject go = Build.Panel(name, dm.transform, false);
		var ts = go.AddComponent<TweenScale>();
		ts.from = new Vector3(0.8f, 0.8f, 1f);
		ts.to = Vector3.one;
		ts.duration = 0.2f;
		ts.enabled = false;
		Build.Sprite(go.transform, name + " Frame", "dialog");
		Build.Label(go.transform, name + " Title");
		Build.Label(go.transform, name + " Text");
		foreach (string b in buttons)
		{
			// The button text is the part of the name after the first space, so "Decision Yes"
			// reads "Yes". A name with no space would keep its whole text, since IndexOf returns
			// −1.
			UIButton btn = Build.Button(go.transform, b, b.Substring(b.IndexOf(' ') + 1));
			// Every button passes its own GameObject to OnButtonClick, which can tell the buttons
			// apart by it.
			btn.onClick.Add(new EventDelegate(dm, "OnButtonClick") { parameters = { new EventDelegate.Parameter(btn, "gameObject") } });
		}
		return go;
	}

	static void BuildTutorial(Transform root)
	{
		var tut = Build.Panel("Tutorial", root).AddComponent<TutorialUI>();
		UISprite bg = Build.Sprite(tut.transform, "Tutorial Background", "black");
		bg.gameObject.AddComponent<BoxCollider>();
		// As in the battle tutorial, the background starts hidden and both it and the panel carry
		// colliders. Here the panel is a plain object, not a sprite.
		bg.gameObject.SetActive(false);
		tut.blackground = bg.gameObject;
		GameObject panel = Build.Go("Tutorial Panel", tut.transform);
		panel.AddComponent<BoxCollider>();
		tut.panel = panel;
		tut.textLabel = Build.Label(panel.transform, "Tutorial Text");
	}
}
