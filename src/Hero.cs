using System.Collections;
using UnityEngine;

/// <summary>
/// A party member in battle, built from its saved character data. Heroes attack on the player's
/// taps (see Player), take hits from the enemy and its skills, and cast their one skill through
/// their SkillBtn.
/// </summary>
public class Hero : Unit
{
    public HeroAnimator heroAnim;
    public int partyPosition; // slot in the saved party (0 = "P1"); empty slots are skipped in players
    public int characterId;
    public SkillBtn skillBtn;

    private const string PLAYER_TAG = "Player";

    /// <summary>
    /// Order matters: the stats are worked out first, so the saved hp is clamped to the total max hp
    /// (hp_max plus the equipment's bonus_hp).
    /// </summary>
    public void Initial(JSONObject data)
    {
        // Skills, statuses and damage formulas tell heroes from enemies by this tag.
        tag = PLAYER_TAG;
        heroAnim = GetComponentInChildren<HeroAnimator>();

        characterId = (int)data["character_id"].n;
        System.Enum.TryParse(data["attack_type"].str, true, out attackType);
        level = (int)data["level"].n;
        hpMax = (int)data["hp_max"].n;
        hpBonus = (int)data["bonus_hp"].n;
        power = (int)data["power"].n;
        powerBonus = (int)data["bonus_power"].n;
        atkSpeed = data["speed"].n;
        atkSpeedBonus = data["bonus_speed"].n;
        // The saved critical_chance is already power / 50, which CalculateGeneralStat adds itself.
        criticalChance = 0;
        criticalChanceBonus = (int)data["bonus_critical_chance"].n;
        criticalDamage = (int)data["critical_damage"].n;
        criticalDamageBonus = (int)data["bonus_critical_damage"].n;
        CalculateGeneralStat();

        hp = (int)data["hp"].n;
        isDead = hp <= 0;
        isActive = !isDead;

        AssignSkill(data);

        // An equipment passive (e.g. LUCKY_STAR) is a status that never runs out.
        string passive = data["bonus_passive_codename"].str;
        if (!string.IsNullOrEmpty(passive))
        {
            statusEffect.Add(new Status(passive));
        }
    }

    /// <summary>
    /// Heroes carry one skill; codename and cooldown come from the save, the mp cost from db_skill.
    /// </summary>
    private void AssignSkill(JSONObject data)
    {
        int skillId = (int)data["skill_id"].n;
        Hashtable skillInfo = SaveGameManager.instance.characterList.GetSkillInfo(skillId);

        activeSkillIds = new int[] { skillId };
        activeSkillList = new string[] { data["skill_codename"].str };
        activeSkillCD = new float[] { data["skill_cooldown"].n };
        activeSkillMpCosts = new int[] { System.Convert.ToInt32(skillInfo["mp_cost"]) };
    }

    /// <summary>
    /// Hits one living member of the enemy group; the member index travels in the command as the
    /// string "indexEnemy", and DisplayPlayerAttack shows the hit fx and lands the damage.
    /// </summary>
    public override void Attack(JSONObject cmd)
    {
        Enemy enemy = BattleManager.instance.enemy;
        JSONObject command = UnitUtils.GenerateAttackCommand(this, enemy);
        command.AddField("indexEnemy", enemy.randomIndexMobAnimator().ToString());

        heroAnim.PlayAnimation(HeroAnimator.HeroAnimationState.ATTACK_STATE);
        BattleUIManager ui = BattleManager.instance.battleUIManager;
        ui.StartCoroutine(ui.DisplayPlayerAttack(enemy, command));
    }

    /// <summary>
    /// A shield halves the damage. The command's status (STUN, BLEEDING...) only sticks to a hero
    /// who survives the hit.
    /// </summary>
    public override void OnHit(JSONObject cmd)
    {
        if (isDead)
        {
            return;
        }

        int dmg = (int)cmd["dmg"].n;
        if (CharacterStatusProcess.HasStatus(this, Status.Kind.SHIELD))
        {
            dmg = SkillCalculator.Shield(dmg);
        }
        hp -= dmg;

        BattleManager.instance.DisplayDmg(heroAnim.transform, dmg, cmd);
        UpdateHpUI();

        if (hp <= 0)
        {
            OnDie(cmd);
            return;
        }
        heroAnim.PlayAnimation(HeroAnimator.HeroAnimationState.HIT_STATE);
        if (cmd.HasField("status"))
        {
            CharacterStatusProcess.AddStatus(this, 0, cmd["status"].str);
        }
    }

    public override void Recovery(JSONObject cmd)
    {
        if (isDead)
        {
            return;
        }

        int recoverHp = (int)cmd["recoverHp"].n;
        hp += recoverHp;
        BattleManager.instance.DisplayDmg(heroAnim.transform, recoverHp, cmd);
        UpdateHpUI();
    }

    /// <summary>
    /// Runs once; the battle then checks whether every hero is down.
    /// </summary>
    public override void OnDie(JSONObject cmd)
    {
        if (isDead)
        {
            return;
        }

        isDead = true;
        isActive = false;
        hp = 0;
        heroAnim.PlayAnimation(HeroAnimator.HeroAnimationState.DIE_STATE);
        ShowDead();
        AudioController.Play(EnemyAnimator.EnemySound.DEAD_FX);
        BattleManager.instance.AfterPlayerDie();
    }

    /// <summary>
    /// Greys out the hero and its skill button; also used for a hero who starts the battle at 0 hp.
    /// </summary>
    public void ShowDead()
    {
        heroAnim.SetDeadColor();
        if (skillBtn != null)
        {
            skillBtn.OnHeroDie();
        }
    }

    /// <summary>
    /// A fallen hero stays inactive when the battle resumes.
    /// </summary>
    public override void Continue()
    {
        if (!isDead)
        {
            base.Continue();
        }
    }

    /// <summary>
    /// Statuses count down (and bleed) while the hero lives, also while it is busy casting.
    /// </summary>
    public override void UpdateProcess()
    {
        if (!isDead)
        {
            CharacterStatusProcess.ProceedStatus(this, Time.deltaTime);
        }
    }

    private void UpdateHpUI()
    {
        int index = System.Array.IndexOf(BattleManager.instance.players, this);
        if (index >= 0)
        {
            BattleManager.instance.UpdatePlayerHpUI(index);
        }
    }
}
