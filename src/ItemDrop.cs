using System.Collections;
using UnityEngine;

/// <summary>
/// The icon of an item an enemy of this battle can drop. It waits hidden in the item pool, named
/// "item-" + 3-digit id so the battle finds it, and flies out of the enemy when the item drops.
/// </summary>
[RequireComponent(typeof(UISprite))]
public class ItemDrop : MonoBehaviour
{
    public float flyTime = 0.8f;  // from the enemy to the item pool
    public float showTime = 0.5f; // stays on the pool before hiding again

    private UISprite icon;

    /// <summary>
    /// Item 7 gets the name and sprite "item-007".
    /// </summary>
    public void LoadResource(int id)
    {
        icon = GetComponent<UISprite>();
        gameObject.name = "item-" + id.ToString("000");
        icon.spriteName = gameObject.name;
        icon.alpha = 0f;
    }

    /// <summary>
    /// Shows the icon on the enemy, moves it to the pool and hides it there, ready for the next drop.
    /// </summary>
    public IEnumerator Animate(Transform from)
    {
        Vector3 target = transform.parent.position;
        transform.position = from.position;
        icon.alpha = 1f;
        AudioController.Play("sf_Bonus");
        iTween.MoveTo(gameObject, iTween.Hash(
            "easeType", iTween.EaseType.easeOutExpo,
            "position", target,
            "time", flyTime));

        yield return new WaitForSeconds(flyTime + showTime);
        icon.alpha = 0f;
        transform.localPosition = Vector3.zero;
    }
}
