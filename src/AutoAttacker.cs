using UnityEngine;

/// <summary>
/// Sits on the auto attack button: a click turns auto attack on or off, and while on the party
/// attacks on a timer, as taps would but without raising MP.
/// </summary>
public class AutoAttacker : BaseMonoBehaviour
{
    public UISprite autoButton;
    public float attackDelay = 0.5f; // seconds between two automatic attacks

    private bool isOn;
    private float attackTimer;
    private static readonly Color OffColor = new Color(0.5f, 0.5f, 0.5f, 1f);

    public bool active
    {
        get { return isOn; }
        set
        {
            isOn = value;
            attackTimer = 0f;
            autoButton.color = isOn ? Color.white : OffColor;
        }
    }

    void Start()
    {
        active = false;
    }

    void OnClick()
    {
        AudioController.Play("click");
        active = !active;
    }

    public override void UpdateProcess()
    {
        if (!isOn)
        {
            return;
        }

        attackTimer += Time.deltaTime;
        if (attackTimer >= attackDelay)
        {
            attackTimer = 0f;
            BattleManager.instance.PlayerAttack(false);
        }
    }
}
