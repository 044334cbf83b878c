/*
 * Pools UI 2D sprite effects and plays one on a target object. Start builds the base pool, then
 * queues each child's sprite and animation in two parallel queues. display2DAnimationFx takes one
 * pair and parents it to the target, waiting a frame before stacking depth and position. It sets
 * the frame rate from the attack speed, polls until playback ends, then resets the pair and queues
 * both again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UI2DSpritePoolManager : PoolManager
{
    public int startDepth = 20;
    public Queue<UI2DSprite> spriteList = new Queue<UI2DSprite>();
    public Queue<UI2DSpriteAnimation> spriteAnimList = new Queue<UI2DSpriteAnimation>();
    

    void Start()
    {
        Initial();

        foreach (Transform item in selfTransform)
        {
            var sprite = item.GetComponent<UI2DSprite>();
            // The pairing of the two queues holds only if every pooled child has a
            // UI2DSpriteAnimation.
            sprite.depth = 20;
            this.spriteList.Enqueue(sprite);
            var spriteAnim = item.GetComponent<UI2DSpriteAnimation>();
            if (spriteAnim != null)
            {
                this.spriteAnimList.Enqueue(spriteAnim);
            }
        }
       

    }



    public IEnumerator display2DAnimationFx(Transform targetParent, float speed)
    {
        // With no free sprite, the effect is skipped rather than queued.
        if (this.spriteList.Count == 0)
            yield break;

        UI2DSprite sprite = this.spriteList.Dequeue();
        UI2DSpriteAnimation spriteAnim = this.spriteAnimList.Dequeue();
        Transform spriteTransform = sprite.transform;
        UI2DSprite targetSprite = targetParent.GetComponent<UI2DSprite>();
        
        spriteTransform.parent = targetParent;
        // Waiting to the end of the frame lets the reparenting settle before depth and position
        // are set. The second wait below does the same after the scale change.
        yield return new WaitForEndOfFrame();
        if (targetSprite != null)
        {
            sprite.depth = targetSprite.depth + 1;
            spriteTransform.localScale = Vector3.one; 
            yield return new WaitForEndOfFrame();

            //The Y postion can be affected by character's height.
            Vector3 newLocalPosition = Vector3.zero;
            newLocalPosition.y += CalculateYPosition(sprite.height, 12, targetSprite.height);
            spriteTransform.localPosition = newLocalPosition;

        }
        else
        {
            // Without a sprite on the target, the target's own local position is copied, which is
            // measured in the target's parent space.
            spriteTransform.localPosition = targetParent.localPosition;
        }


        spriteTransform.gameObject.SetActive(true);

        //Update FPS for attack speed.
        spriteAnim.framesPerSecond = (int)(1f / speed);
        spriteAnim.Play();
        // Checked once per frame, so the effect returns to the pool on the first frame after
        // playback ends.
        while (spriteAnim.isPlaying)
        {
            yield return null;
        }


        spriteAnim.Pause();
        spriteAnim.ResetToBeginning();
        spriteTransform.parent = selfTransform;
        spriteTransform.localPosition = defaultPosition;
        spriteTransform.localScale = defaultScale;
        spriteTransform.gameObject.SetActive(false);
        this.spriteList.Enqueue(sprite);
        this.spriteAnimList.Enqueue(spriteAnim);

   }

    /// <summary>
    /// Calculation on offset
    /// </summary>
    /// <param name="fxSpriteHeight">The sprite height of the Fx</param>
    /// <param name="offset">the offset pixel</param>
    /// <param name="characterSpriteHeight">The sprite height of character root</param>
    /// <returns></returns>
    public static float CalculateYPosition(int fxSpriteHeight, int offset, int characterSpriteHeight)
    {
        // Uses integer division: an odd fx height of 65 contributes 32.
        return (fxSpriteHeight / 2) + (offset * (characterSpriteHeight / BattleAnimationConfig.CHARACTER_SPRITE_HEIGHT)) - (characterSpriteHeight / 2);
    }
}
