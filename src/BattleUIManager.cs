/*
 * Runs the battle screen's UI and the flow at the end of each wave and each battle. It shows enemy
 * and hero HP, currency, pooled damage numbers and hit effects. When an enemy dies,
 * AfterEnemyDieProcess pauses the BattleManager singleton, grants any dropped item and stores hero
 * HP. It then brings the next wave in from the right or shows mission complete, unless a story
 * check hands control to the story scene through LoadStory. The quit dialog sets displayQuit and a
 * zero time scale, and both end-of-battle coroutines wait while displayQuit is true.
 * CreateDmgTxtCache has to run before DisplayDmgProcess is used.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

public class BattleUIManager : MonoBehaviour {
    public UILabel enemyHpLabel;
    public UISlider    enemyHpBar;
    public UILabel enemyName;

    public GameObject[]  playerHpSet;
    public UISlider []   playerHpBar;
    public UILabel  []   playerHpLabel;
    public UISprite []   playerIcon;
    public UILabel [] playerNameLabel;
    public StatusDisplay[] playerStatus;

    public NumberAnimation[] currencyLabel;
    public Transform   itemPool;
    public GameObject  itemPrototype;
    public List<ItemDrop> itemDropList;
    public GameObject blackScreenSprite;
    public Transform missionCompleteUI;
    [SerializeField]
    private bool isEndingWave = false;
    public PoolManager  criticalFxPool;

    /* damage text */
    public Transform dmgLabelGroup;
    /// <summary>
    /// Holds the damage labels under dmgLabelGroup, filled by CreateDmgTxtCache. A label counts as
    /// in use while its isLock is set.
    /// </summary>
    private DmgLabelAnimation [] dmgTxtCache;
    public Transform gameOverUI;
    public UILabel waveLabel;
	/// <summary>
	/// True while the quit dialog is open. AfterEnemyDieProcess and AfterPlayerDieProcess wait
	/// until it is cleared.
	/// </summary>
	public bool displayQuit = false;
	public TweenScale quitDialog;
	public GameObject QuitDialogGo;
	/// <summary>
	/// Set once by QuitBattle, so repeated confirm taps start only one fade-out.
	/// </summary>
	public bool isQuit = false;
    public PoolManager playerFx;
    public Transform tapToStartPanel;
    public StatusDisplay enemyDisplayStatus;
    public Transform stageBackgroundRoot;
    public IndicatorRenderer FadingIndicatorRenderer;

	/// <summary>
	/// Runs as a coroutine so the preparation can wait for frame ends.
	/// </summary>
	public void InitialItemDisplay(Enemy enemy) {        
        StartCoroutine(InitialItemDisplayProcess(enemy));
    }

    /// <summary>
    /// Looks for a child of itemPool named "item-" plus the id padded to three digits, so id 7
    /// gives "item-007". If no such child exists and the id is positive, it clones itemPrototype,
    /// loads the item's resource, records the ItemDrop and parents the clone under itemPool at unit
    /// scale. Ids of zero or less create nothing.
    /// </summary>
    IEnumerator InitialItemDisplayProcess(Enemy enemy) {
        string filename = "item-"+ enemy.itemId.ToString("000");
        yield return new WaitForEndOfFrame();
        if( enemy.itemId > 0 && itemPool.FindChild(filename) == null) {
            GameObject clone = Instantiate(itemPrototype);        
            yield return new WaitForEndOfFrame();
            ItemDrop controller = clone.GetComponent<ItemDrop>();
            controller.LoadResource(enemy.itemId);
            itemDropList.Add( controller );
            clone.transform.parent = itemPool;
            clone.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Waits while the quit dialog is open and exits at once on reentry. It then pauses the battle
    /// for one second and checks again whether the current enemy is dead before ending the wave.
    /// </summary>
    public IEnumerator AfterEnemyDieProcess() {
        while( displayQuit ) {
            yield return new WaitForEndOfFrame();
        }
        if( isEndingWave ) {
            yield break;
        }
        isEndingWave = true;
        BattleManager.instance.Pause();
        yield return new WaitForSeconds(1.0f);
        if( BattleManager.instance.enemy.IsDead ) {
            JSONObject dropList = BattleManager.instance.enemy.dropItemList();
            
            // An item is granted only when the drop list has an itemId field. One unit goes into
            // the bag and MP is saved. The coroutine then waits for the pooled item with the same
            // "item-000" name pattern to animate from the enemy.
            if( dropList.HasField("itemId") ) {
				int itemId = (int)dropList["itemId"].n;
                Transform targetItem = BattleManager.instance.battleUIManager.itemPool.FindChild("item-" + itemId.ToString("000"));
                SaveGameManager.instance.bag.Modify( itemId , 1);
                BattleManager.instance.mpManager.SaveMP();
                yield return StartCoroutine(targetItem.GetComponent<ItemDrop>().Animate( BattleManager.instance.enemy.transform ));
            }
            // Hero HP is stored on every enemy death, so the party state carries into the next
            // wave or scene.
            SaveAllHpToDisk();
            
            // Removes the dead enemy's timed statuses and keeps those with Duration -1.
            CharacterStatusProcess.RemoveAllDurationStatus(BattleManager.instance.enemy);
            // currentWave counts from 1, so after the increment a value up to totalWave means
            // another wave remains. With 3 waves, killing wave 3's enemy gives 4, which leads to
            // the mission-complete branch.
            BattleManager.instance.currentWave = BattleManager.instance.currentWave + 1;
            
            if( BattleManager.instance.currentWave <= BattleManager.instance.totalWave) {
                yield return new WaitForSeconds(1.2f);

                // An unread end-of-wave story takes over: LoadStory fades into the story scene,
                // and the coroutine stops here without resuming the battle.
                if(ContainEndWaveStory()) {
                    yield break;
                }
                GameObject enemyGroup = LoadNextWave();
                UpdateEnemyHpUI();
                // The new wave is placed 1000 units to the right in local space, then tweened back
                // to its captured position with an exponential ease. The wait matches the tween
                // time, so the battle resumes only after the wave has arrived.
                Vector3 before = enemyGroup.transform.position;
                enemyGroup.transform.localPosition = new Vector3(1000.0f,0.0f,0.0f);
                
                yield return new WaitForEndOfFrame();
                iTween.MoveTo(enemyGroup, iTween.Hash("easeType",iTween.EaseType.easeOutExpo,"position",before,"time",BattleConfig.NEW_WAVE_FADE_IN_TIME));
                yield return new WaitForSeconds(BattleConfig.NEW_WAVE_FADE_IN_TIME);
                BattleManager.instance.Continue();
            }
            else {

                // Last wave cleared. The quit dialog is hidden, and the victory music and banner
                // run for four seconds.
                QuitDialogGo.SetActive(false);
                AudioController.PlayMusic("battle_win");
                missionCompleteUI.gameObject.SetActive(true);
                yield return new WaitForSeconds(4.0f);

                // When an after-battle story exists, ContainAfterBattleStory has already saved
                // progress and started the fade. Otherwise the music fades and
                // OnFadeOutMissionComplete saves and loads the main menu.
                if(!ContainAfterBattleStory()) {
                    AudioController.StopMusic(1.0f);
                    FadingIndicatorRenderer.PlayFadeOut(OnFadeOutMissionComplete);
                }
            }   
        } 
        else {
            // Reached when the enemy is not dead after the one-second wait; the battle simply
            // resumes.
            BattleManager.instance.Continue();
        }
        // Reached only when no story took over, so the next enemy death can run this process
        // again.
        isEndingWave = false;
    }

    /// <summary>
    /// Builds the story id from the AfterEndBattle prefix, the mission's story id and "00". If that
    /// story exists and is unread, progress is saved first through MissionCompleteProccess, because
    /// the story goes on to the main menu rather than through OnFadeOutMissionComplete.
    /// </summary>
    private bool ContainAfterBattleStory() {
        bool storyFound = false;
        int world = SaveGameManager.instance.battleWorld;
        int stage = SaveGameManager.instance.battleStage;
        StoryDataManager storyManager = SaveGameManager.instance.storyManager;
        string endStoryId = StoryDataManager.AfterEndBattle + storyManager.GetStoryIdByMissionId(world, stage) + "00";
        Hashtable endStory = storyManager.GetStory(endStoryId);
        
        if(endStory != null && !storyManager.IsRead(endStoryId) ) {
            MissionCompleteProccess();
            LoadStory(endStory, "S02 - MainMenu", null);
            storyFound = true;
        }
        return storyFound;
    }

    /// <summary>
    /// Fade-out callback passed in by LoadStory.
    /// </summary>
    void LoadStoryScene() {
        SceneManager.LoadScene("S04 - Story");
    }

    /// <summary>
    /// Sets StoryManager's static callback data, story and finish scene before the fade starts, so
    /// they are in place when the story scene loads. It then fades out the music and the screen.
    /// </summary>
    void LoadStory(Hashtable storyData , string callbackScene, JSONObject callbackData) {
        StoryManager.CallbackParam = callbackData;
        StoryManager.SetStory( storyData );
        StoryManager.SetOnFinishScene( callbackScene );
        AudioController.StopMusic(1.0f);
        FadingIndicatorRenderer.PlayFadeOut(LoadStoryScene);
    }

    /// <summary>
    /// Called after currentWave has been incremented, so wave is the number of the wave just
    /// cleared. For example, clearing wave 2 gives AfterEndWave + mission story id + "02" + "00".
    /// The callback data carries skipToWave set to the next wave, for the preload battle scene.
    /// </summary>
    private bool ContainEndWaveStory() {
        bool storyFound = false;
        int world = SaveGameManager.instance.battleWorld;
        int stage = SaveGameManager.instance.battleStage;
        int wave = BattleManager.instance.currentWave - 1;
        StoryDataManager storyManager = SaveGameManager.instance.storyManager;
        string endStoryId = StoryDataManager.AfterEndWave + storyManager.GetStoryIdByMissionId(world, stage) + wave.ToString("00") + "00";
        Hashtable endStory = storyManager.GetStory(endStoryId);
        
        if(endStory != null && !storyManager.IsRead(endStoryId) ) {
            JSONObject callBackParam = new JSONObject(JSONObject.Type.OBJECT);
            callBackParam.AddField("skipToWave", BattleManager.instance.currentWave);
            LoadStory(endStory, "S03 - Preload Battle", callBackParam);
            storyFound = true;
        }
        return storyFound;
    }

    /// <summary>
    /// Fade-out callback for a victory with no after-battle story; it saves progress and returns to
    /// the main menu.
    /// </summary>
    void OnFadeOutMissionComplete() {
        MissionCompleteProccess();
        SceneManager.LoadScene("S02 - MainMenu");
    }

    /// <summary>
    /// Saves MP and the game, then rebuilds the unlocked-stage data from availableStage and unlocks
    /// the stage after the current one. It writes the data back and saves a second time, so the
    /// unlock reaches disk.
    /// </summary>
    void MissionCompleteProccess() {
        BattleManager.instance.mpManager.SaveMP();
        SaveGameManager.instance.SaveGame();
        MissionInfo newAvailableStage = new MissionInfo(SaveGameManager.instance.availableStage);
        newAvailableStage.UplockNextStage(SaveGameManager.instance.battleWorld, SaveGameManager.instance.battleStage);
        
        //special case for stage 4
        if( SaveGameManager.instance.battleWorld == 4 && SaveGameManager.instance.battleStage == 3 ) {
            newAvailableStage.UplockNextStage(4,4);
        }
        
        SaveGameManager.instance.availableStage = newAvailableStage.data;
        SaveGameManager.instance.SaveGame();
        Debug.Log( SaveGameManager.instance.availableStage);
    }

    /// <summary>
    /// Passes every hero in the battle to characterList.UpdateHeroAfterBattle. Callers that need
    /// the result persisted call SaveGame separately.
    /// </summary>
    public void SaveAllHpToDisk() {
        foreach( Hero hero in BattleManager.instance.players ) {
            SaveGameManager.instance.characterList.UpdateHeroAfterBattle(hero);
        }
    }

    /* 
     * Option : [ cri : true | false ]
     */ 
    public IEnumerator DisplayDmgProcess(Transform objTarget , int damage ,JSONObject option) {
        // Waits a frame, then takes the first unlocked label. If every label is locked, First
        // throws and the first label is reused; deactivating it runs its OnDisable reset. The
        // label is then locked, placed and filled before activation, so its OnEnable reads the new
        // flags.
        yield return new WaitForEndOfFrame();
        // "cri" counts only when its value is true, while "recoverHp" counts whenever the field is
        // present.
        bool beCrit =  option.HasField("cri") && option["cri"].b == true;
        bool beRecover = option.HasField("recoverHp");
        Transform target = null;
        DmgLabelAnimation dmgController = null;
        try {
            DmgLabelAnimation availableItem  = dmgTxtCache.Where( child => child.isLock == false ).First();
            target = availableItem.transform;
            dmgController = availableItem;
        } catch {
            try {
                dmgController = dmgTxtCache[0];
                target = dmgController.transform;
                target.gameObject.SetActive(false);    
            }
            catch {
            }
        }

        
        dmgController.isLock = true;
        yield return new WaitForEndOfFrame();
        try {
            // A positive y is scaled to 20% of its value and a zero or negative y to 180%. For
            // example, y = 2 gives 0.4 and y = -2 gives -3.6.
            float offsetY = ( objTarget.position.y > 0.0f ) ? -0.8f* objTarget.position.y : 0.8f* objTarget.position.y;

            target.position = new Vector3(objTarget.position.x, objTarget.position.y + offsetY, target.position.z);
            dmgController.uiLabel.text = damage.ToString();
            dmgController.critical = beCrit;
            dmgController.recover = beRecover;
            // The "AnimEnemy" tag selects the enemy colours and leftward drift in
            // DmgLabelAnimation.
            dmgController.isEnemy = objTarget.tag == "AnimEnemy";
            target.gameObject.SetActive(true);
        } catch(Exception e) {
            Debug.LogWarning(e);
        }
    }

    /// <summary>
    /// Indexes beyond the party size are ignored. The bar fill is hp / hpMax, so 45 of 60 gives
    /// 0.75.
    /// </summary>
    public void UpdatePlayerHpUI(int index) {
        if( index < BattleManager.instance.players.Length ) {
            Hero hero = BattleManager.instance.players[index];            
            playerHpBar[index].value = (float)hero.hp / (float)hero.hpMax;
            playerHpLabel[index].text = hero.hp.ToString();
        }
    }

    /// <summary>
    /// Activates one HP set per hero present; sets beyond the party size are left as they are.
    /// </summary>
    public void UpdateAllPlayerHpUI() {
        for( int i = 0; i < BattleManager.instance.players.Length; i++) {
            playerHpSet[i].SetActive(true);
            UpdatePlayerHpUI(i);
        }
    }

    /// <summary>
    /// The icon sprite is "icon" plus the character id padded to three digits. The name comes from
    /// Language.Get and falls back to "Player" plus the id when the lookup returns an empty string.
    /// </summary>
    public void LoadPlayerIcon() {
        for( int i = 0; i < BattleManager.instance.players.Length ; i ++) {        
            playerIcon[i].spriteName = "icon" + BattleManager.instance.players[i].characterId.ToString("000");
            string newLabel = Language.Get( "Character"+  BattleManager.instance.players[i].characterId.ToString("000") , "CHARACTER_NAME" );
            playerNameLabel[i].text = (newLabel != String.Empty) ? newLabel :  ( "Player"+  BattleManager.instance.players[i].characterId.ToString("000" ));
        }
    }

    /// <summary>
    /// Copies the three saved resource totals into their animated labels, then redraws each label.
    /// </summary>
    public void UpdateAllCurrencyUI() {
        currencyLabel[CurrencyUnit.MELEE_COIN_UI].localNumber = SaveGameManager.instance.meleeResource.Value;
        currencyLabel[CurrencyUnit.RANGE_COIN_UI].localNumber = SaveGameManager.instance.rangeResource.Value;
        currencyLabel[CurrencyUnit.MAGIC_COIN_UI].localNumber = SaveGameManager.instance.magicResource.Value;
        currencyLabel[CurrencyUnit.MELEE_COIN_UI].UpdateText();
        currencyLabel[CurrencyUnit.RANGE_COIN_UI].UpdateText();
        currencyLabel[CurrencyUnit.MAGIC_COIN_UI].UpdateText();
    }

    /// <summary>
    /// Sizes the array to dmgLabelGroup's child count and caches one DmgLabelAnimation per child in
    /// sibling order.
    /// </summary>
    public void CreateDmgTxtCache() {
        dmgTxtCache = new DmgLabelAnimation[dmgLabelGroup.childCount];

        int cacheIndex = 0;
        foreach( Transform child in dmgLabelGroup ) {
            dmgTxtCache[cacheIndex] = child.GetComponent<DmgLabelAnimation>();
            cacheIndex++;
        }
    }
    

    /// <summary>
    /// Always updates the bar fill. The number text is left unchanged when the enemy has either
    /// final boss id.
    /// </summary>
    public void UpdateEnemyHpUI() {
        enemyHpBar.value = (float)BattleManager.instance.enemy.hp / (float)BattleManager.instance.enemy.hpMax;
        int mobId = BattleManager.instance.enemy.mobId;
        switch( mobId ) {
            case BattleConfig.FINAL_BOSS_ID:
            case BattleConfig.FINAL_TOWER_BOSS_ID:
            break;
            default:
                UpdateEnemyHpText( BattleManager.instance.enemy.hp.ToString() );
            break;            
        }
        
    }


    public void UpdateEnemyHpText(string newText) {
        enemyHpLabel.text = newText;
    }

    /// <summary>
    /// Waits while the quit dialog is open and exits if BattleManager is busy. Otherwise it pauses
    /// the battle, saves hero HP, hides the quit dialog and shows the defeat music and game-over
    /// UI. After five seconds it either starts an unread game-over story or fades to the main menu.
    /// </summary>
    public IEnumerator AfterPlayerDieProcess() {
        while( displayQuit ) {
            yield return null;
        }
        if( BattleManager.instance.busy) {
			yield break;
		}
        BattleManager.instance.Pause();

		SaveAllHpToDisk();
        QuitDialogGo.SetActive(false);
		yield return new WaitForSeconds(1.0f);
        AudioController.PlayMusic("battle_lose");
		gameOverUI.gameObject.SetActive(true);
		yield return new WaitForSeconds(5.0f);

        if(!ContainGameOverStory()) {
            AudioController.StopMusic(1.0f);
		    FadingIndicatorRenderer.PlayFadeOut(OnFadeOutPlayerDie);
        }
    }

    /// <summary>
    /// Uses currentWave without subtracting one, because no wave was cleared. Losing on wave 3
    /// gives AfterGameOver + mission story id + "03" + "00". For the final-boss game-over id, the
    /// story is kept only when the enemy is dead; otherwise the id is cleared before the lookup.
    /// </summary>
    private bool ContainGameOverStory() {
        
        bool storyFound = false;
        int world = SaveGameManager.instance.battleWorld;
        int stage = SaveGameManager.instance.battleStage;
        int wave = BattleManager.instance.currentWave;
        StoryDataManager storyManager = SaveGameManager.instance.storyManager;
        string endStoryId = StoryDataManager.AfterGameOver + storyManager.GetStoryIdByMissionId(world, stage) + wave.ToString("00") + "00";
        if(StoryDataManager.FinalBossGameOverStoryId == endStoryId) {
            endStoryId = BattleManager.instance.enemy.IsDead ? endStoryId : string.Empty;
        }
        
        Hashtable endStory = storyManager.GetStory(endStoryId);
        if(endStory != null && !storyManager.IsRead(endStoryId) ) {
            LoadStory(endStory, "S02 - MainMenu", null);
            storyFound = true;
        }
        return storyFound;

    }

    /// <summary>
    /// Fade-out callback after a defeat. It saves MP and the game before loading the main menu.
    /// </summary>
    void OnFadeOutPlayerDie() {
        BattleManager.instance.mpManager.SaveMP();
        SaveGameManager.instance.SaveGame();
		SceneManager.LoadScene("S02 - MainMenu");
    }

    /// <summary>
    /// Hides the current enemy and takes the child of mobPosition at currentWave minus one, so wave
    /// 1 uses child 0. The enemy is stopped before its object is activated. The wave label then
    /// reads, for example, "2 / 3", and the enemy status display is attached.
    /// </summary>
    public GameObject LoadNextWave() {
        if(BattleManager.instance.enemy != null) {
            BattleManager.instance.enemy.gameObject.SetActive(false);
        }
        GameObject mob = BattleManager.instance.mobPosition.GetChild(BattleManager.instance.currentWave - 1).gameObject;// -1 because first index should be 0
        BattleManager.instance.enemy = mob.GetComponent<Enemy>();        
		BattleManager.instance.enemy.Stop();
		mob.SetActive(true);
        waveLabel.text =  BattleManager.instance.currentWave +" / " + BattleManager.instance.totalWave;
        string mobLabel = "MOB" + BattleManager.instance.enemy.mobId.ToString("000");
        string globalCode = "MONSTER_NAME";
        enemyName.text = String.Empty;
        InitialEnemyStatus();
        return mob;
    }

    /** 
     * Fire when Button Pause pressed
     **/ 
	public void DisplayQuitDialog() {
        // Freezes the battle through both BattleManager and a zero Time.timeScale. The tween is
        // reset before it is enabled, so the dialog animates from its start each time.
        AudioController.Play("click");
		BattleManager.instance.Pause();
		displayQuit = true;
		quitDialog.ResetToBeginning();
		quitDialog.enabled = true;
		quitDialog.gameObject.SetActive(true);
		Time.timeScale = 0.0f;
	}

    /**  
     * Fire when confirm to quitting battle
     **/ 
	public void QuitBattle() {
		// Restores normal time first, undoing the zero set by DisplayQuitDialog, then hides the
		// dialog and fades out to OnFadeOutQuitBattle.
		if(!isQuit) {
			isQuit = true;
			Time.timeScale = 1.0f;
			quitDialog.gameObject.SetActive(false);
			BattleManager.instance.Pause();
            AudioController.Play("click");
            AudioController.StopMusic(1.0f);
            FadingIndicatorRenderer.PlayFadeOut(OnFadeOutQuitBattle);
		}
	}
    /// <summary>
    /// Saves hero HP, MP and the game before loading the main menu.
    /// </summary>
    void OnFadeOutQuitBattle() {
        SaveAllHpToDisk();
		BattleManager.instance.mpManager.SaveMP();
		SaveGameManager.instance.SaveGame();
		SceneManager.LoadScene("S02 - MainMenu");
    }

    /** 
     * Fire when abording quite
     **/ 
	public void QuitCancel() {
        // Reverses DisplayQuitDialog. Clearing displayQuit lets any waiting end-of-battle
        // coroutine continue.
        AudioController.Play("click");
		BattleManager.instance.Continue();
		displayQuit = false;
		quitDialog.gameObject.SetActive(false);
		quitDialog.ResetToBeginning();
		Time.timeScale = 1.0f;
	}

    /// <summary>
    /// Takes an effect from the playerFx pool and parents it to the enemy animator chosen by the
    /// "indexEnemy" string in cmd, drawn one depth above it. The x offset is an integer from -40 to
    /// 39. The y offset is drawn between -10 and -40 for sprites taller than
    /// CHARACTER_SPRITE_HEIGHT, otherwise between -40 and -80. The hit is applied before the effect
    /// is placed, and the effect returns to the pool after 0.5 scaled seconds.
    /// </summary>
    public IEnumerator DisplayPlayerAttack(Enemy target, JSONObject cmd) {
        GameObject fx = playerFx.createObject();
        UI2DSprite sprite = fx.GetComponent<UI2DSprite>();
        int index = int.Parse( cmd["indexEnemy"].str);
        EnemyAnimator fxTransPos = target.mobAnimators[index];
        sprite.depth = fxTransPos.UI2D.depth + 1;

        Vector3 newPos = Vector3.zero;
        int randomY = ( fxTransPos.UI2D.height  > BattleAnimationConfig.CHARACTER_SPRITE_HEIGHT ) ? UnityEngine.Random.Range( -10,-40 ) 
                                                : UnityEngine.Random.Range( -40,-80 );
        int randomX = UnityEngine.Random.Range(-40,40); 
        newPos.x = (float)randomX;
        newPos.y = UI2DSpritePoolManager.CalculateYPosition( sprite.height , randomY , fxTransPos.UI2D.height );
        //animate FX
        target.OnHit(cmd);

        fx.transform.parent = fxTransPos.transform;
        fx.transform.localScale = Vector3.one;
        fx.transform.localPosition = newPos;
        yield return new WaitForSeconds(0.5f);
        playerFx.destroyObject(fx);
    }

    /// <summary>
    /// When the app is paused, hero HP and the game are saved.
    /// </summary>
    void OnApplicationPause(bool isPause) {
        if( isPause ) {
            SaveAllHpToDisk();
            SaveGameManager.instance.SaveGame();
        }
    }
    /// <summary>
    /// Moves the main camera back to its local origin.
    /// </summary>
    public void DisplayGameUI() {
        Camera.main.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Gives each hero, in array order, the status display at the same index, so playerStatus needs
    /// at least as many entries as there are heroes.
    /// </summary>
    public void InitialPlayerDisplayStatus() {
        int index = 0 ;
        foreach( Hero player in BattleManager.instance.players ) {
            player.statusDisplay = playerStatus[index];
            index++;
        }
    }

    /// <summary>
    /// Called by LoadNextWave to attach the shared enemy status display and redraw it for the new
    /// enemy.
    /// </summary>
    public void InitialEnemyStatus() {
        BattleManager.instance.enemy.statusDisplay = enemyDisplayStatus;
        BattleManager.instance.enemy.statusDisplay.Refresh( BattleManager.instance.enemy );
    }

    /// <summary>
    /// Redraws each hero's status display from that hero's current statuses.
    /// </summary>
    public void RefreshAllPlayerStatus() {
        foreach( Hero player in BattleManager.instance.players ) {
            player.statusDisplay.Refresh(player);
        }
    }

    /// <summary>
    /// Only the world number is used, so world 2 loads "BattleBG/stage002". The prefab is
    /// instantiated under stageBackgroundRoot at the origin with unit scale.
    /// </summary>
    public void LoadBackground() {
        int stageIndex = SaveGameManager.instance.battleWorld;
        string spritePath = "BattleBG/stage" + stageIndex.ToString("000");
        GameObject stageBackground = (GameObject)Resources.Load(spritePath);
        GameObject instance = Instantiate(stageBackground);
        instance.transform.parent = stageBackgroundRoot;
        instance.transform.localPosition = Vector3.zero;
        instance.transform.localScale =  Vector3.one;
    }

}
