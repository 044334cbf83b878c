/*
 * A click on this object starts a player attack through BattleManager, passing true.
 */
using UnityEngine;

public class TabManager : MonoBehaviour
{
    public SkillBtn[] SkillButtons;

    private void OnClick()
    {
        BattleManager.instance.PlayerAttack(true);
    }
}
