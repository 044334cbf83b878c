/*
 * Abstract base for battle units, holding stats, status effects and the attack, hit, death and
 * recovery hooks that derived classes implement. hp, power and criticalChance are stored as
 * serialized strings, parsed on every read and clamped on every write. Stop and Continue toggle
 * isActive, which SkillBtn checks before a skill may fire.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class Unit : BaseMonoBehaviour
{
    public enum AttackType
    {
        MELEE = 0,
        RANGE = 1,
        MAGIC = 2
    }

    #region Accessors

    public int hp
    {
        get
        {
            return int.Parse(hpPrivate);
        }
        set
        {
            // An hpMax of zero or less means no upper limit. With hpMax 100, setting 130 stores
            // 100 and setting -5 stores 0.
            var maximum = hpMax <= 0 ? int.MaxValue : hpMax;
            hpPrivate = Mathf.Clamp(value, 0, maximum).ToString();
        }
    }

    public int power
    {
        get
        {
            // int.Parse throws if the stored string is not a whole number.
            return int.Parse(powerPrivate);
        }
        set
        {
            // Negative values are stored as 0.
            powerPrivate = Mathf.Clamp(value, 0, int.MaxValue).ToString();
        }
    }

    public int criticalChance
    {
        get
        {
            return int.Parse(criticalChancePrivate);
        }
        set
        {
            criticalChancePrivate = Mathf.Clamp(value, 0, int.MaxValue).ToString();
        }
    }

    public bool IsActive
    {
        get
        {
            return isActive;
        }
    }

    public bool IsDead
    {
        get
        {
            return isDead;
        }
    }
    #endregion

    #region Private Fields

    [SerializeField]
    private string hpPrivate = "0";
    [SerializeField]
    private string powerPrivate = "0";
    [SerializeField]
    private string criticalChancePrivate = "0";

    #endregion

    #region Status Effects

    [SerializeField]
    public List<Status> statusEffect = new List<Status>();

    #endregion

    #region Character Fields

    private string levelPrivate;
    public int level; //level of character
    public int hpMax;
    public int hpBonus;
    public int powerBonus;
    public int atkMin;
    public int atkMax;
    public float atkSpeed;
    public float atkSpeedBonus;
    public int criticalChanceBonus;
    public int criticalDamage;
    public int criticalDamageBonus;
    public int[] activeSkillIds; //id refers to skill that this character has
    public string[] activeSkillList; //codename of character skill
    public float[] activeSkillCD; //cooldown time of character skill
    public int[] activeSkillMpCosts;
    public AttackType attackType;
    public StatusDisplay statusDisplay;
    public bool isActive;
    /// <summary>
    /// Only this class and derived classes can set this field; IsDead exposes it for reading.
    /// </summary>
    protected bool isDead;

    #endregion

    #region Public Methods

    /// <summary>
    /// Replaces each stat with a value computed from its current contents plus its bonus. power is
    /// updated before the attack range and critical chance, so those use the total power.
    /// </summary>
    protected void CalculateGeneralStat()
    {
        hpMax = UnitUtils.CalculateTotalHp(hpMax, hpBonus);
        power = UnitUtils.CalculateTotalPower(power, powerBonus);

        var mainAtk = UnitUtils.CalculateMainAtk(power);
        atkMin = UnitUtils.CalculateMinAtk(mainAtk);
        atkMax = UnitUtils.CalculateMax(mainAtk);
        atkSpeed = UnitUtils.CalculateASPD(level, atkSpeed + atkSpeedBonus);
        criticalChance = UnitUtils.CalculateCriticalChance(power, criticalChance + criticalChanceBonus);
        criticalDamage = UnitUtils.CalculateCriticalDamage(criticalDamage + criticalDamageBonus);
    }

    public virtual void Stop()
    {
        isActive = false;
    }

    public virtual void Continue()
    {
        isActive = true;
    }

    public abstract void Attack(JSONObject cmd); //attack command

    public abstract void OnHit(JSONObject cmd); //on attacked command

    public abstract void OnDie(JSONObject cmd); //on dead command

    public abstract void Recovery(JSONObject cmd); //on recovery command

    #endregion
}
