/*
 * Integer stat formulas and an attack roll. Integer division truncates at each step.
 * GenerateAttackCommand rolls damage between a unit's attack bounds and rolls for a critical,
 * adding any CRITICAL_WOUND bonuses to chance and damage. It returns the result as a JSON object
 * with "dmg" and "cri" fields.
 */
using UnityEngine;

public class UnitUtils 
{
    public static int CalculateMainAtk(int power)
    {
        // Evaluated as (power / 5) * power + power: power 12 gives 2 * 12 + 12 = 36, and any power
        // below 5 returns itself.
        return power + (power / 5 * power);
    }

    public static int CalculateMinAtk(int mainAtk)
    {
        // Multiplying before dividing keeps precision: 36 gives 3240 / 100 = 32.
        return mainAtk * 90 / 100;
    }

    public static int CalculateMax(int mainAtk)
    {
        // 36 gives 3960 / 100 = 39.
        return mainAtk * 110 / 100;
    }
    public static float CalculateASPD(int currentLevel,float inAtkSpeedBonus)
    {
        // Each level adds 0.01, so level 50 adds 0.5 to the bonus.
        return inAtkSpeedBonus + (currentLevel / 100f);
    }

    public static int CalculateCriticalDamage(int inCriticalDamageBonus)
    {
        // A percentage, with 130 as the base multiplier.
        return 130 + inCriticalDamageBonus;
    }

    public static int CalculateCriticalChance(int power, int inCriticalChanceBonus)
    {
        // One point per 50 power, truncated: 120 power gives 2.
        return power / 50 + inCriticalChanceBonus;
    }

    public static int CalculateTotalPower(int currentPower, int powerBonus)
    {
        return currentPower + powerBonus;
    }

    public static int CalculateTotalHp(int hp, int hpBonus)
    {
        return hp + hpBonus;
    }

    public static JSONObject GenerateAttackCommand(Unit self, Unit opponent)
    {
        
        int dmg = 0;
        int addCritical = 0;
        int addCriticalDamage = 0;
        bool isCri = false;
        try
        {
            if (CharacterStatusProcess.HasStatus(self, "CRITICAL_WOUND"))
            {
                SkillCalculator.CriticalWound(out addCritical, out addCriticalDamage);
            }


            // Integer Random.Range excludes its upper bound, so damage runs from atkMin to atkMax
            // - 1.
            dmg = Random.Range(self.atkMin, self.atkMax);


            int critical = Random.Range(0, 100);
            // The roll is 0 to 99 and the check is <, so a chance of 0 never crits and 100 always does.
            isCri = critical < self.criticalChance + addCritical;
            if (isCri)
            {
                // A percentage multiplier: 100 damage at 130 becomes 130.
                dmg = dmg * (self.criticalDamage + addCriticalDamage) / 100;
            }
        }
        catch
        {
            //Just in case doesn't have unit
        }

        // If anything above threw, dmg and isCri keep the values set before the throw, such as 0
        // and false for a missing unit.
        JSONObject cmd = new JSONObject(JSONObject.Type.OBJECT);
        cmd.AddField("dmg", dmg);
        cmd.AddField("cri", isCri);
        return cmd;
    }
}
