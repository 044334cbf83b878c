using UnityEngine;

/// <summary>
/// The hero's sprite and its animation triggers, with the anchors that skill effects and speech
/// bubbles are parented to. Sits on the hero prefab (the Hero object itself or a child of it).
/// </summary>
[RequireComponent(typeof(Animator), typeof(UI2DSprite))]
public class HeroAnimator : MonoBehaviour
{
    public Transform fxTransform;       // effects shown on the hero (enemy attack fx, skill fx)
    public Transform messageTransform;  // parent of the CharacterMessage bubble while casting
    public UI2DSprite ui2d;
    private Animator animator;
    private static readonly Color DeadColor = new Color(0.4f, 0.4f, 0.4f, 1f);

    public class HeroAnimationState
    {
        public const string ATTACK_STATE = "Attack1";
        public const string HIT_STATE = "Hit";
        public const string DIE_STATE = "Die";
    }

    void Awake()
    {
        ui2d = GetComponent<UI2DSprite>();
        animator = GetComponent<Animator>();
    }

    /// <summary>
    /// Fires the animator trigger of that name; the animator goes back to idle by itself.
    /// </summary>
    public void PlayAnimation(string state)
    {
        animator.SetTrigger(state);
    }

    /// <summary>
    /// A fallen hero is drawn darkened.
    /// </summary>
    public void SetDeadColor()
    {
        ui2d.color = DeadColor;
    }
}
