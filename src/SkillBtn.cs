/*
 * Battle UI button for one hero skill. A click that passes the usability checks spends MP, starts
 * the cooldown and asks SkillManager to fire the skill. A refused click plays an error sound and
 * shakes the button. Update counts the cooldown down, brightening the icon from black and showing
 * the seconds left.
 */
using System.Collections;
using UnityEngine;

public class SkillBtn : MonoBehaviour
{
    public Hero owner;
    public string codeName;
    public UISprite skillIcon;
    public UILabel coolDownText;
    public UILabel mpCostLabel;
    public float coolDown = 60f;
    public int mpCost = 10;

    [SerializeField] private float cooldownCounter;
    private bool isAnimated;

    public void Initial()
    {
        cooldownCounter = 0;
        this.coolDownText.gameObject.SetActive(false);
    }

    public void OnClick()
    {
        AudioController.Play("click");
        if (IsUsable())
        {
            //Set cooldown
            this.skillIcon.color = new Color(0, 0, 0, 1);
            // coolDown is in seconds, and Update counts this value down using Time.deltaTime.
            cooldownCounter = coolDown;
            coolDownText.text = ((int)cooldownCounter).ToString();
            coolDownText.gameObject.SetActive(true);
            BattleManager.instance.mpManager.MP -= mpCost;

            //fire skill
            SkillManager.instance.ActivateSkill(owner, codeName);
        }
        else
        {
            AudioController.Play("W_click");
            StartCoroutine(ShakeSelf());
        }
    }

    public void OnHeroDie()
    {
        this.skillIcon.color = new Color(0, 0, 0, 1);
        this.coolDownText.gameObject.SetActive(false);
        cooldownCounter = 0;
    }

    public void OnHeroRevive()
    {
        this.skillIcon.color = new Color(1f, 1f, 1f, 1f);
    }

    private bool IsUsable()
    {
        // Every check must hold: no cooldown left, owner alive and active, enough MP, battle not
        // busy, and normal attacks not blocked by a status.
        return
            cooldownCounter <= 0
            && owner.hp > 0
            && BattleManager.instance.mpManager.MP >= mpCost
            && !BattleManager.instance.busy
            && owner.isActive
            && !CharacterStatusProcess.IsBlockNormalAttack(owner);
    }

    private IEnumerator ShakeSelf()
    {
        // A refused click during a running shake is ignored, so shakes never stack.
        if (isAnimated)
            yield break;

        isAnimated = true;
        var lastPosition = transform.position;
        iTween.ShakePosition(this.gameObject, iTween.Hash("x", -0.05f, "y", 0.05f, "time", 0.1f));
        // Waits just past the 0.1 s shake, then puts the button back where it started.
        yield return new WaitForSeconds(0.11f);
        transform.position = lastPosition;
        isAnimated = false;
    }

    private void Update()
    {
        // The cooldown pauses while the battle is busy.
        if (!BattleManager.instance.busy)
        {
            if (cooldownCounter > 0)
            {
                // Brightness is the elapsed fraction of the cooldown: with coolDown 60 and 45 s
                // left, it is 0.25.
                float brightness = (coolDown - cooldownCounter) / coolDown;
                this.skillIcon.color = new Color(brightness, brightness, brightness, 1);

                cooldownCounter -= Time.deltaTime;
                this.coolDownText.text = Mathf.Ceil(cooldownCounter).ToString();
            }
            else if (cooldownCounter < 0)
            {
                cooldownCounter = 0;
                this.coolDownText.gameObject.SetActive(false);
            }
        }
    }
}
