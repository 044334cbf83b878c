/*
 * Covers the screen with a grid of black blocks and fades them row by row for scene transitions.
 * In the editor, CreateBlock fills the grid from the reference size and caches each block's
 * TweenAlpha in row-major order. PlayFadeIn and PlayFadeOut then restart every cached tween with a
 * random per-row delay. A coroutine calls the caller's callback once the slowest row should be
 * done. col, row and the cache are serialized, so the grid built in the editor is kept at runtime.
 */
using UnityEngine;
using System.Collections;

public class IndicatorRenderer : MonoBehaviour
{
    public GameObject BlackBlockPrototype;
    public Vector2 ReferenceSize;
    public float DelayPerRow;
    public float AlphaTweenDuration;

    [SerializeField]
    TweenAlpha[] cacheTweenAlpha;
    [SerializeField]
    int col;
    [SerializeField]
    int row;

    public void PlayFadeIn(System.Action callback)
    {        
        float waitTime = 0f;
        float delay = 0f;
        // Total wait is one tween duration plus a row delay for each row after the first.
        waitTime = AlphaTweenDuration + ((this.row - 1) * this.DelayPerRow);

        for (int r = 0; r < this.row; r++)
        {
            for (int c = 0; c < this.col; c++)
            {
                // Row r starts somewhere between DelayPerRow*(r-1) and DelayPerRow*r, so rows
                // cascade downward. With DelayPerRow 0.1, row 3 starts between 0.2 and 0.3
                // seconds. Row 0 gets a negative range, which the clamp below lifts to 0.02.
                delay = UnityEngine.Random.Range(this.DelayPerRow * (r - 1 ),this.DelayPerRow  * r);
                if (delay < 0.02f)
                {
                    //Add some delay to let start end Condition.
                    delay = 0.02f;
                }
                // The index r*col+c matches the order in which CreateBlock filled the cache.
                TweenAlpha t = cacheTweenAlpha[r * this.col + c];
                t.from = 1;
                t.to = 0;
                t.delay = delay;
                t.duration = AlphaTweenDuration;
                // Resetting before PlayForward restarts a tween that is still running from an
                // earlier fade, so it begins at the new from value.
                t.ResetToBeginning();
                t.enabled = true;
                t.PlayForward();                
            }
        }

        // The callback runs after waitTime and is called without a null check, so callers must
        // pass one.
        StartCoroutine(this.WaitAndCallback(callback, waitTime));
    }

    public void PlayFadeOut(System.Action callback)
    {     
        float waitTime = 0f;
        float delay = 0f;
        // The top row may start as late as row delays times the row count.
        waitTime = AlphaTweenDuration + (this.row * this.DelayPerRow);
        for (int r = this.row-1; r >=0; r--)
        {
            for (int c = this.col-1; c >= 0; c--)
            {
                // This is the reverse of the fade-in: the bottom row (r = row-1) gets 0 to
                // DelayPerRow, and the top row gets (row-1)*DelayPerRow to row*DelayPerRow. With 4
                // rows and 0.1, row 0 starts between 0.3 and 0.4 seconds.
                delay = UnityEngine.Random.Range(this.DelayPerRow * ((row)-(r+1)), this.DelayPerRow * ((row)-r));
                if (delay < 0.02f)
                {
                    //Add some delay to let start end Condition.
                    delay = 0.02f;
                }
                TweenAlpha t = cacheTweenAlpha[r * this.col + c];
                t.from = 0;
                t.to = 1;
                t.delay = delay;
                t.duration = AlphaTweenDuration;
                t.ResetToBeginning();
                t.enabled = true;
                t.PlayForward();  
            }
        }

      
        StartCoroutine(this.WaitAndCallback(callback, waitTime));
    }


    private IEnumerator WaitAndCallback(System.Action callback, float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        callback();
    }

   
#region Editor
    void Clear()
    {
        // Children are removed from the last index down, because destroying one shifts the indices
        // of those after it.
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(transform.GetChild(i).gameObject);
        }
        cacheTweenAlpha = null;
    }
    public void CreateBlock()
    {
        Clear();

        UITable table = GetComponent<UITable>();
        UISprite blockSprite = BlackBlockPrototype.GetComponent<UISprite>();
        // Grid size is the reference size divided by the prototype sprite size, truncated. For
        // example, 960 by 640 with 64-pixel blocks gives 15 columns and 10 rows.
        col = (int)(ReferenceSize.x / blockSprite.width);
        row = (int)(ReferenceSize.y / blockSprite.height);
        table.columns = col;
        this .cacheTweenAlpha = new TweenAlpha[row * col];

        for (int r = 0; r < row; r++)
        {
            for (int c = 0; c < col; c++)
            {
                GameObject newBlock = GameObject.Instantiate(BlackBlockPrototype);
                newBlock.transform.parent = this.transform;
                newBlock.transform.localScale = Vector3.one;
                this.cacheTweenAlpha[r * col + c] = newBlock.GetComponent<TweenAlpha>();
            }
        }
        // Asks the UITable to lay the new children out in its column grid.
        table.repositionNow = true;
    }
#endregion Editor
}
