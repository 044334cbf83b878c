using UnityEngine;

/// <summary>
/// Static damage and heal formulas for skills; integer division truncates every percentage.
/// </summary>
public class SkillCalculator
{
    //ForceHeal
    public static int Heal(Unit caster, Unit target)
    {
        int healValue;

        //base 10% from total hp
        healValue = (target.hpMax * 10) / 100;
        //add 10 points at a time
        healValue += caster.power * 10;

        return healValue;
    }

    public static int Bash(Unit caster, Unit target)
    {
        //base damage is normal attack
        var atkCmd = UnitUtils.GenerateAttackCommand(caster, target);
        // Starts from a normal attack roll, so the result varies from call to call.
        var dmg = (int)atkCmd["dmg"].n;
        //add 60 points at a time
        dmg += caster.power * 60;

        if (target.gameObject.tag == "Player")
            dmg = dmg / 10; // divide by ten to preserve DPS

        return dmg;
    }

    public static int Dimension(Unit caster, Unit target)
    {
        //take 3% from target's hp
        int damage = (target.hpMax * 3) / 100;
        //if you have more power, take more damage
        damage += target.power * 15;

        // Player targets take half, rounded down.
        if (target.gameObject.tag == "Player") damage = damage / 2;

        return damage;
    }

    public static int Bleeding(Unit target)
    {
        int dmgPerTurn;

        // The per-turn damage is scaled by the target's own power, far less against player
        // targets.
        if (target.gameObject.tag == "Player")
        {
            dmgPerTurn = target.power * 6;
        }
        else
        {
            dmgPerTurn = target.power * 100;
        }

        return dmgPerTurn;
    }

    public static int Shield(int receivedDamage)
    {
        //reduce damage received by 50%
        return receivedDamage / 2;
    }

    public static void CriticalWound(out int criticalChance, out int criticalDamageBonus)
    {
        //increase next turn caster's critical chance by 20%.
        criticalChance = 20;
        //increase critical damage by 40%.
        criticalDamageBonus = 40;
    }

    public static int Vanish(Unit caster, Unit target)
    {
        int damage = 0;

        if (target.gameObject.tag == "Player")
        {
            // The cast to Enemy means the caster must be an Enemy whenever the target is tagged
            // Player.
            if (((Enemy)caster).mobId == BattleConfig.FINAL_BOSS_ID)
            {
                damage = 99999;
            }
            else
            {
                // Half the target's current hp, rounded down, so an hp of 1 takes 0.
                damage = target.hp / 2;
            }
        }

        return damage;
    }

    public static int Flare(Unit caster, Unit target)
    {
        int damage = 0;

        // Only player targets take damage here; any other target gets 0.
        if (target.gameObject.tag == "Player")
        {
            //-damage per hit is reduced by target's Power multiply by attack speed
            damage = (int)(Random.Range(caster.atkMin, caster.atkMax) * ((float)caster.power / target.power) * caster.atkSpeed);
        }

        return damage;
    }
}
