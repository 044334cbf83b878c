using System.Collections;
using UnityEngine;

/// <summary>
/// A coin counter label. localNumber is the amount shown; a drop counts it up over a short time.
/// </summary>
[RequireComponent(typeof(UILabel))]
public class NumberAnimation : MonoBehaviour
{
    public int localNumber;
    public float countTime = 0.5f;

    public void UpdateText()
    {
        GetComponent<UILabel>().text = localNumber.ToString();
    }

    /// <summary>
    /// Run by the dropping enemy (caller) as its own coroutine. Each call adds exactly its amount,
    /// a little every frame, so drops landing at the same time add up.
    /// </summary>
    public IEnumerator AnimationPrcocess(MonoBehaviour caller, int amount)
    {
        float counted = 0f;
        int added = 0;
        while (added < amount)
        {
            counted += amount * Time.deltaTime / countTime;
            int step = Mathf.Min(amount, (int)counted) - added;
            localNumber += step;
            added += step;
            UpdateText();
            yield return null;
        }
    }
}
