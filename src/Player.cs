using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The party's controller: a tap (or the auto attacker) makes every hero who can attack strike
/// the enemy. Who can attack is worked out in RefreshStatus, which the battle calls whenever a
/// hero dies or a status comes or goes.
/// </summary>
public class Player : BaseMonoBehaviour
{
    private List<Hero> attackers = new List<Hero>();

    /// <summary>
    /// Living heroes who are not stunned can attack; fallen ones are greyed out.
    /// </summary>
    public void RefreshStatus()
    {
        attackers.Clear();
        foreach (Hero hero in BattleManager.instance.players)
        {
            if (hero.IsDead)
            {
                hero.ShowDead();
            }
            else if (!CharacterStatusProcess.IsBlockNormalAttack(hero))
            {
                attackers.Add(hero);
            }
        }
    }

    /// <summary>
    /// Heroes stopped for the moment (casting a skill, the final boss's ending) skip this tap.
    /// </summary>
    public void Attack()
    {
        foreach (Hero hero in attackers)
        {
            if (hero.isActive)
            {
                hero.Attack(null);
            }
        }
    }
}
