/*
 * Runs battle skills. It links each hero's first active skill to a skill button, preloads a named
 * pool of effect objects for that skill, and plays a skill as a coroutine when ActivateSkill is
 * called with a codename. The skill coroutines branch on whether the caster is tagged Player and
 * play a charge-up through PlayCastingAnimation. They then start Animate coroutines that borrow an
 * effect object from skillPool by name, place it on the target, apply damage, healing or a status
 * through SkillCalculator and CharacterStatusProcess, and hand it back to skillPool. Camera shakes
 * go through ShakeCameraAnimation, whose isBattlePanelShaked flag lets only one shake run at a
 * time. InitialHeroSkill has to run before any skill is activated, so that the effect pools exist.
 */
using System;

using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Spine.Unity;

/// <summary>
/// Exposes itself through the static instance set in Awake. All skill coroutines run on this
/// component, so destroying or deactivating its GameObject stops any skill still playing.
/// </summary>
public class SkillManager : MonoBehaviour
{
    /// <summary>
    /// Skill codenames. The same string selects the coroutine in ActivateSkill and the sprite and
    /// pool in GetSpriteNameAndPoolNameByCodename, and it is the Language key for the cast message.
    /// CRITICAL_WOUND and SHIELD also serve as status names for CharacterStatusProcess.AddStatus,
    /// and DEMON_BITE as a tutorial key.
    /// </summary>
    public const string HEAL = "HEAL";
    public const string BASH = "BASH";
    public const string DIMENSION = "DIMENSION";
    public const string SHIELD = "SHIELD";
    public const string CRITICAL_WOUND = "CRITICAL_WOUND";
    public const string DEMON_BITE = "DEMON_BITE";
    public const string VANISH = "VANISH";
    public const string FLARE = "FLARE";

    /// <summary>
    /// Replaced with cameraMain's own TweenOrthoSize whenever ZoomToTarget zooms.
    /// </summary>
    public TweenOrthoSize tweenOrtho;
    public Transform battlePanel;
    public Transform backgroundPanel;

    /// <summary>
    /// Set while a shake is running. Later ShakeCameraAnimation calls wait on it, and the waiting
    /// time comes off their own duration.
    /// </summary>
    bool isBattlePanelShaked = false;
    /// <summary>
    /// Seconds for the ZoomToTarget camera move and ortho-size tween; the cast animation starts
    /// after half of this time.
    /// </summary>
    public float cameraAnimateTime = 0.3f;

    public static SkillManager instance = null;
    public Camera cameraMain;
    public PoolManager messagePool;
    public SkillBtn[] skillButton;
    /// <summary>
    /// Parent of every pooled skill effect. An effect counts as free only while it is a direct
    /// child here, which is how FindChild by name hands out one copy at a time.
    /// </summary>
    public Transform skillPool;
    /// <summary>
    /// Supplies the charge-up particle that PlayCastingAnimation shows on the caster; each particle
    /// is returned with destroyObject when the cast ends.
    /// </summary>
    public PoolManager chargeFxPool;
    Hashtable[] skillDB;

    void Awake()
    {
        // The last Awake wins; OnDestroy clears the reference only if it still points here.
        instance = this;
    }

    public void InitialHeroSkill(Hero[] heros)
    {
        CharacterStatusProcess.LoadStatusInfo();

        // Heroes are paired with buttons by position, so skillButton needs at least as many
        // entries as heros. Extra buttons are left untouched.
        int count = 0;
        foreach (Hero hero in heros)
        {
            InitialSkillButton(hero, skillButton[count]);
            count++;
        }
        // Enabled only after every button has been configured and shown. It uses the first
        // button's parent, so all buttons are expected to share that grid.
        skillButton[0].transform.parent.GetComponent<UIGrid>().enabled = true ;
    }

    /// <summary>
    /// Only slot 0 of the hero's active skill, cooldown and MP cost arrays is used. A hero with no
    /// active skills still gets btn stored in hero.skillBtn, but the button is not set up or
    /// activated here and no effect pool is made. Example: mpCost 30 gives the label "30MP".
    /// </summary>
    public void InitialSkillButton(Hero hero, SkillBtn btn)
    {
        hero.skillBtn = btn;
        if (hero.activeSkillList.Length == 0) return;
        btn.owner = hero;
        btn.codeName = hero.activeSkillList[0];
        btn.coolDown = hero.activeSkillCD[0];
        btn.mpCost = hero.activeSkillMpCosts[0];
        btn.mpCostLabel.text = btn.mpCost.ToString() + "MP";
         
        string skillSpriteName;
        string skillPoolName;
        GetSpriteNameAndPoolNameByCodename(btn.codeName, out skillSpriteName, out skillPoolName);

        btn.skillIcon.spriteName = skillSpriteName;
        // Builds the pool that this skill's Animate coroutine later looks up by the same name. A
        // second hero with the same skill adds nothing while a copy is still under skillPool.
        CreateFxPool(skillPoolName);
        btn.gameObject.SetActive(true);
        btn.Initial();
    }
	
	/// <summary>
	/// Maps a codename to the icon sprite name and to the pool name. The pool name is both the
	/// asset name under Resources/Skill and the child name searched for in skillPool. FLARE reuses
	/// its codename as the pool name, and any other codename yields empty strings for both.
	/// </summary>
	public static void GetSpriteNameAndPoolNameByCodename(string codename, out string spriteName, out string poolName)
	{
		switch (codename)
        {
            case HEAL:
				spriteName = "skill-heal";          
				poolName = "Heal";
				break;
            case DIMENSION:
                spriteName = "skill-dimension";          
                poolName = "Dimension";
                break;
            case BASH:
                spriteName = "skill-hammer-fall";     
                poolName = "Bash";
                break;
            case SHIELD:
                spriteName = "skill-shield";
                poolName = "Shield";
                break;
            case CRITICAL_WOUND:
                spriteName = "skill-critical-wound";
                poolName = "Critical Wound";
                break;
            case DEMON_BITE:
                spriteName = "skill-bite";
                poolName = "Demon Bite";
                break;
            case VANISH:
                spriteName = "skill-vanish";
                poolName = "Vanish";
                break;
            case FLARE:
                spriteName = "skill-flare";
                poolName = FLARE;
                break;
            default: 
				spriteName = string.Empty;
				poolName = string.Empty;
				break;
        }	
	}

    /// <summary>
    /// Loads the prefab once and instantiates BattleConfig.SKILL_FX_OBJECT_NUM copies, all with the
    /// same name, under skillPool at local origin and unit scale. That count bounds how many
    /// overlapping uses of one effect the Animate coroutines can draw, because each borrowed copy
    /// leaves skillPool until its animation ends.
    /// </summary>
    public void CreateFxPool(string resourceName)
    {
        // The check only sees copies that are currently under skillPool. If every copy is out on a
        // target at this moment, a new set is created.
        Transform fxAtCheck = skillPool.FindChild(resourceName);
        if (fxAtCheck == null)
        {
            GameObject fx = (GameObject)Resources.Load("Skill/" + resourceName);
            for (int i = 0; i < BattleConfig.SKILL_FX_OBJECT_NUM; i++)
            {
                GameObject go = Instantiate(fx);
                go.transform.parent = skillPool;
                // Renaming drops Unity's "(Clone)" suffix so that FindChild(resourceName) can
                // match the copy.
                go.name = resourceName;
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// Starts the matching skill coroutine and returns at once, so the caller does not learn when
    /// the skill ends. An unknown codename does nothing.
    /// </summary>
    public void ActivateSkill(Unit caster, string codename)
    {
        if (codename == HEAL)
            StartCoroutine(Heal(caster));
        else if (codename == BASH)
            StartCoroutine(Bash(caster));
        else if (codename == DIMENSION)
            StartCoroutine(Dimension(caster));
        else if (codename == SHIELD)
            StartCoroutine(Shield(caster));
        else if (codename == CRITICAL_WOUND)
            StartCoroutine(CriticalWound(caster));
        else if (codename == DEMON_BITE)
            StartCoroutine(DemonBite(caster));
        else if (codename == VANISH)
            StartCoroutine(Vanish(caster));
        else if (codename == FLARE)
            StartCoroutine(Flare(caster));
    }

    /// <summary>
    /// A player cast pauses the hero with Stop, plays the charge-up and name message, and starts
    /// AnimateBash on the current enemy without waiting for it. The hero resumes 0.2 s later while
    /// the hit is still playing. An enemy cast hits one random living hero: Random.Range with ints
    /// excludes the upper bound, so with 3 living heroes the index is 0, 1 or 2. At least one
    /// living hero is expected.
    /// </summary>
    IEnumerator Bash(Unit caster)
    {       
        JSONObject command = new JSONObject(JSONObject.Type.OBJECT);
        if (caster.gameObject.tag == "Player")
        {
            Hero main = (Hero)caster;
            main.Stop();

            // A message object is taken from messagePool so that PlayCastingAnimation can show the
            // localized skill name over the hero.
            GameObject go = messagePool.createObject();
            CharacterMessage characterMessage = go.GetComponent<CharacterMessage>();
            yield return StartCoroutine(PlayCastingAnimation(main.transform, characterMessage, main, Language.Get(BASH, "SKILL")));

            Enemy enemy = BattleManager.instance.enemy;
            StartCoroutine(AnimateBash(main, enemy, command));

            yield return new WaitForSeconds(0.2f); 
            main.Continue();
        }
        else
        {
            Enemy enemy = BattleManager.instance.enemy;
            Hero[] alivePlayers = BattleManager.instance.getAlivePlayer();

            // Enemy casts pass no target or message; PlayCastingAnimation only shows a message for
            // Player-tagged casters.
            yield return StartCoroutine(PlayCastingAnimation(null, null, enemy, null));
            StartCoroutine(AnimateBash(enemy, alivePlayers[UnityEngine.Random.Range(0, alivePlayers.Length)], command));
        }
        yield return null;
    }

    /// <summary>
    /// Damage is computed when the animation starts and packed into command with a forced critical
    /// flag and a STUN status. OnHit receives it only after one full sprite-animation cycle, and
    /// only if the target's hp is still above zero at that point. Heroes get the effect under their
    /// fx transform at scale 2; the enemy gets it under its own transform at scale 5.
    /// </summary>
    IEnumerator AnimateBash(Unit caster, Unit target, JSONObject command)
    {
        int damage = SkillCalculator.Bash(caster, target);
        command.AddField("dmg", damage);
        command.AddField("cri", true);
        command.AddField("status", "STUN");

        // Reparenting the copy right away removes it from skillPool, so another Bash started
        // meanwhile gets a different copy.
        Transform fx = skillPool.FindChild("Bash");

        UI2DSpriteAnimation spriteAnim = fx.GetComponent<UI2DSpriteAnimation>();
        UI2DSprite sprite = fx.GetComponent<UI2DSprite>();

        Vector3 scale = new Vector3(5,5,1);

        if (target.gameObject.tag == "Player")
        {
            fx.parent = ((Hero)target).heroAnim.fxTransform;
            scale = new Vector3(2,2,2);
        }
        else
        {
            fx.parent = target.transform;
        }

        yield return new WaitForEndOfFrame();

        // The 180 degree turn about Y mirrors the sprite horizontally.
        fx.localRotation = Quaternion.Euler(0, 180, 0);
        sprite.depth = 20;
        fx.localPosition = new Vector3(0, 50, 1);
        fx.localScale = scale;
        fx.gameObject.SetActive(true);

        // One cycle lasts frames divided by framesPerSecond; for example, 12 frames at 24 fps
        // waits 0.5 s.
        yield return new WaitForSeconds(1f / spriteAnim.framesPerSecond * spriteAnim.frames.Length);

        StartCoroutine(ShakeCameraAnimation(0.1f,0.2f));
        AudioController.Play("dead");
        if (target.hp > 0)
        {
            if (target.gameObject.tag == "Player")
            {
                target.OnHit(command);
                BattleManager.instance.UpdateAllPlayerHpUI();
            }
            else
            {
                target.OnHit(command);
                BattleManager.instance.UpdateEnemyHpUI();
            }
        }

        // The effect stays visible 0.5 s after the hit. It is then hidden and handed back to
        // skillPool so FindChild can give it out again.
        yield return new WaitForSeconds(0.5f);
        fx.gameObject.SetActive(false);
        fx.parent = skillPool;

        yield return null;
    }

    /// <summary>
    /// Plays the wound effect on every living member of the caster's own side, 0.1 s apart. For a
    /// hero caster, each living hero receives the status inside AnimateCriticalWound. For the
    /// enemy, the first living member's animator is the visual caster, and the status is added once
    /// to the enemy, at index 0, after all effects have started.
    /// </summary>
    IEnumerator CriticalWound(Unit caster)
    {
        JSONObject command = new JSONObject(JSONObject.Type.OBJECT);
        if (caster.gameObject.tag == "Player")
        {
            Hero main = (Hero)caster;
            main.Stop();

            GameObject go = messagePool.createObject();
            CharacterMessage characterMessage = go.GetComponent<CharacterMessage>();
            yield return StartCoroutine(PlayCastingAnimation(main.transform, characterMessage, main, Language.Get(CRITICAL_WOUND, "SKILL")));

            Hero[] alivePlayers = BattleManager.instance.getAlivePlayer();
            foreach (Hero player in alivePlayers)
            {
                StartCoroutine(AnimateCriticalWound(main, player, command));
                yield return new WaitForSeconds(0.1f);
            }
            main.Continue();
        }
        else
        {
            Enemy enemy = BattleManager.instance.enemy;
            int[] aliveList = enemy.getMemberAliveAllIndex();
            // Expects at least one living member, since aliveList[0] picks the visual caster.
            EnemyAnimator main = enemy.mobAnimators[aliveList[0]];
            yield return StartCoroutine(PlayCastingAnimation(null, null, enemy, null));
            for (int i = 0; i < aliveList.Length; i++)
            {
                StartCoroutine(AnimateCriticalWound(main, enemy.mobAnimators[aliveList[i]], command));
                yield return new WaitForSeconds(0.1f);
            }

            CharacterStatusProcess.AddStatus(enemy, 0, CRITICAL_WOUND);
        }
        yield return null;
    }

    /// <summary>
    /// Draws the effect one depth above the target's own sprite so it covers it. It is placed 30
    /// units left on heroes, or at the enemy body point from GetEnemyFxPosition, and stays visible
    /// for 1 s. Only heroes with hp above 0 get the status here; enemy targets are only animated.
    /// </summary>
    IEnumerator AnimateCriticalWound(MonoBehaviour caster, MonoBehaviour target, JSONObject command)
    {
        Transform fx = skillPool.FindChild("Critical Wound");
        UI2DSprite fxsprite = fx.GetComponent<UI2DSprite>();
        fxsprite.depth = 26;
        UI2DSpriteAnimation fxanim = fx.GetComponent<UI2DSpriteAnimation>();

        if (target.gameObject.tag == "Player")
        {
            fx.parent = ((Hero)target).heroAnim.fxTransform;
            fxsprite.depth = ((Hero)target).heroAnim.ui2d.depth + 1;
        }
        else
        {
            fx.parent = target.transform;
            fxsprite.depth = ((EnemyAnimator)target).UI2D.depth + 1;
        }

        yield return new WaitForEndOfFrame();

        if (target.gameObject.tag == "Player")
        {
            fx.localPosition = new Vector3(-30, 0, 1);
        }
        else
        {
            fx.localPosition = GetEnemyFxPosition((EnemyAnimator) target,Vector3.zero);
        }

        fx.localScale = Vector3.one;
        fx.gameObject.SetActive(true);

        if (target.gameObject.tag == "Player" && ((Hero)target).hp > 0)
        {
            CharacterStatusProcess.AddStatus((Hero)target, 0, CRITICAL_WOUND);
        }
        AudioController.Play("charge");
        yield return new WaitForSeconds(1);
        fx.gameObject.SetActive(false);
        fx.parent = skillPool;
    }

    /// <summary>
    /// Follows the same flow as Bash. A player cast also records the DEMON_BITE tutorial through
    /// SaveGameManager once the cast animation ends.
    /// </summary>
    IEnumerator DemonBite(Unit caster)
    {
        JSONObject command = new JSONObject(JSONObject.Type.OBJECT);
        if (caster.gameObject.tag == "Player")
        {
            Hero main = (Hero)caster;
            main.Stop();

            GameObject go = messagePool.createObject();
            CharacterMessage characterMessage = go.GetComponent<CharacterMessage>();
            yield return StartCoroutine(PlayCastingAnimation(main.transform, characterMessage, main, Language.Get(DEMON_BITE, "SKILL")));
            SaveGameManager.instance.SaveTutorial(DEMON_BITE);

            Enemy enemy = BattleManager.instance.enemy;
            StartCoroutine(AnimateDemonBite(main, enemy, command));

            yield return new WaitForSeconds(0.2f);
            main.Continue();
        }
        else
        {
            Enemy enemy = BattleManager.instance.enemy;

            yield return StartCoroutine(PlayCastingAnimation(null, null, enemy, null));
            Hero[] alivePlayers = BattleManager.instance.getAlivePlayer();
            StartCoroutine(AnimateDemonBite(enemy, alivePlayers[UnityEngine.Random.Range(0, alivePlayers.Length)], command));
        }
        yield return null;
    }

    /// <summary>
    /// Damage comes from SkillCalculator.Bleeding on the target alone, with a forced critical flag
    /// and a BLEEDING status. The target must be a Unit, because of the casts. The hit lands after
    /// one sprite cycle and only on a target still above 0 hp; the shake starts at the same moment
    /// and the attack sound follows.
    /// </summary>
    IEnumerator AnimateDemonBite(MonoBehaviour caster, MonoBehaviour target, JSONObject command)
    {
        int damage = 0;
        damage = SkillCalculator.Bleeding((Unit)target);
        command.AddField("dmg", damage);
        command.AddField("cri", true);
        command.AddField("status", "BLEEDING");

        Transform fx = skillPool.FindChild("Demon Bite");

        UI2DSpriteAnimation spriteAnim = fx.GetComponent<UI2DSpriteAnimation>();
        UI2DSprite sprite = fx.GetComponent<UI2DSprite>();

        Vector3 scale;

        if (target.gameObject.tag == "Player")
        {
            scale = new Vector3(2,2,1);
            fx.parent = ((Hero)target).heroAnim.fxTransform;
            
        }
        else
        {
            scale = new Vector3(5, 5, 1);
            fx.parent = target.transform;
        }

        yield return new WaitForEndOfFrame();

        sprite.depth = 20;
        fx.localPosition = new Vector3(0, 0, 1);
        fx.localScale = scale;
        fx.gameObject.SetActive(true);

        yield return new WaitForSeconds(1f / spriteAnim.framesPerSecond * spriteAnim.frames.Length);

        StartCoroutine(ShakeCameraAnimation(0.0f, 0.2f));
        if (target.gameObject.tag == "Player")
        {
            if (((Hero)target).hp > 0)
            {
                ((Hero)target).OnHit(command);
                BattleManager.instance.UpdateAllPlayerHpUI();
            }
        }
        else
        {
            if (((Enemy)target).hp > 0)
            {
                ((Enemy)target).OnHit(command);
                BattleManager.instance.UpdateEnemyHpUI();
            }
        }
        AudioController.Play("W_attack");
        yield return new WaitForSeconds(0.5f);
        fx.gameObject.SetActive(false);
        fx.parent = skillPool;

        yield return null;
    }

    /// <summary>
    /// A player cast hits the enemy once. An enemy cast hits every living hero, 0.1 s apart, giving
    /// each hero its own new command so one hero's dmg and cri fields are never written into
    /// another's.
    /// </summary>
    IEnumerator Dimension(Unit caster)
    {
        JSONObject command = new JSONObject(JSONObject.Type.OBJECT);
        if (caster.gameObject.tag == "Player")
        {
            Hero main = (Hero)caster;
            main.Stop();
            GameObject go = messagePool.createObject();
            CharacterMessage characterMessage = go.GetComponent<CharacterMessage>();
            yield return StartCoroutine(PlayCastingAnimation(main.transform, characterMessage, main, Language.Get(DIMENSION, "SKILL")));

            Enemy enemy = BattleManager.instance.enemy;
            StartCoroutine(AnimateDimension(main, enemy, command));

            yield return new WaitForSeconds(0.2f);
            main.Continue();
           
        }
        else
        {
            Enemy enemy = BattleManager.instance.enemy;
            Hero[] alivePlayers = BattleManager.instance.getAlivePlayer();

            yield return StartCoroutine(PlayCastingAnimation(null, null, enemy, null));
            foreach (Hero player in alivePlayers)
            {
                StartCoroutine(AnimateDimension(enemy, player, new JSONObject(JSONObject.Type.OBJECT)));
                yield return new WaitForSeconds(0.1f);
            }
        }
        yield return null;
    }

    /// <summary>
    /// The effect is half size on heroes and full size on the enemy. After Display starts the
    /// DimensionAnimation, five boom sounds play 0.1 s apart and the hit lands after them, about
    /// 0.5 s in. The copy then stays out until IsPlay turns false, so a long animation keeps it
    /// away from skillPool for that whole time.
    /// </summary>
    IEnumerator AnimateDimension(Unit caster, Unit target, JSONObject command)
    {
        int damage = 0;
        damage = SkillCalculator.Dimension(caster, target);
        command.AddField("dmg", damage);
        command.AddField("cri", true);

        Transform fx = skillPool.FindChild("Dimension");
        if (target.gameObject.tag == "Player")
        {
            fx.parent = ((Hero)target).heroAnim.fxTransform;
            fx.localScale = Vector3.one * 0.5f;
        }
        else
        {
            fx.parent = target.transform;
            fx.localScale = Vector3.one;
        }

        yield return new WaitForEndOfFrame();

        fx.localPosition = Vector3.zero;
        fx.gameObject.SetActive(true);

        yield return new WaitForEndOfFrame();
        DimensionAnimation dimensionAnimator = fx.GetComponent<DimensionAnimation>();
        dimensionAnimator.Display();
        StartCoroutine(ShakeCameraAnimation(0.1f, 1));

        for (int i = 0; i < 5; i++)
        {
            AudioController.Play("Boss_Boom1");
            yield return new WaitForSeconds(0.1f);
        }

        AudioController.Play("Boss_Boom2");

        // Hp is checked at impact, so a target that died during the booms is left alone.
        if (target.hp > 0)
        {
            if (target.gameObject.tag == "Player")
            {
                target.OnHit(command);
                BattleManager.instance.UpdateAllPlayerHpUI();
            }
            else
            {
                target.OnHit(command);
                BattleManager.instance.UpdateEnemyHpUI();
            }
        }

        while (dimensionAnimator.IsPlay)
        {
            yield return new WaitForEndOfFrame();
        }

        fx.gameObject.SetActive(false);
        fx.parent = skillPool;
    }

    /// <summary>
    /// An enemy cast strikes one randomly picked living hero after the charge-up, without waiting
    /// for AnimateFlare to finish.
    /// </summary>
    IEnumerator Flare(Unit caster)
    {
        JSONObject command = new JSONObject(JSONObject.Type.OBJECT);
        if (caster.gameObject.tag == "Player")
        {
        }
        else
        {
            Enemy enemy = BattleManager.instance.enemy;
            Hero[] alivePlayers = BattleManager.instance.getAlivePlayer();

            yield return StartCoroutine(PlayCastingAnimation(null, null, enemy, null));
            StartCoroutine(AnimateFlare(enemy, alivePlayers[UnityEngine.Random.Range(0, alivePlayers.Length)], command));
        }
        yield return null;
    }

    /// <summary>
    /// Damage is fixed at the start. The effect is moved under the fx transform only for
    /// Player-tagged targets; otherwise it stays under skillPool. The charge sound plays, then the
    /// hit lands 0.8 s later with the shake and the Flare sound. Only Player-tagged targets with hp
    /// above 0 receive OnHit, and the copy is returned 0.2 s after the hit.
    /// </summary>
    IEnumerator AnimateFlare(MonoBehaviour caster, MonoBehaviour target, JSONObject command)
    {
        int damage = 0;
        Vector3 scale = Vector3.one;
            damage = SkillCalculator.Flare((Unit)caster, (Unit)target);
        command.AddField("dmg", damage);
        command.AddField("cri", true);

        Transform fx = skillPool.FindChild(FLARE);
        if (target.gameObject.tag == "Player")
        {
            fx.parent = ((Hero)target).heroAnim.fxTransform;
        }
        fx.gameObject.SetActive(false);

        yield return new WaitForEndOfFrame();
        fx.localPosition = new Vector3(0, 0, 1);
        fx.localScale = scale;

        fx.gameObject.SetActive(true);
        
        AudioController.Play("charge");
        yield return new WaitForSeconds(0.8f);

        StartCoroutine(ShakeCameraAnimation(0.1f, 0.3f));
        AudioController.Play("Flare");
        if (target.gameObject.tag == "Player")
        {
            if (((Hero)target).hp > 0)
            {
                ((Hero)target).OnHit(command);
                BattleManager.instance.UpdateAllPlayerHpUI();
            }
        }

        yield return new WaitForSeconds(0.2f);
        fx.gameObject.SetActive(false);
        fx.parent = skillPool;

        yield return null;

    }

    /// <summary>
    /// The command starts with recoverHp 0 and is shared by every AnimateHeal started here. A hero
    /// caster heals each living hero 0.1 s apart. Each AnimateHeal writes its amount into the
    /// shared field and applies it one frame-end later, before the next one starts 0.1 s on, so
    /// each hero receives its own amount.
    /// </summary>
    IEnumerator Heal(Unit caster)
    {
        JSONObject command = new JSONObject(JSONObject.Type.OBJECT);
        command.AddField("recoverHp", 0);
        if (caster.gameObject.tag == "Player")
        {
            Hero main = (Hero)caster;
            main.Stop();
            GameObject go = messagePool.createObject();
            CharacterMessage characterMessage = go.GetComponent<CharacterMessage>();
            yield return StartCoroutine(PlayCastingAnimation(main.transform, characterMessage, main, Language.Get(HEAL, "SKILL")));

            Hero[] alivePlayers = BattleManager.instance.getAlivePlayer();
            foreach (Hero player in alivePlayers)
            {
                StartCoroutine(AnimateHeal(main, player, command));
                yield return new WaitForSeconds(0.1f);
            }
            main.Continue();
        }
        else
        {
            Enemy enemy = BattleManager.instance.enemy;
            int[] aliveList = enemy.getMemberAliveAllIndex();
            EnemyAnimator main = enemy.mobAnimators[aliveList[0]];
            yield return StartCoroutine(PlayCastingAnimation(null, null, enemy, null));
            for (int i = 0; i < aliveList.Length; i++)
            {
                // The enemy side keeps playing heal effects while its hp is above 0, or in any
                // case for the final boss identified by BattleConfig.FINAL_BOSS_ID.
                if (enemy.hp > 0 || enemy.mobId == BattleConfig.FINAL_BOSS_ID)
                {
                    StartCoroutine(AnimateHeal(main, enemy.mobAnimators[aliveList[i]], command));
                    yield return new WaitForSeconds(0.1f);
                }
            }
            yield return new WaitForSeconds(0.5f);
            if (enemy.hp > 0 || enemy.mobId == BattleConfig.FINAL_BOSS_ID)
            {
                // Enemy healing is applied once, 0.5 s after the last effect, using
                // SkillCalculator.Heal with the enemy as both caster and target. The AnimateHeal
                // calls for enemy targets only set recoverHp to 0 and never call Recovery.
                command["recoverHp"].n = SkillCalculator.Heal(enemy, enemy);
                enemy.Recovery(command);
            }
            // The enemy hp bar refreshes even when no healing was applied.
            BattleManager.instance.UpdateEnemyHpUI();
        }
        yield return null;
    }

    /// <summary>
    /// The amount is computed only for Player-tagged casters; otherwise recoverHp is written as 0.
    /// Recovery and the player hp UI update run only for Player-tagged targets still alive after
    /// the frame-end wait, and the effect stays visible for 1 s.
    /// </summary>
    IEnumerator AnimateHeal(MonoBehaviour caster, MonoBehaviour target, JSONObject command)
    {
        int reccoverHp = 0;
        if (caster.gameObject.tag == "Player")
        {
            reccoverHp = SkillCalculator.Heal((Unit)caster, (Unit)target);
        }
        command["recoverHp"].n = reccoverHp;

        Transform fx = skillPool.FindChild("Heal");
        UI2DSprite fxsprite = fx.GetComponent<UI2DSprite>();
        fxsprite.depth = 26;
        UI2DSpriteAnimation fxanim = fx.GetComponent<UI2DSpriteAnimation>();

        if (target.gameObject.tag == "Player")
        {
            fx.parent = ((Hero)target).heroAnim.fxTransform;
            fx.localPosition = Vector3.zero;
        }
        else
        {
            fx.parent = target.transform;
            fx.localPosition = GetEnemyFxPosition((EnemyAnimator)target, Vector3.zero);
        }

        yield return new WaitForEndOfFrame();

        fx.localScale = Vector3.one;
        fx.gameObject.SetActive(true);

        if (target.gameObject.tag == "Player" && ((Unit)target).hp > 0)
        {
            ((Unit)target).Recovery(command);
            BattleManager.instance.UpdateAllPlayerHpUI();
        }
        AudioController.Play("heal");
        yield return new WaitForSeconds(1);
        fx.gameObject.SetActive(false);
        fx.parent = skillPool;
    }

    /// <summary>
    /// Mirrors CriticalWound: effects play on every living member of the caster's side, 0.1 s
    /// apart. Living heroes get the SHIELD status inside AnimateShield, while the enemy gets it
    /// once after all its effects have started.
    /// </summary>
    IEnumerator Shield(Unit caster)
    {
        JSONObject command = new JSONObject(JSONObject.Type.OBJECT);
        if (caster.gameObject.tag == "Player")
        {
            Hero main = (Hero)caster;
            main.Stop();
            GameObject go = messagePool.createObject();
            CharacterMessage characterMessage = go.GetComponent<CharacterMessage>();
            yield return StartCoroutine(PlayCastingAnimation(main.transform, characterMessage, main, Language.Get(SHIELD, "SKILL")));

            Hero[] alivePlayers = BattleManager.instance.getAlivePlayer();
            foreach (Hero player in alivePlayers)
            {
                StartCoroutine(AnimateShield(main, player, command));
                yield return new WaitForSeconds(0.1f);
            }
            main.Continue();
        }
        else
        {
            Enemy enemy = BattleManager.instance.enemy;
            int[] aliveList = enemy.getMemberAliveAllIndex();
            EnemyAnimator main = enemy.mobAnimators[aliveList[0]];
            yield return StartCoroutine(PlayCastingAnimation(null, null, enemy, null));
            for (int i = 0; i < aliveList.Length; i++)
            {
                StartCoroutine(AnimateShield(main, enemy.mobAnimators[aliveList[i]], command));
                yield return new WaitForSeconds(0.1f);
            }
            CharacterStatusProcess.AddStatus(enemy, 0, SHIELD);
        }
        yield return null;
    }

    /// <summary>
    /// Sets the effect's depth one above the target sprite and places it as AnimateCriticalWound
    /// does: 30 units left on heroes, or at the enemy body point. Only heroes with hp above 0 get
    /// the status, and the copy goes back to skillPool after 1 s.
    /// </summary>
    IEnumerator AnimateShield(MonoBehaviour caster, MonoBehaviour target, JSONObject command)
    {
        EnemyAnimator enemy = null;
        Transform fx = skillPool.FindChild("Shield");
        UI2DSprite fxsprite = fx.GetComponent<UI2DSprite>();
        fxsprite.depth = 26;
        UI2DSpriteAnimation fxanim = fx.GetComponent<UI2DSpriteAnimation>();
        if (target.gameObject.tag == "Player")
        {
            Hero hero = (Hero)target;
            fx.parent = hero.heroAnim.fxTransform;
            fxsprite.depth = hero.heroAnim.ui2d.depth + 1;
        }
        else
        {
            enemy = (EnemyAnimator)target;
            fx.parent = enemy.transform;
            fxsprite.depth = enemy.UI2D.depth + 1;
        }

        yield return new WaitForEndOfFrame();

        if (target.gameObject.tag == "Player")
        {
            fx.localPosition = new Vector3(-30, 0, 1);
        }
        else
        {
            fx.localPosition = GetEnemyFxPosition(enemy, Vector3.zero);
        }

        fx.localRotation = Quaternion.Euler(0, 0, 0);
        fx.localScale = Vector3.one;
        fx.gameObject.SetActive(true);

        if (target.gameObject.tag == "Player")
        {
            Hero hero = (Hero)target;
            if (hero.hp > 0)
            {
                CharacterStatusProcess.AddStatus(hero, 0, SHIELD);
            }
        }
        
        AudioController.Play("shield");
        yield return new WaitForSeconds(1);
        fx.gameObject.SetActive(false);
        fx.parent = skillPool;
    }

    /// <summary>
    /// Pans cameraMain to target with iTween and tweens its orthographic size toward 0.6 over
    /// cameraAnimateTime, starting the cast animation halfway through. When the cast finishes, the
    /// camera snaps back to local origin with orthographic size 1. With isEnableZoom false it only
    /// runs PlayCastingAnimation. target must not be null when zooming.
    /// </summary>
    IEnumerator ZoomToTarget(Transform target, CharacterMessage targetMessage, Unit caster, string message, bool isEnableZoom)
    {        
        if (isEnableZoom)
        {
            tweenOrtho = cameraMain.GetComponent<TweenOrthoSize>();
            iTween.MoveTo(cameraMain.gameObject, iTween.Hash("x", target.position.x, "y", target.position.y, "time", cameraAnimateTime, "easetype", iTween.EaseType.linear));

            tweenOrtho.to = 0.6f;
            tweenOrtho.duration = cameraAnimateTime;
            tweenOrtho.enabled = true;
            yield return new WaitForSeconds(cameraAnimateTime / 2);
        }

        yield return StartCoroutine(PlayCastingAnimation(target, targetMessage, caster, message));

        if (isEnableZoom)
        {
            tweenOrtho.ResetToBeginning();
            tweenOrtho.enabled = false;
            cameraMain.transform.localPosition = Vector3.zero;
            cameraMain.orthographicSize = 1;
        }
    }

     /// <summary>
     /// Shows a charge particle on the caster and plays the charge sound. For Player-tagged
     /// casters, after the first 0.5 s it also plays Attack1 and shows message above the hero.
     /// Heroes are recognized by an exact runtime type of Hero; any other caster is cast to Enemy.
     /// </summary>
     IEnumerator PlayCastingAnimation(Transform target, CharacterMessage targetMessage, Unit caster, string message)
     {
         GameObject particle = chargeFxPool.createObject();
         if (caster.GetType() == typeof(Hero))
         {
             Hero hero = (Hero)caster;
             particle.transform.parent = hero.heroAnim.fxTransform;
             particle.transform.localPosition = Vector3.zero;
             particle.transform.localScale = Vector3.one;

         }
         else 
         {
             Enemy enemy = (Enemy)caster;
             // The enemy charge appears on one randomly chosen mob animator. The negated local
             // position of the particle's first child is passed as offset, so that child lands
             // vertically at the body point from GetEnemyFxPosition.
             int monIndex = enemy.randomIndexMobAnimator();
             EnemyAnimator eAnim = enemy.mobAnimators[monIndex];
             Vector3 offset = GetEnemyFxPosition(eAnim, particle.transform.GetChild(0).localPosition * -1);
             particle.transform.parent = eAnim.transform;
             particle.transform.localPosition = offset;
             particle.transform.localScale = Vector3.one;
         }

         yield return new WaitForEndOfFrame();
         particle.SetActive(true);
         AudioController.Play("charge");
         yield return new WaitForSeconds(0.5f);

         if (caster.gameObject.tag == "Player")
         {
             Hero heroCom = (Hero)caster;
             heroCom.heroAnim.PlayAnimation("Attack1");
             Transform messageParent = heroCom.heroAnim.messageTransform;
             // The first message already shown over the hero is removed before the new one
             // appears.
             if (messageParent.childCount > 0)
             {
                 messageParent.GetChild(0).GetComponent<CharacterMessage>().DestroySelf();
             }
             StartCoroutine(targetMessage.DisplayMessage(messageParent, Vector3.zero, message, 1.0f));
         }

         yield return new WaitForSeconds(0.3f);

         // The sound stops and the particle returns to chargeFxPool 0.3 s after the message, so a
         // cast takes roughly 0.8 s plus one frame.
         AudioController.Stop("charge");
         chargeFxPool.destroyObject(particle);
     }

    /// <summary>
    /// Shakes battlePanel and backgroundPanel together for duration seconds, after delay. If
    /// another shake is running, the time spent waiting comes off this one's duration, and if
    /// nothing is left the shake is dropped. For example, a 0.2 s shake that waits 0.3 s never
    /// plays, while a 3 s shake that waits 1 s plays for about 2 s. Afterward both panels snap back
    /// to x and y zero and keep their z.
    /// </summary>
    IEnumerator ShakeCameraAnimation(float delay, float duration)
    {
        yield return new WaitForSeconds(delay);

        while (isBattlePanelShaked)
        {
            yield return new WaitForEndOfFrame();
            duration -= Time.deltaTime;
        }

        if (duration <= 0)
        {
            yield break;
        }

        isBattlePanelShaked = true;
        Vector3 lastPosition = Vector3.zero;
        iTween.ShakePosition(battlePanel.gameObject, iTween.Hash("x", -0.1f, "y", 0.1f, "time", duration));
        iTween.ShakePosition(backgroundPanel.gameObject, iTween.Hash("x", 0.1f, "y", 0.1f, "time", duration));

        yield return new WaitForSeconds(duration);
        battlePanel.localPosition = new Vector3(lastPosition.x, lastPosition.y, battlePanel.localPosition.z);
        backgroundPanel.localPosition = new Vector3(lastPosition.x, lastPosition.y, backgroundPanel.localPosition.z);
        isBattlePanelShaked = false;
    }

    /// <summary>
    /// Returns a local offset whose y is the middle of the visible character sprite relative to the
    /// widget center, scaled by the widget height over
    /// BattleAnimationConfig.CHARACTER_SPRITE_HEIGHT, plus fxOffset.y. x and z stay 0, and
    /// fxOffset.x and z are ignored. Example: with a ratio of 1, texture rect height 200, rect
    /// offset y 10 and widget height 400, y = 1 × (100 + 10) − 200 = −90.
    /// </summary>
    public static Vector3 GetEnemyFxPosition(EnemyAnimator eAnim ,Vector3 fxOffset)
    {
        Vector3 result = Vector3.zero;
        float ratioHeight = eAnim.UI2D.height / BattleAnimationConfig.CHARACTER_SPRITE_HEIGHT;
        
		float charHeight = eAnim.UI2D.sprite2D.textureRect.height;
		
		if(charHeight <= 0)
		{
			charHeight = eAnim.UI2D.height/2; // if height has problem, assume half panel height
		}
        result.y = (ratioHeight * ((charHeight/ 2) + eAnim.UI2D.sprite2D.textureRectOffset.y) - (eAnim.UI2D.height / 2));
        result.y = result.y + fxOffset.y;
        return result;
    }

    /// <summary>
    /// The enemy is paused with Stop for the whole skill. Unlike the other skills, this coroutine
    /// waits for AnimateVanish to finish before calling Continue.
    /// </summary>
    IEnumerator Vanish(Unit caster)
    {
        JSONObject command = new JSONObject(JSONObject.Type.OBJECT);
        if (caster.gameObject.tag == "Player")
        {
        }
        else
        {
            Enemy enemy = BattleManager.instance.enemy;
            Hero[] alivePlayers = BattleManager.instance.getAlivePlayer();

            enemy.Stop();
            yield return StartCoroutine(PlayCastingAnimation(null, null, enemy, null));
            yield return StartCoroutine(AnimateVanish(enemy, command));
            enemy.Continue();
        }
        yield return null;
    }

    /// <summary>
    /// Uses a pooled group whose first child carries the scale and alpha tweens and whose second
    /// child plays a Spine animation named "animation". For an enemy caster, the group goes under a
    /// "Vanish FX" child of the first mob animator when one exists, otherwise under that animator
    /// itself.
    /// </summary>
    IEnumerator AnimateVanish(Unit caster, JSONObject command)
    {
        command.AddField("dmg", 0);
        command.AddField("cri", true);

        Hero[] alivePlayers = BattleManager.instance.getAlivePlayer();

        Transform fxGroup = skillPool.FindChild("Vanish");
        Transform fx = fxGroup.GetChild(0);
        SkeletonAnimation spineFx = fxGroup.GetChild(1).GetComponent<SkeletonAnimation>();
        if (caster.gameObject.tag == "Player")
        {
            fxGroup.parent = ((Hero)caster).heroAnim.fxTransform;
        }
        else
        {
            Transform character = ((Enemy)caster).mobAnimators[0].transform;
            Transform fxParent = character.FindChild("Vanish FX");
            fxGroup.parent = fxParent != null ? fxParent : character;
        }
        // Both tweens are rewound before the group is shown, so each cast starts from the tweens'
        // beginning state; they are played one frame-end after activation.
        fx.GetComponent<TweenScale>().ResetToBeginning();
        fx.GetComponent<TweenAlpha>().ResetToBeginning();
        yield return new WaitForEndOfFrame();

        fxGroup.localPosition = Vector3.zero;
        fxGroup.localScale = Vector3.one;
        fxGroup.gameObject.SetActive(true);
        spineFx.AnimationName = "animation";
        spineFx.gameObject.SetActive(true);

        yield return new WaitForEndOfFrame();
        fx.GetComponent<TweenScale>().PlayForward();
        fx.GetComponent<TweenAlpha>().PlayForward();
        AudioController.Play("sf_Bonus");
        StartCoroutine(ShakeCameraAnimation(0.05f, 3f));

        // Damage lands 0.6 s before the scale tween ends; with a 2 s tween that is 1.4 s in. The
        // list of living heroes was taken at the start, so each one is rechecked for hp above 0
        // and gets its own damage written into dmg with SetField before OnHit.
        yield return new WaitForSeconds(fx.GetComponent<TweenScale>().duration - 0.6f);
        AudioController.Play("Boss_Boom2");
        foreach (Hero target in alivePlayers)
        {
            if (target.hp > 0)
            {
                int damage = SkillCalculator.Vanish(caster, target);
                command.SetField("dmg", damage);
                if (target.gameObject.tag == "Player")
                {
                    target.OnHit(command);
                    BattleManager.instance.UpdateAllPlayerHpUI();
                }
                else
                {
                    target.OnHit(command);
                    BattleManager.instance.UpdateEnemyHpUI();
                }
            }
        }

        // The group is hidden after a further full alpha-tween duration, and the Spine animation
        // name is cleared before the group goes back to skillPool.
        yield return new WaitForSeconds(fx.GetComponent<TweenAlpha>().duration);
        fxGroup.gameObject.SetActive(false);
        spineFx.AnimationName = null;
        fxGroup.parent = skillPool;
    }

    /// <summary>
    /// Clears the static instance only when it still refers to this object, so a newer manager
    /// registered in Awake is kept. It then asks Unity to unload assets that are no longer
    /// referenced.
    /// </summary>
    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
            Resources.UnloadUnusedAssets();
        }
    }
}
