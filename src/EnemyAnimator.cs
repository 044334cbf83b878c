/*
 * Drives one member sprite of an Enemy group: its hit, attack, death and recovery animations, tint
 * and draw depth. Awake finds the parent Enemy, and Initial, called from Enemy.Initial, records
 * the starting tint, depth and local position that later effects return to. Attacks are coroutines
 * that move the sprite to a hero, play optional FX, apply the hit and move back, with isBusy
 * allowing one attack at a time. Death fires the Die trigger, fades the sprite red and pays out
 * coin drops once.
 */
using System;
using System.Collections;
using UnityEngine;
[RequireComponent(typeof(Animator), typeof(AnimatedColor), typeof(UI2DSprite))]
public class EnemyAnimator : MonoBehaviour
{
    public GameObject attackFX;
    public float speed;
    public bool dead;
    private Enemy enemyComponent;
    private Color normalColor;
    private UI2DSprite ui2d;
    private Animator animator;
    private Transform ownerTransform;
    private int startDepth;
    private AnimatedColor animColor;
    [SerializeField]
    private Vector3 startLocalPosition;
    /// <summary>
    /// Set for the whole attack coroutine. Queued attacks wait on it, and hit shakes are skipped
    /// while it is set.
    /// </summary>
    private bool isBusy;
    private bool isShake;
    /// <summary>
    /// Ensures a member pays out its drops at most once.
    /// </summary>
    private bool isDropItem;
    private Color damageColor = Color.red;
    /// <summary>
    /// World-space offset added to the target hero's position to place the attacking sprite.
    /// </summary>
    public Vector3 attackOffset = new Vector3(-0.25f, 0f, -0.2f);
    public Color displayColor = Color.white;
    
    public class EnemyAnimationState
    {
        public const string HIT_STATE = "Hit";
        public const string DIE_STATE = "Die";
        public const string RESET_STATE = "Reset";
        public const string IDLE_STATE = "idle";
        public const string ATTACK_STATE = "Attack";
        public const string VANISH = "Vanish";

    }

    public class EnemySound
    {
        public const string MOVE_FX = "sf_Move";
        public const string DEAD_FX = "dead";
        public const string HIT_FX = "sf_Hit";

    }

    public UI2DSprite UI2D
    {
        get
        {
            return this.ui2d;
        }
    }

    public void Awake()
    {
        // The Enemy component must sit on this member's direct parent.
        enemyComponent = transform.parent.GetComponent<Enemy>();
        animColor = GetComponent<AnimatedColor>();
        animator = GetComponent<Animator>();
        ui2d = GetComponent<UI2DSprite>();
    }

    public void Initial()
    {
        tag = "AnimEnemy";
        ownerTransform = transform;
        // These values are restored after hit flashes, shakes and attacks, so Initial must run
        // before any of those.
        normalColor = animColor.color;
        startDepth = this.ui2d.depth;
        startLocalPosition = transform.localPosition;
    }

    public void SetAnimSpeed()
    {
        
        // Animator speed follows atkSpeed only for members that have an attackFX object.
        if (attackFX != null)
        {
            this.animator.speed = speed;
        }
    }

    public void SetDepth(int depth)
    {
        // Sets both the current depth and the restore depth, so attacks that raise the depth come
        // back to this value.
        ui2d.depth = depth;
        startDepth = depth;
    }

    public void ForceDie()
    {
        StartCoroutine(animateDie());
    }


    public IEnumerator animateDie()
    {
        animColor.enabled = false;
        // Waits for idle so the death does not cut into an attack or hit animation. It then
        // rechecks, because another call may have killed the member meanwhile.
        yield return waitForIdle();

        if (gameObject.activeSelf == false || dead == true)
        {
            yield break;
        }

        animColor.enabled = false;
        AudioController.Play("dead");
        dead = true;
        animator.SetTrigger("Die");

        StartCoroutine(AnimateDeadColor());
        // The extra frame lets the Die trigger take effect before the second wait for idle, so the
        // payout follows the death animation.
        yield return  new WaitForEndOfFrame();

        yield return waitForIdle();
        StartCoroutine(animateDropItem());
       
    }

    IEnumerator AnimateDeadColor()
    {
        float alpha = 1.0f;
        while(alpha > 0)
        {
            displayColor = Color.red;
            displayColor.a = alpha;
            // Alpha falls by a quarter per second, so the red fade lasts about four seconds;
            // LateUpdate applies each frame's value.
            alpha -= Time.deltaTime / 4.0f;
            yield return new WaitForEndOfFrame();
        }
    }

    public IEnumerator animateDropItem()
    {
        if (isDropItem)
        {
            yield break;
        }
        isDropItem = true;

        JSONObject dropList = enemyComponent.dropItemList();
        int marginal = 0;
        // Each coin type pays with a 50 percent chance, since Range(0, 2) returns 0 or 1. The
        // amount is added to the saved resource, and the matching currency label animates from
        // this member.
        if (dropList.HasField("meleeCoin") & UnityEngine.Random.Range(0,2) < 1)
        {
            marginal = (int)dropList["meleeCoin"].n;
            SaveGameManager.instance.meleeResource.Value += marginal;
          
            StartCoroutine(BattleManager.instance.battleUIManager.currencyLabel[CurrencyUnit.MELEE_COIN_UI].AnimationPrcocess(this, marginal));
        }
        if (dropList.HasField("rangeCoin") & UnityEngine.Random.Range(0, 2) < 1)
        {
            marginal = (int)dropList["rangeCoin"].n;
            SaveGameManager.instance.rangeResource.Value += marginal;
            StartCoroutine(BattleManager.instance.battleUIManager.currencyLabel[CurrencyUnit.RANGE_COIN_UI].AnimationPrcocess(this, marginal));
        }
        if (dropList.HasField("magicCoin") & UnityEngine.Random.Range(0, 2) < 1)
        {
            marginal = (int)dropList["magicCoin"].n;
            SaveGameManager.instance.magicResource.Value += marginal;
            StartCoroutine(BattleManager.instance.battleUIManager.currencyLabel[CurrencyUnit.MAGIC_COIN_UI].AnimationPrcocess(this, marginal));
        }
       
    }
    public IEnumerator waitForIdle()
    {
        // Polls layer 0 once per frame until its current state is named idle.
        while (!animator.GetCurrentAnimatorStateInfo(0).IsName("idle"))
        {
            yield return null;
        }
    }

    public IEnumerator animateAttack(Hero target,  Enemy mob, JSONObject command)
    {
        // The checks run after the wait, so a blocking status, the enemy's death or the hero's
        // death during the queue cancels the attack.
        while (isBusy)
        {
            yield return new WaitForEndOfFrame();
        }

        if (CharacterStatusProcess.IsBlockNormalAttack(mob))
        {
            yield break;
        }
        if (mob.IsDead)
        {
            yield break;
        }
        if (target.IsDead)
        {
            yield break;
        }
        isBusy = true;
        Vector3 startPosition = this.startLocalPosition;
        // The move out uses world space, while the return move uses the saved local position.
        Vector3 endPosition = target.transform.position + this.attackOffset;
        iTween.MoveTo(gameObject, iTween.Hash(
            "easeType", iTween.EaseType.easeOutBounce,
            "position", endPosition,
            "time", BattleConfig.ENEMY_MOVE_TO_HIT_TIME));

        // The sprite fades out over 0.15 seconds and fades back in from 0.3 seconds. At 0.3
        // seconds it is also drawn four depth steps above the target hero.
        StartCoroutine(changedAlpha(1.0f, 0.0f, 0.15f,  0.0f));
        StartCoroutine(changedAlpha(0.0f, 1.0f, 0.15f,  0.3f));
        StartCoroutine(waitAndChangeDepth(0.3f, target.heroAnim.ui2d.depth + 4));
        AudioController.Play(EnemySound.MOVE_FX);

        yield return new WaitForSeconds(0.4f + 0.08f);

        if (this.attackFX != null)
        {
            this.animator.SetTrigger("Attack");

            // Force update state
            yield return new WaitForSeconds(0.02f);
            yield return StartCoroutine(waitForIdle());
            // The FX is parented to the hero's fx transform and its position is zeroed a frame
            // later. The loop then waits until the FX object deactivates itself before taking it
            // back.
            this.attackFX.transform.parent = target.heroAnim.fxTransform;

            yield return new WaitForEndOfFrame();
            this.attackFX.transform.localPosition = Vector3.zero;
            this.attackFX.SetActive(true);

            yield return new WaitForEndOfFrame();
            while (this.attackFX.activeSelf)
            {
                yield return new WaitForEndOfFrame();
            }
            this.attackFX.transform.parent = transform;
        }
        // The hit lands after the FX, or right after the approach when there is no FX.
        target.OnHit(command);

        iTween.MoveTo(gameObject, iTween.Hash("isLocal", true,
            "position", startPosition,
            "time", BattleConfig.ENEMY_RETURN_TIME));

        yield return new WaitForSeconds(BattleConfig.ENEMY_RETURN_TIME);
        cleanupAfterAttack();
    }
    void cleanupAfterAttack()
    {
        this.ui2d.depth = startDepth;
        isBusy = false;
    }

    IEnumerator waitAndChangeDepth(float waitTime, int depth)
    {
        yield return new WaitForSeconds(waitTime);
        this.ui2d.depth = depth;
    }

    public IEnumerator onHitAnimation(Enemy enemyAttribute, int dmg, JSONObject option)
    {
        BattleManager.instance.DisplayDmg(transform, dmg, option);
        BattleManager.instance.UpdateEnemyHpUI();

        StartCoroutine(ShakeSelf());
        if (enemyAttribute.hp <= 0)
        {
            enemyAttribute.OnDie(null);
        }
        yield break;
    }
    IEnumerator ShakeSelf()
    {
        // The non-short-circuit & evaluates both flags; a shake is skipped while one is running or
        // while the member is attacking.
        if (!isShake&!isBusy)
        {
            isShake = true;
            AudioController.Play(EnemySound.HIT_FX);
            StartCoroutine(animatedOnHitColor());
            iTween.ShakePosition(gameObject, iTween.Hash(
            "ignoretimescale", false,
            "x", 0.1f,
            "y", 0.03f,
            "time", 0.5f));
            yield return new WaitForSeconds(0.5f);
            // Snaps back to the start position so the shake leaves no offset.
            transform.localPosition = this.startLocalPosition;
            isShake = false;
        }
    }

    private IEnumerator animatedOnHitColor()
    {
        animColor.color = damageColor;
        yield return new WaitForSeconds(0.05f);
        animColor.color = normalColor;
    }
    IEnumerator changedAlpha(float from, float to, float time, float delay)
    {
        yield return new WaitForSeconds(delay);
        // Alpha moves linearly by (to - from) times frame time over time. From 1 to 0 over 0.15
        // seconds drops about 0.11 per frame at 60 fps, and the last line snaps to the exact end
        // value.
        animColor.color.a = from;
        float workingTime = time;
        float deltaTime = 0;
        float marginal = to - from;

        while( workingTime > 0)
        {
            deltaTime = Time.deltaTime;
            workingTime -= deltaTime;
            animColor.color.a += marginal * (deltaTime / time);
            yield return null;
        }
        animColor.color.a = to;
    }

    public IEnumerator recoveryAnimation(JSONObject cmd)
    {

        BattleManager.instance.UpdateEnemyHpUI();
        // The heal amount is shown through the damage display.
        BattleManager.instance.DisplayDmg(transform, (int)cmd["recoverHp"].n, cmd);
        yield return null;
    }

    public void AnimateImmediately(string state)
    {
        animator.SetTrigger(state);
    }

    /// <summary>
    /// displayColor overrides the tint only while no hit flash or fade is running, and on every
    /// frame once dead, so the death fade goes on after its first frame.
    /// </summary>
    bool DoesNeedUpdateColor()
    {

        return (animColor.color == normalColor || dead) && displayColor != Color.white;
    }
    void LateUpdate()
    {
        if (DoesNeedUpdateColor())
        {
            animColor.color = displayColor;
            // Resetting to white consumes the override, so a running fade must set it again each
            // frame.
            displayColor = Color.white;
        }
    }
}
