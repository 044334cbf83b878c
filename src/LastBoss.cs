/*
 * An Enemy whose defeat runs a scripted ending instead of the normal death: it heals, vanishes and
 * resets while heroes and auto attack are kept stopped. LoadStatFromDB also prepares the HEAL and
 * VANISH FX pools that this ending uses.
 */
using System.Collections;
using UnityEngine;
public class LastBoss : Enemy
{
    private bool isFinalCast;

    public override void LoadStatFromDB()
    {
        base.LoadStatFromDB();
        InitHealSkill();
    }

    void InitHealSkill()
    {
        string fxSprite;
        string poolName;
        SkillManager.GetSpriteNameAndPoolNameByCodename("HEAL", out fxSprite, out poolName);
        SkillManager.instance.CreateFxPool(poolName);
        SkillManager.GetSpriteNameAndPoolNameByCodename("VANISH", out fxSprite, out poolName);
        SkillManager.instance.CreateFxPool(poolName);
    }

    public override void UpdateProcess()
    {
        if (isActive)
        {
            // At zero hp this calls BroadcastDie, which here goes to OnDie. Members are not forced
            // into death animations, and there is no die countdown.
            if (this.hp == 0)
            {
                this.BroadcastDie();
                return;
            }

            float deltaTime = Time.deltaTime;
            CharacterStatusProcess.ProceedStatus(this, deltaTime);
            if (CharacterStatusProcess.IsBlockNormalAttack(this))
            {
                return;
            }

            ProcessNormalAttack(deltaTime);
            ProcessSkill(deltaTime);
        }
    }


    public override void OnDie(JSONObject cmd)
    {
        // isFinalCast keeps the sequence from starting twice, and the quit dialog stays hidden
        // throughout it.
        if (isFinalCast == false)
        {
            isFinalCast = true;
            isActive = false;
            isDead = true;

            BattleManager.instance.battleUIManager.QuitDialogGo.SetActive(false);
            StopPlayer();
            StartCoroutine(ProcessLastSkill());
        }
    }

    IEnumerator ProcessLastSkill()
    {
        // StopPlayer is repeated between steps so heroes and auto attack stay stopped across the
        // whole sequence. Only the first member animates.
        StopPlayer();
        yield return new WaitForSeconds(0.5f);
        StopPlayer();
        SkillManager.instance.ActivateSkill(this, "HEAL");
        yield return new WaitForSeconds(0.5f);
        yield return StartCoroutine(mobAnimators[0].waitForIdle());
        StopPlayer();
        mobAnimators[0].AnimateImmediately("Vanish");
        yield return new WaitForSeconds(0.5f);
        SkillManager.instance.ActivateSkill(this, "VANISH");
        yield return new WaitForSeconds(1.0f);
        StopPlayer();
        mobAnimators[0].AnimateImmediately("Reset");
        yield return new WaitForSeconds(4.0f);
        StopPlayer();
        isActive = false;
    }

    public override void BroadcastDie()
    {
        OnDie(null);
    }

    void StopPlayer()
    {
        BattleManager.instance.SetActiveAllPlayer(false);
        BattleManager.instance.autoAttacker.active = false;
    }
}
