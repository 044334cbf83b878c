/*
 * Shows a pooled speech bubble. The background is sized to fit the text, a scale tween plays, and
 * after a set time the bubble returns itself to the PoolManager on its parent. Start records that
 * pool and the background's original size, and both DisplayMessage and DestroySelf depend on them,
 * so Start must run first.
 */
using UnityEngine;
using System.Collections;

public class CharacterMessage : MonoBehaviour {
    private const int BackgroundXOffset = 50;
    private const int BackgroundYOffset = 80;

	public UILabel uiText;
    public UISprite background;
    public TweenScale tweener;

    private Transform selfRoot;
    private Transform self;
    private Vector3 scale;
    private PoolManager pool;
    private int backgroundOriginalWidth;
    private int backgroundOriginalHeight;
    private bool isInit;
    /// <summary>
    /// Base depth for the background. Each bubble adds its sibling index, so later siblings draw
    /// above earlier ones, and its text draws one above its own background.
    /// </summary>
    private const int StartDepth = 21;

	void Start () {
        selfRoot = transform.parent;
        self = transform;
        scale = new Vector3(0.5f,0.5f,1);
        pool = selfRoot.GetComponent<PoolManager>();
        backgroundOriginalWidth = background.width;
        backgroundOriginalHeight = background.height;
        isInit = true;
	}

    /// <summary>
    /// Reparents the bubble, waits a frame and resets the tween. It then measures the printed text
    /// size with NGUIText to size the background.
    /// </summary>
    public IEnumerator DisplayMessage(Transform parent, Vector3 localPosition  , string text, float time) {
        this.background.depth = CharacterMessage.StartDepth + self.GetSiblingIndex();
        this.uiText.depth = this.background.depth + 1;
        self.parent = parent;
        yield return new WaitForEndOfFrame();                
        tweener.ResetToBeginning();
        self.localPosition = localPosition;
        
        uiText.text = text;        
        uiText.UpdateNGUIText();
        NGUIText.Update();
        NGUIText.Prepare(text);
        Vector2 printedSize = NGUIText.CalculatePrintedSize(text);
        // Padding is 50 in width and 80 in height, so text measured at 200 by 40 gives a 250 by
        // 120 background. With a 150 by 100 original, the offset below moves the bubble about
        // -22.2 in x and +10 in y.
        printedSize.x += CharacterMessage.BackgroundXOffset;
        printedSize.y += CharacterMessage.BackgroundYOffset;
        background.width = (int)printedSize.x;
        background.height = (int)printedSize.y;

        // Moves the bubble from its anchor so it grows away from it as it gets wider and taller.
        self.localPosition = localPosition + new Vector3((backgroundOriginalWidth-background.width)/4.5f, (background.height - backgroundOriginalHeight)/2.0f ,1);
        // The scale tween starts only after size and position are final, and the bubble stays for
        // time seconds.
        tweener.PlayForward();
        yield return new WaitForSeconds(time);            
        DestroySelf();
    }

    /// <summary>
    /// Restores the tween's starting scale and the original background size before returning to the
    /// pool, so the next use begins from the same state.
    /// </summary>
    public void DestroySelf() {        
        transform.localScale = tweener.from;
        background.width = backgroundOriginalWidth;
        background.height = backgroundOriginalHeight;
        pool.destroyObject(gameObject);
    }
}
