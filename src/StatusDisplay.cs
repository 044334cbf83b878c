/*
 * Shows a unit's status effects as icons in an NGUI grid, with one child slot per effect. Refresh
 * maps effect i to slot i, and each icon shown or removed plays a scale and alpha tween in a
 * coroutine. A single busy flag lets only one tween run at a time while the others wait for it to
 * clear. After each change, ShiftLeft packs visible icons into the first slots and the grid
 * repositions them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StatusDisplay : MonoBehaviour
{
    private Unit cacheUnit;
    private UIGrid grid;
    private UISprite[] sprites;
    private TweenScale[] scaleTweens;
    private TweenAlpha[] alphaTweens;
    private bool busy;
    /// <summary>
    /// Icons tween in from big to small and tween out from small to big.
    /// </summary>
    private Vector3 big = new Vector3(5, 5, 1), small = new Vector3(1.5f, 1.5f, 1), disappear = Vector3.zero;
    /// <summary>
    /// invisibleAlpha has no initializer, so it is 0.
    /// </summary>
    private float invisibleAlpha, visibleAlpha = 1f;

    private IEnumerator Start()
    {
        // Set before the first yield so that Appear or Disappear calls made before caching
        // finishes wait instead of reading null arrays.
        busy = true;
        yield return new WaitForEndOfFrame();
        grid = GetComponent<UIGrid>();
        sprites = new UISprite[transform.childCount];
        scaleTweens = new TweenScale[transform.childCount];
        alphaTweens = new TweenAlpha[transform.childCount];

        var counter = 0;
        foreach (Transform child in transform)
        {
            // Every slot starts hidden, because a slot's active state is what marks it as in use.
            child.gameObject.SetActive(false);
            sprites[counter] = child.GetComponent<UISprite>();
            scaleTweens[counter] = child.GetComponent<TweenScale>();
            alphaTweens[counter] = child.GetComponent<TweenAlpha>();
            counter++;
        }

        grid.enabled = true;
        grid.repositionNow = true;

        busy = false;
    }

    public void Refresh(Unit target)
    {
        // With no statuses, every slot is faded out; otherwise each status is shown in the slot
        // matching its list index.
        if (target.statusEffect.Count > 0)
        {
            for (var counter = 0; counter < target.statusEffect.Count; counter++)
            {
                // A status index past the last slot throws in DisplayIcon; the exception is caught
                // and logged, so extra statuses get no icon.
                try
                {
                    DisplayIcon(target.statusEffect[counter].Codename, counter);
                }
                catch
                {
                    Debug.LogWarning("Out of status limit.");
                }
            }

            ShiftLeft();

            grid.enabled = true;
            grid.repositionNow = true;
        }
        else
        {
            // Remove every thing.
            for (var counter = 0; counter < sprites.Length; counter++)
                Disappear(counter);
        }
    }

    public void DisplayIcon(string status, int index)
    {
        // A codename not listed here leaves the slot unchanged.
        switch (status)
        {
            case Status.Kind.BLEEDING:
                sprites[index].spriteName = "icon-breed";
                Appear(index);
                break;

            case Status.Kind.CRITICAL_WOUND:
                sprites[index].spriteName = "icon-cri-up";
                Appear(index);
                break;

            case Status.Kind.SHIELD:
                sprites[index].spriteName = "icon-shield";
                Appear(index);
                break;

            case Status.Kind.LUCKY_STAR:
                sprites[index].spriteName = "icon-lucky-star";
                Appear(index);
                break;

            case Status.Kind.STUN:
                sprites[index].spriteName = "icon-stun";
                Appear(index);
                break;
        }
    }

    public void Disappear(int index)
    {
        StartCoroutine(DisappearProcess(index));
    }

    /// <summary>
    /// Waits for whichever tween holds busy, then grows and fades the icon out, hides its slot and
    /// compacts the remaining icons.
    /// </summary>
    private IEnumerator DisappearProcess(int index)
    {
        while (busy) yield return null;

        // An index past the slots does nothing.
        if (index >= scaleTweens.Length) yield break;

        busy = true;

        scaleTweens[index].from = small;
        scaleTweens[index].to = big;
        scaleTweens[index].ResetToBeginning();
        scaleTweens[index].enabled = true;
        alphaTweens[index].from = visibleAlpha;
        alphaTweens[index].to = invisibleAlpha;
        alphaTweens[index].ResetToBeginning();
        alphaTweens[index].enabled = true;

        yield return new WaitForSeconds(scaleTweens[index].duration);
        scaleTweens[index].enabled = false;
        alphaTweens[index].enabled = false;
        scaleTweens[index].gameObject.SetActive(false);

        yield return new WaitForEndOfFrame(); // Wait until not busy. (Other tween has removed)
        ShiftLeft();
        grid.enabled = true;
        grid.repositionNow = true;
        busy = false;
    }

    /// <summary>
    /// In each pass, a hidden slot followed by a visible one takes over that sprite and the visible
    /// slot is hidden. Running one pass per slot moves every icon fully left: [hidden, hidden, A]
    /// becomes [hidden, A, hidden], then [A, hidden, hidden].
    /// </summary>
    private void ShiftLeft()
    {
        // Loop of every child.
        for (var counter = 0; counter < sprites.Length; counter++)
        {
            for (var innerCounter = 0; innerCounter < sprites.Length; innerCounter++)
            {
                try
                {
                    // The & operator evaluates both sides, so at the last index innerCounter + 1
                    // is past the array and the empty catch absorbs the exception.
                    if (!sprites[innerCounter].gameObject.activeSelf & sprites[innerCounter + 1].gameObject.activeSelf)
                    {
                        sprites[innerCounter + 1].gameObject.SetActive(false);
                        sprites[innerCounter].spriteName = sprites[innerCounter + 1].spriteName;
                        sprites[innerCounter].gameObject.SetActive(true);
                        sprites[innerCounter].alpha = visibleAlpha;
                        sprites[innerCounter].transform.localScale = small;
                    }
                }
                catch
                {
                }
            }
        }
    }

    public void Appear(int index)
    {
        StartCoroutine(AppearProcess(index));
    }

    private IEnumerator AppearProcess(int index)
    {
        while (busy) yield return null;

        // A slot already showing an icon skips the tween, so refreshing an existing status does
        // not replay it.
        if (scaleTweens[index].gameObject.activeSelf) yield break;

        busy = true;

        scaleTweens[index].from = big;
        scaleTweens[index].to = small;
        scaleTweens[index].ResetToBeginning();
        scaleTweens[index].enabled = true;
        alphaTweens[index].from = invisibleAlpha;
        alphaTweens[index].to = visibleAlpha;
        alphaTweens[index].ResetToBeginning();
        alphaTweens[index].enabled = true;
        scaleTweens[index].gameObject.SetActive(true);

        yield return new WaitForEndOfFrame(); // Wait until not busy. (Other tween has removed)
        grid.enabled = true;
        grid.repositionNow = true;
        yield return new WaitForSeconds(scaleTweens[index].duration);
        ShiftLeft();
        scaleTweens[index].enabled = false;
        alphaTweens[index].enabled = false;
        busy = false;
    }
}
