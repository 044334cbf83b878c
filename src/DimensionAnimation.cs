/*
 * Plays a burst of Spine animations held by the child objects. Each child is enabled in turn with
 * a random offset and scale, and after the first animation's length all of them are hidden again.
 * Start caches the children's SkeletonAnimation components, Display starts the sequence, and
 * IsPlay reports whether one is running.
 */
using System.Collections;
using Spine.Unity;
using UnityEngine;

public class DimensionAnimation : MonoBehaviour
{
    private SkeletonAnimation[] skeletonAnimList;

    private bool isPlay;

    public bool IsPlay
    {
        get { return isPlay; }
    }

    private IEnumerator Start()
    {
        // Wait for other to get ready.
        yield return new WaitForEndOfFrame();

        // Cache SkeletonAnimation from all child.
        skeletonAnimList = new SkeletonAnimation[transform.childCount];
        var counter = 0;
        // Array order follows child order, and that order sets the spread each child gets in
        // DisplayProcess.
        foreach (Transform child in transform)
        {
            skeletonAnimList[counter] = child.GetComponent<SkeletonAnimation>();
            counter++;
        }
    }

    public void Display()
    {
        // A call made while a sequence runs is ignored, and Display relies on Start having filled
        // the list first.
        if (!isPlay)
        {
            isPlay = true;
            StartCoroutine(DisplayProcess());
        }
    }

    public IEnumerator DisplayProcess()
    {
        var round = 0;
        var minY = 0f;
        var maxY = 0f;
        var minX = 0f;
        var maxX = 0f;
        var randomScale = 0f;

        // Loop though skeleton animation objects.
        foreach (var skeleton in skeletonAnimList)
        {
            // Spread grows with the child's position. The first child gets zero ranges and lands
            // at the origin, while the third (round 2) lands anywhere in x -48..48 and y -108..0.
            minY = round*-54;
            maxY = round*0;
            minX = round*-24;
            maxX = round*24;
            randomScale = Random.Range(1f, 2f);

            skeleton.AnimationName = "animation";
            skeleton.enabled = true;
            skeleton.transform.localPosition = new Vector3(
                Random.Range(minX, maxX),
                Random.Range(minY, maxY),
                0f
                );
            skeleton.transform.localScale = new Vector3(
                randomScale,
                randomScale,
                1f
                );
            skeleton.gameObject.SetActive(true);

            round++;
            yield return new WaitForSeconds(0.05f);
        }

        // Hiding waits for the length of the first animation in the first child's skeleton data,
        // counted from the last child's start.
        yield return new WaitForSeconds(skeletonAnimList[0].skeletonDataAsset.GetSkeletonData(true).animations.Items[0].duration);
        foreach (var skeleton in skeletonAnimList)
        {
            skeleton.gameObject.SetActive(false);
            skeleton.AnimationName = null;
        }

        isPlay = false;
    }
}
