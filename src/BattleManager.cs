/*
 * Runs one battle scene as a singleton controller that loads a mission from the database, spawns
 * its enemy waves and party heroes, and then drives the per-frame battle loop. Start pauses
 * everything, waits for the database, and hands off to the LoadNormal coroutine, which builds
 * waves, party and UI in a fixed order before a fade-in starts a chain of tutorial callbacks. The
 * battle only ticks once StartBattle calls Continue and the state becomes Battle. Win, loss and
 * timeout move the state to an after-death value, which stops ticking and delegates the ending to
 * the UI manager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UniLinq;

public class BattleManager : MonoBehaviour {
	public static BattleManager instance;

	public bool isDemo;
	public bool isPausePlayer;
	public Transform playerRoot;
	public int currentWave = 1;
	public Player playerController;
	public Hero[] players;
	public Enemy enemy;
	public BattleUIManager battleUIManager;
	Hero main;
	public int totalWave;
	public int[] waveIds;

    public GameObject battlePanel;
    public Transform mobPosition;
    /// <summary>
    /// Read-only view of the serialized pause flag; it is true from Start until StartBattle and
    /// again after any Pause call.
    /// </summary>
    public bool busy { get { return isGamePause; } }
    [SerializeField]
    bool isGamePause;
    public MissionClock missionClock;
	public MPManager mpManager;
	public AutoAttacker autoAttacker;

	Hashtable missionInfo;
	public Hashtable MissionInfo { get { return missionInfo; } }

	State currentState;

	public State CurrentState { get { return currentState; } }

	void Awake() {
        
        BoostLinq();
    }

    void BoostLinq() {
        int[] array = new int[] { 1, 2 };
        var query = from n in array where n == 1 select n;
    }

	// Use this for initialization
	IEnumerator Start () {
		// The singleton is assigned before anything else, and Pause runs before the database wait,
		// so Update ticks nothing while loading.
		instance = this;
		Pause ();

		DBManager.instance.connectDB ();
		while (!DBManager.instance.readyToUse) {
			yield return null;
		}

		if (isDemo) {
			StartCoroutine (LoadDemo ());
		} else {
			StartCoroutine (LoadNormal ());
		}
	}

	IEnumerator LoadNormal() {
		ArrayList binding = new ArrayList();
		binding.Add (SaveGameManager.instance.battleWorld);
		binding.Add (SaveGameManager.instance.battleStage);
		string[] missionKeys = DBManager.instance.getColumnName ("db_mission");
		string sql = "SELECT * FROM db_mission WHERE world=? and stage=? limit 1";
		// Takes only the first row, so a world and stage pair with no mission row throws here.
		missionInfo = DBManager.instance.fetchAll (sql, binding, missionKeys)[0];

		// The column is a pipe-separated list of monster ids, one per wave; for example "3|3|12"
		// gives waveIds [3, 3, 12] and totalWave 3, and a non-numeric entry makes int.Parse throw.
		string[] mobIds = missionInfo ["monster_ids"].ToString ().Split ('|');

		waveIds = new int[mobIds.Length];

		int counter = 0;
		foreach (string mobId in mobIds) {
			Debug.Log (mobId);
			waveIds [counter] = int.Parse (mobId);
			++counter;
		}
		totalWave = waveIds.Length;

		// The order matters: waves must exist before LoadStoryData can override currentWave, and
		// that override must happen before LoadNextWave reads it.
		InitialWave ();
		yield return null;
		LoadStoryData ();
		LoadNextWave ();
		InitialParty ();
		yield return null;

		List<Hero> heros = new List<Hero>();
		// Heroes are collected in hierarchy order of the slot transforms, and empty slots are
		// skipped. At least one slot must hold a hero, or players[0] throws.
		foreach (Transform member in playerRoot) {
			if (member.childCount > 0) {
				Transform child = member.GetChild (0);
				child.localScale = new Vector3 (2f, 2f, 1f);

				Hero hero = child.GetComponent<Hero> ();
				// The counter continues on from the wave loop, so with three waves the heroes get
				// draw depths 3, 4, 5 and so on.
				hero.heroAnim.ui2d.depth = counter++;
				heros.Add (hero);
			}
		}
		players = heros.ToArray ();
		main = players[0];

		battleUIManager.InitialPlayerDisplayStatus ();
		UpdateEnemyHpUI ();
		UpdateAllPlayerHpUI ();
		UpdateAllCurrencyUI ();

		battleUIManager.LoadPlayerIcon ();
		battleUIManager.CreateDmgTxtCache ();
		battleUIManager.LoadBackground ();

		SkillManager.instance.InitialHeroSkill (players);

		yield return new WaitForEndOfFrame ();

		PlayBGM ();

		SaveGameManager.instance.RefreshAudioSettings ();

		if( SaveGameManager.instance.battleWorld == 5 )
		{
			// Doubles the time limit in world 5 only; for example, 60 becomes 120.
			missionClock.timeout *= 2f;
		}

		missionClock.UpdateClock ();
		yield return new WaitForSeconds (1f);
		battleUIManager.RefreshAllPlayerStatus();
		battleUIManager.DisplayGameUI ();
		playerController.RefreshStatus ();
		mpManager.Initial ();
		battleUIManager.blackScreenSprite.SetActive (false);
		// The fade-in callback starts the tutorial chain that ends by showing the tap-to-start
		// panel.
		battleUIManager.FadingIndicatorRenderer.PlayFadeIn (OnFadeInFinish);
	}

	void LoadStoryData() {
		if (StoryManager.CallbackParam != null) {
			if (StoryManager.CallbackParam.HasField ("skipToWave")) {
				// A story scene can request a starting wave through the skipToWave field.
				currentWave = (int)StoryManager.CallbackParam ["skipToWave"].n;
			}
			// Cleared so the same story parameter is consumed only once.
			StoryManager.CallbackParam = null;
		}
	}

	void OnFadeInFinish() {
		TutorialUI.Instance.Display ("Tutorial Basic Attack", OnTutorialAttackFinish);
	}

	void OnTutorialAttackFinish() {
		TutorialUI.Instance.Display ("Tutorial Basic Ability", OnTutorialAbilityFinish);
	}

	void OnTutorialAbilityFinish() {
		TutorialUI.Instance.Display ("Tutorial Defeat Monster", OnTutorialDefeatMonsterFinish);
	}

	void OnTutorialDefeatMonsterFinish() {
		// The auto-attack tutorial step is skipped when its button is hidden, and the chain jumps
		// straight to its final step.
		if (autoAttacker.autoButton.gameObject.activeSelf) {
			TutorialUI.Instance.Display ("Tutorial Auto Attack", OnTutorialAutoAttackFinish);
		} else {
			OnTutorialAutoAttackFinish ();
		}
	}

	void OnTutorialAutoAttackFinish() {
		battleUIManager.tapToStartPanel.gameObject.SetActive (true);
		TutorialUI.Instance.SetBlackgroundActive (false);
	}

	IEnumerator LoadDemo() {
		yield return null;
	}

	void PlayBGM () {
		if (SaveGameManager.instance.isMusicOn) {
			// World 4 stage 4 gets the boss track, and world 5 gets its own track. Every other
			// world and stage uses the default track.
			switch (SaveGameManager.instance.battleWorld) {
			case 4:
				if( SaveGameManager.instance.battleStage == 4 )
				{
					AudioController.PlayMusic( "BGM_bossbattle" );
				}
				else
				{
					AudioController.PlayMusic( "titantest" );
				}
				break;
			case 5:
				AudioController.PlayMusic( "tower" );
				break;
			default:
				AudioController.PlayMusic( "titantest" );
				break;
			}
		}
		else {
			// With music off, the BGM category is muted instead of left unplayed.
			AudioController.SetCategoryVolume ("BGM", 0f);
		}
	}

	public void UpdateAllCurrencyUI() {
		battleUIManager.UpdateAllCurrencyUI();
	}

	public void UpdateAllPlayerHpUI() {
		battleUIManager.UpdateAllPlayerHpUI();
	}

	public void UpdatePlayerHpUI(int index) {
		battleUIManager.UpdatePlayerHpUI (index);
	}

	public void PlayerAttack(bool isIncreaseMPRecoveryRate = true) {
		// Attacks only while unpaused and while the enemy still has hp. Each tap adds 6 to the MP
		// tap counter unless the caller opts out.
		if (!isGamePause & enemy.hp > 0) {
			if (isIncreaseMPRecoveryRate) {
				mpManager.AddTapCounter (6);
			}

			playerController.Attack ();
		}
	}

	public void UpdateEnemyHpUI() {
		battleUIManager.UpdateEnemyHpUI ();
	}

	public void UpdateEnemyHpText(string text) {
		battleUIManager.UpdateEnemyHpText (text);
	}

	public void DisplayDmg(Transform target, int damage, JSONObject option) {
		StartCoroutine (battleUIManager.DisplayDmgProcess (target, damage, option));
	}

	public bool AllPlayerDie() {
		bool allDie = true;
		allDie = getAlivePlayer().Count() <= 0;

		return allDie;
	}

	public Hero[] getAlivePlayer() {
		// Reads players through the static instance rather than this object.
		var query = from player in instance.players
					where player.hp > 0
					select player;

		return query.ToArray ();
	}

	public void AfterEnemyDie() {
		// The guard makes repeated death notifications in the same phase start the ending process
		// only once.
		if (currentState != State.AfterEnemyDie) {
			currentState = State.AfterEnemyDie;

			StartCoroutine (battleUIManager.AfterEnemyDieProcess ());
		}
	}

	public void LoadNextWave() {
		battleUIManager.LoadNextWave ();
		battleUIManager.InitialEnemyStatus ();
	}

	public void InitialWave() {
		GameObject mobPrefab = null;

		Enemy newEnemy = null;
		string path = null;
		Hashtable monsterInfo = null;
		// Spawns every wave's enemy up front, each one inactive under mobPosition.
		foreach (int id in waveIds) {
			monsterInfo = Enemy.GetEnemyInfo (id);
			if (monsterInfo ["prefab_code"] != null) {
				path = "Monster/" + monsterInfo ["prefab_code"].ToString ();
			} else {
				// Without a prefab_code, the path comes from the zero-padded id; for example, id 7
				// gives "Monster/Mob007". A missing prefab falls back to Mob001.
				path = "Monster/Mob" + id.ToString ("000");
			}
			
			mobPrefab = (GameObject) Resources.Load(path);
			if (mobPrefab == null) {
				mobPrefab = (GameObject)Resources.Load ("Monster/Mob001");
			}

			mobPrefab = Instantiate (mobPrefab);
			// The object name always uses the id even when the fallback prefab was loaded.
			mobPrefab.name = "Mob" + id.ToString ("000");
			mobPrefab.transform.parent = mobPosition;
			mobPrefab.transform.localPosition = Vector3.zero;
			mobPrefab.transform.localScale = Vector3.one;
			mobPrefab.transform.localRotation = new Quaternion (0, 0, 0, 1);

			newEnemy = mobPrefab.GetComponent<Enemy> ();
			newEnemy.mobId = id;
			newEnemy.Initial ();

			battleUIManager.InitialItemDisplay (newEnemy);

			mobPrefab.SetActive (false);
		}

	}

	public void AfterPlayerDie() {
		// The loss process starts only when no hero has hp above zero. Otherwise, the player
		// controller refreshes to account for the fallen hero.
		if (AllPlayerDie ()) {
			currentState = State.AfterPlayerDie;

			StartCoroutine (battleUIManager.AfterPlayerDieProcess ());
		} else {
			instance.playerController.RefreshStatus ();
		}
	}

	public void Pause() {
		// Sent to the whole battlePanel hierarchy, and objects without a Stop method are ignored.
		battlePanel.BroadcastMessage("Stop", SendMessageOptions.DontRequireReceiver);
		isGamePause = true;
		currentState = State.Pause;
	}

	public void Continue() {
		battlePanel.BroadcastMessage("Continue", SendMessageOptions.DontRequireReceiver);
		isGamePause = false;

		currentState = State.Battle;
	}

	public void StartBattle() {
		AudioController.Play ("click");

		battleUIManager.tapToStartPanel.GetComponent<TweenScale> ().enabled = true;
		battleUIManager.tapToStartPanel.GetComponent<TweenScale>().PlayForward();
		Continue ();
	}

	public void StopPlayer() {
		battlePanel.BroadcastMessage("ForceIdle", SendMessageOptions.DontRequireReceiver);
	}

	public void SetActiveAllPlayer(bool isActive) {
		foreach (Hero player in players) {
			if (isActive) {
				player.Continue ();
			} else {
				player.Stop ();
			}
		}
	}

	public void Timeout() {
		// Ends the battle the same way as a full party wipe, without checking hero hp.
		currentState = State.AfterPlayerDie;

		StartCoroutine (battleUIManager.AfterPlayerDieProcess ());
	}

	public void InitialParty() {
		int characterId = 0;
		JSONObject data = null;

		for (int i = 0; i < SaveGameManager.instance.partyData.Count; ++i) {
			// An id of zero or less marks an empty party slot and is skipped.
			characterId = (int)SaveGameManager.instance.partyData [i].n;
			Debug.Log ("Position " + i + " : charId=" + characterId);

			if (characterId > 0) {
				SaveGameManager.instance.characterList.GetCharacterData (characterId, out data);
				Debug.Log ("Position " + i + " : data=" + data);
				if (data != null) {
					GameObject player;
					player = (GameObject)Resources.Load ("Hero/" + data ["prefab_code"].str);
					Debug.Log ("Position " + i + " : Loaded=" + (player != null));
					if (player == null) {
						player = (GameObject)Resources.Load ("Hero/Hero001");
					}
					player = Instantiate (player);
				
					// Slot i is placed under the child named P(i+1); for example, slot 0 goes
					// under P1.
					Transform parentObject = playerRoot.FindChild ("P" + (i + 1).ToString ());

					player.transform.parent = parentObject;
					player.transform.localPosition = Vector3.zero;
					// LoadNormal later resets the z scale of each hero to 1.
					player.transform.localScale = new Vector3 (2f, 2f, 2f);
					player.GetComponent<Hero> ().partyPosition = i;

					player.GetComponent<Hero> ().Initial (data);
				}
			}
		}
	}

	public bool HasLuckyStar() {
		bool result = false;

		foreach (Hero hero in players) {
			// Returns true as soon as any hero has the LUCKY_STAR status, and false for an empty
			// party.
			if( CharacterStatusProcess.HasStatus( hero, "LUCKY_STAR" )){
				result = true;
				break;
			}
		}

		return result;
	}

	public void OnTapToStartTweenFinish() {
		battleUIManager.tapToStartPanel.gameObject.SetActive (false);
	}

	void OnDestroy() {
		// Only the live singleton clears itself, so a stale duplicate cannot null out the current
		// one.
		if(instance == this){
			instance = null;
			Resources.UnloadUnusedAssets ();
		}
	}

	public enum State {
		Iniitial,
		Battle,
		Pause,
		AfterEnemyDie,
		AfterPlayerDie
	}

	void UpdateBattle() {
		foreach (Hero player in players) {
			player.UpdateProcess ();
		}

		playerController.UpdateProcess ();
		autoAttacker.UpdateProcess ();

		enemy.UpdateProcess ();
		mpManager.UpdateProcess ();
		missionClock.UpdateProcess ();
	}

	// Update is called once per frame
	void Update () {
		// Only the Battle state advances anything. All other states leave heroes, enemy, MP and
		// clock frozen until Continue is called.
		switch (currentState) {
		case State.Iniitial:
			break;
		case State.Pause:
			break;
		case State.Battle:
			UpdateBattle ();
			break;
		case State.AfterEnemyDie:
			break;
		case State.AfterPlayerDie:
			break;
		}
	}

}
