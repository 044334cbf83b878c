/*
 * Runs one enemy unit made of a group of child sprites that share a single hp pool. Initial builds
 * the member list from child transforms sorted by height, loads stats from the db_monster table,
 * scales hp by the mission multiplier and splits hpMax into thresholds at which members fall one
 * by one. Each frame UpdateProcess ticks statuses, counts the attack cooldown and skill delay, and
 * sends attacks through a random living member to a random living hero. Hits lower the shared hp
 * and may kill one member; passing the last threshold calls OnDie, which kills every member and
 * notifies BattleManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniLinq;
public class Enemy : Unit
{
    public int mobId;

    public bool autoRevive;

    public int debugHp;

    public int debugPower;

    public bool isTesting;

    public EnemyAnimator[] mobAnimators;

    private int startHp;

    private int mobDiecounter;

    /// <summary>
    /// Seconds the countdown in ProcessDieCondition waits after hp reaches zero before the object
    /// is deactivated; it is never reset.
    /// </summary>
    private float diePlusTime = 0.5f;

    /// <summary>
    /// Descending hp thresholds, one per member, built by GenerateModDieCondition; mobDiecounter
    /// indexes the next one to pass.
    /// </summary>
    private List<int> mobDieHp = new List<int>();

    [SerializeField]
    private float attackTimer;

    [SerializeField]
    private float attackCd;

    [SerializeField]
    protected float skillDelay;

    /// <summary>
    /// Filled lazily from BattleManager.instance.players on the first target search and reused
    /// afterwards.
    /// </summary>
    private Hero[] playerSet;

    // drop item and resource
    public int itemId;
    /// <summary>
    /// These coin ranges are overwritten by AssignBasicInfo, so the values here apply only when no
    /// database row is loaded.
    /// </summary>
    public int meleeCoinMin = 1;
    public int meleeCoinMax = 100;
    public int rangeCoinMin = 1;
    public int rangeCoinMax = 100;
    public int magicCoinMin = 1;
    public int magicCoinMax = 100;
    public float itemChance;
    public static string[] mobFields;

    public string EnemyCodename;
    private static readonly string DefaultHPText = "?????????";

    void Start()
    {
        // Test mode keeps any positive hp already set, otherwise takes debugHp, then calls
        // CalculateGeneralStat.
        if(isTesting)
        {
            level = 20;
            hp = (hp <= 0) ? debugHp : hp;
            power = debugPower;
            CalculateGeneralStat();
        }
    }

    private void GenerateModDieCondition()
    {
        // Splits hpMax evenly across members. With three members and hpMax 300 the thresholds are
        // 0, 100, 200, reversed to 200, 100, 0, so the first member falls at 200 hp and the whole
        // group dies at 0.
        float increment = 1.0f / mobAnimators.Length;
        float condition = 0.0f;
        for (int index = 0; index < mobAnimators.Length; ++index)
        {
            condition = hpMax * index * increment;
            mobDieHp.Add((int)condition);
        }

        mobDieHp.Reverse();
    }
    private void CheckMemberDie(EnemyAnimator target)
    {
        // Once every threshold has been passed, nothing more happens here.
        if( mobDiecounter >= mobDieHp.Count)
        {
            return;
        }

        // Only one threshold is passed per call, so a hit that drops hp past two of them kills one
        // member now and the next on a later hit. Tracing 200, 100, 0: hp 150 kills the hit
        // member, hp 90 kills another, and hp 0 raises the counter to 3 and calls OnDie.
        if (mobDieHp[mobDiecounter] >= hp)
        {
            mobDiecounter++;
            if (mobDiecounter < mobDieHp.Count)
            {
                target.ForceDie();
            }
            else
            {
                OnDie(null);
            }
        }
    }
    public int randomIndexMobAnimator()
    {
        // Falls back to index 0 when no member is alive, so the result is a valid index whenever
        // the array is not empty.
        int index = 0;
        int[] indexAliveAll = getMemberAliveAllIndex();
        if(indexAliveAll != null && indexAliveAll.Length > index)
        {
            index =  indexAliveAll[UnityEngine.Random.Range(0,indexAliveAll.Length)];
        }
        return index;
    }
    public EnemyAnimator randomMobAnimator()
    {
        return mobAnimators[randomIndexMobAnimator()];
    }

    public int[] getMemberAliveAllIndex()
    {
        List<int> indexs = new List<int>();
        int index = 0;
        // index tracks the array position, so the returned indexes match positions in
        // mobAnimators.
        foreach (EnemyAnimator member in mobAnimators)
        {
            
            if (!member.dead)
            {
                indexs.Add(index);
            }
            index++;
        }
        return indexs.ToArray();
    }

    public override void Attack(JSONObject cmd)
    {
        // The cmd argument is not read. The target and command are built here, and the attack runs
        // as a coroutine on a random living member, which applies the hit to the hero during its
        // animation.
        Hero member = randomAttackObject();
        JSONObject command = UnitUtils.GenerateAttackCommand(this, member);

        EnemyAnimator mobAnim = randomMobAnimator();
        StartCoroutine( mobAnim.animateAttack(member, this,command));
    }

    private int[] getHeroAliveAllIndex()
    {
        List<int> indexs = new List<int>();
        if (playerSet == null)
        {
            playerSet = BattleManager.instance.players;
        }
        int index = 0;
        foreach (Hero member in playerSet)
        {
            // A hero counts as alive when its hp is above zero.
            if (playerSet[index].hp > 0 )
            {
                indexs.Add(index);
            }
            index++;
        }

        return indexs.ToArray();
    }

    private Hero randomAttackObject()
    {
        // With no living hero, falls back to the hero at index 0.
        int index = 0;
        int[] indexAliveAll = getHeroAliveAllIndex();
        if(indexAliveAll != null && indexAliveAll.Length > index)
        {
            index =  indexAliveAll[UnityEngine.Random.Range(0,indexAliveAll.Length)];
        }
        return playerSet[index];
    }

    // Event from another character attack me
    public override void OnHit(JSONObject cmd)
    {
        if (isDead)
        {
            return;
        }

        // When present, indexEnemy is a string index into mobAnimators; without it, a random
        // living member takes the hit.
        EnemyAnimator targetAnims = (cmd.HasField("indexEnemy") == false)
                            ? randomMobAnimator()
                            : mobAnimators[int.Parse(cmd["indexEnemy"].str)];

       
        // Statuses are applied to the whole unit before the member check, so they still land when
        // the chosen member is already dead.
        if (cmd.HasField("status"))
        {
            CharacterStatusProcess.AddStatus(this, 0, cmd["status"].str);
        }
        if (targetAnims.dead)
        {
            return;
        }

        // Damage comes from the numeric dmg field, and a SHIELD status lets SkillCalculator.Shield
        // change it. hp is not clamped here and may go below zero.
        int dmg = int.Parse(cmd["dmg"].n.ToString());
        if (CharacterStatusProcess.HasStatus(this, "SHIELD"))
        {
            dmg = SkillCalculator.Shield(dmg);
        }
        hp -= dmg;

        // Thresholds are checked before the hit animation starts, so the member may begin dying
        // while its hit reaction plays.
        CheckMemberDie(targetAnims);
        StartCoroutine(targetAnims.onHitAnimation(this, dmg, cmd));
    }

    public override void OnDie(JSONObject cmd)
    {
        // The isDead guard makes this run once, however many paths report the death.
        if (isDead == false)
        {
            isDead = true;
            BroadcastDie();
        }
    }

    public override void Recovery(JSONObject cmd)
    {
        // Heals by the recoverHp field, clamped to 0..hpMax; for example, hp 80 with recoverHp 50
        // and hpMax 100 gives 100.
        int recoverHp = hp + (int)cmd["recoverHp"].n;
        hp = Mathf.Clamp(recoverHp, 0, hpMax);
        int[] indexAliveAll = getMemberAliveAllIndex();

        // Only living members show the heal feedback.
        foreach (int memberIndex in indexAliveAll)
        {
           
                StartCoroutine(mobAnimators[memberIndex].recoveryAnimation(cmd));
           
        }
    }

    public virtual void BroadcastDie()
    {
        // ForceDie on a member that is already dead does nothing further, because animateDie
        // checks the dead flag.
        foreach (EnemyAnimator member in mobAnimators)
        {
            member.ForceDie();
        }

        BattleManager.instance.AfterEnemyDie();
    }

    public override void UpdateProcess()
    {
        ExecuteCommand();
    }

    private void ExecuteCommand()
    {
        // Order matters here. Statuses tick first. A blocking status then skips this frame's die
        // countdown, attack and skill. A finished die countdown deactivates the object and also
        // skips the rest.
        if (isActive)
        {
            float deltaTime = Time.deltaTime;
            CharacterStatusProcess.ProceedStatus(this, deltaTime);
            if (CharacterStatusProcess.IsBlockNormalAttack(this))
            {
                return;
            }
            if (ProcessDieCondition(deltaTime))
            {
                return;
            }

            ProcessNormalAttack(deltaTime);
            ProcessSkill(deltaTime);

            // Only an exact zero is caught here; OnDie's own guard keeps repeat calls harmless.
            if (hp == 0)
            {
                OnDie(null);
                isActive = false;
            }
        }
    }

    protected void ProcessNormalAttack(float deltaTime)
    {
        // Time beyond the cooldown is discarded when the timer resets. With attackCd 0.5, an
        // attack fires on the first frame the timer passes 0.5.
        attackTimer += deltaTime;
        if (attackTimer > attackCd)
        {
            attackTimer = 0.0f;
            if (!BattleManager.instance.AllPlayerDie())
            {
                Attack(null);
            }
            else
            {
                // With every hero dead the component disables itself, which stops its updates.
                this.enabled = false;
            }
        }
    }

    private bool ProcessDieCondition(float deltaTime)
    {
        if (hp <= 0)
        {
            // Counts down the fixed diePlusTime; at 60 frames per second the object is hidden
            // about 30 frames after hp reaches zero.
            diePlusTime -= deltaTime;
            if (diePlusTime <= 0)
            {
                this.gameObject.SetActive(false);
               
                return true;
            }
        }

        return false;
    }

    protected void ProcessSkill(float deltaTime)
    {
        if (activeSkillList.Length > 0)
        {
            // The delay must run below zero before a skill fires. The next delay is drawn between
            // half and all of the first cooldown, for example 5 to 10 seconds for a 10 second
            // cooldown. activeSkillCD needs an entry whenever activeSkillList is not empty.
            if (skillDelay < 0f)
            {
                skillDelay = UnityEngine.Random.Range(activeSkillCD[0] * 0.5f, activeSkillCD[0]);
                ActivateSkill();
            }
            else
            {
                skillDelay -= deltaTime;
            }
        }
    }

    protected void ActivateSkill()
    {
        string activeSkillName = (activeSkillList.Length <= 1)
                                    ? activeSkillList[0]
                                        : activeSkillList[UnityEngine.Random.Range(0, activeSkillList.Length)];

        SkillManager.instance.ActivateSkill(this, activeSkillName);
    }

    public JSONObject dropItemList()
    {
        JSONObject drops = new JSONObject(JSONObject.Type.OBJECT);
        // Unity's integer Random.Range excludes the maximum, so a range of 1 and 100 yields 1 to
        // 99 coins.
        drops.AddField("meleeCoin", UnityEngine.Random.Range(meleeCoinMin, meleeCoinMax));
        drops.AddField("rangeCoin", UnityEngine.Random.Range(rangeCoinMin, rangeCoinMax));
        drops.AddField("magicCoin", UnityEngine.Random.Range(magicCoinMin, magicCoinMax));
        if (itemId > 0)
        {
            // itemChance is a percentage compared with a roll from 0 to 100. The lucky star
            // doubles it, so 15 becomes 30, and the item is added when the chance is at least the
            // roll.
            float chance = itemChance;
            float target = UnityEngine.Random.Range(0.0f, 100.0f);
            if (BattleManager.instance.HasLuckyStar())
            {
                chance = (itemChance * 2);
            }

            if (chance >= target)
            {
                drops.AddField("itemId", itemId);
            }
        }
        return drops;
    }

    public void Initial()
    {
        // ArrangeDepth must run first because it builds mobAnimators. Stats must load before hpMax
        // is taken and thresholds are built, and the animators need atkSpeed.
        ArrangeDepth();
        LoadStatFromDB();
        startHp = hp;
        hpMax = startHp;
        foreach (EnemyAnimator animator in mobAnimators)
        {
            animator.Initial();
            animator.speed = atkSpeed;
            animator.SetAnimSpeed();
        }
        // One attack every 1/atkSpeed seconds, so atkSpeed 2 gives 0.5 seconds. The random
        // starting timer staggers enemies so they do not all attack together.
        attackCd = 1f / atkSpeed;
        GenerateModDieCondition();
        attackTimer= UnityEngine.Random.Range(0,attackCd);
    }

    public virtual void LoadStatFromDB()
    {
        Hashtable mobInfo = GetEnemyInfo(mobId);
        AssignBasicInfo(mobInfo);
        AssignSkill(mobInfo);
        PrepareEffect();

        // The multiplier runs after the base stats so that it scales the database hp.
        ApplyMultiplier();
    }

    public static Hashtable GetEnemyInfo(int inMobId)
    {
        // Column names are looked up once and cached in the static field for every enemy.
        if (mobFields == null)
        {
           mobFields = DBManager.instance.getColumnName("db_monster");
        }

        string query =  "SELECT * FROM db_monster WHERE monster_id=?";
        ArrayList param = new ArrayList();
        param.Add(inMobId);
        // Takes the first row, so the monster id must exist in the table.
        Hashtable mobInfo = DBManager.instance.fetchAll(query, param, mobFields)[0];
        return mobInfo;
    }


    protected void AssignBasicInfo(Hashtable enemyInfo)
    {
        level = (int)enemyInfo["level"];
        hp = (int)enemyInfo["hp"];
        power = (int)enemyInfo["power"];
        atkMin = (int)enemyInfo["attack_min"];
        atkMax = (int)enemyInfo["attack_max"];
        criticalChance = (int)enemyInfo["critical_chance"];
        criticalDamage = (int)enemyInfo["critical_dmg"] + 100; //+100 because from db is percent
        atkSpeed = float.Parse(enemyInfo["attack_speed"].ToString());

        meleeCoinMin = (int)enemyInfo["ml_min"];
        meleeCoinMax = (int)enemyInfo["ml_max"];
        rangeCoinMin = (int)enemyInfo["rg_min"];
        rangeCoinMax = (int)enemyInfo["rg_max"];
        magicCoinMin = (int)enemyInfo["mg_min"];
        magicCoinMax = (int)enemyInfo["mg_max"];
        itemId = (int)enemyInfo["equipment_id"];
        itemChance = float.Parse(enemyInfo["equipment_chance"].ToString());
    }
   
    private void AssignSkill(Hashtable enemyInfo)
    {
        // Each enemy gets exactly one skill id and one cooldown from its row; the first delay is
        // random between half and all of that cooldown.
        activeSkillIds = new int[1];
        activeSkillIds[0] = (int)enemyInfo["skill_id"];

        activeSkillCD = new float[1];
        activeSkillCD[0] = float.Parse(enemyInfo["skill_delay"].ToString());
        skillDelay = UnityEngine.Random.Range(activeSkillCD[0] * 0.5f, activeSkillCD[0]);
    }

    protected void ApplyMultiplier()
    {
        // Scaled hp is truncated; for example, 333 with a multiplier of 1.5 gives 499.
        float tempHP = float.Parse(hp.ToString());
        tempHP *= float.Parse(BattleManager.instance.MissionInfo["hp_multiplier"].ToString());
        hp = (int)tempHP;
    }

    protected void PrepareEffect()
    {
        CharacterManager cm;
        Hashtable skillInfo;
        foreach (int skillId in activeSkillIds)
        {
            cm = new CharacterManager(null);
            skillInfo = cm.GetSkillInfo(skillId);
            if (skillInfo != null)
            {
                string skillCodename = skillInfo["codename"].ToString();
                // activeSkillList is rebuilt with one codename for each skill found, so with
                // several ids the last one found wins. When no info is found, the list is left as
                // it was. The FX pool for the skill is created ahead of use.
                activeSkillList = new string[1];
                activeSkillList[0] = skillCodename;
                string fxSprite, poolName;
                SkillManager.GetSpriteNameAndPoolNameByCodename(skillCodename, out fxSprite, out poolName);
                SkillManager.instance.CreateFxPool(poolName);
            }
        }
    }

    private void ArrangeDepth()
    {
        int mobIndex = 0;
        // Takes the EnemyAnimator from each direct child, then sorts by local y from highest to
        // lowest. Members higher on screen get lower depth values and are drawn behind those below
        // them.
        mobAnimators = new EnemyAnimator[transform.childCount];
        foreach (Transform mob in transform)
        {
            mobAnimators[mobIndex++] = mob.GetComponent<EnemyAnimator>();
        }

        var query = from mob in mobAnimators
                orderby mob.transform.localPosition.y descending
                select mob;

        mobAnimators = query.ToArray<EnemyAnimator>();
        for (int index = 0; index < mobAnimators.Length; ++index)
        {
            mobAnimators[index].SetDepth(index);
        }
    }

    public override void Continue()
    {
        base.Continue();
        // For the two final boss ids, the hp display shows a placeholder text after resuming.
        if (mobId == BattleConfig.FINAL_BOSS_ID || mobId == BattleConfig.FINAL_TOWER_BOSS_ID)
        {
            BattleManager.instance.UpdateEnemyHpText(DefaultHPText);
        }
    }
}
