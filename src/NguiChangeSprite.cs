/*
 * When entered, sets the spriteName of the owner's NGUI UISprite to the spriteName value and
 * finishes at once. If the target object or its UISprite is missing, it logs a warning and
 * finishes without changing anything.
 */
using UnityEngine;
using HutongGames.PlayMaker;

[ActionCategory("NGUI")]
public class NguiChangeSprite : FsmStateAction
{
    #region             ACTION

    [RequiredField]
    [CheckForComponent(typeof(UISprite))]
    public FsmOwnerDefault  gameObject;

    [RequiredField]
    public FsmString        spriteName;

    private UISprite        _sprite;

    #endregion

    #region             MAIN

    public override void OnEnter()
    {
        GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
        if(go == null)
        {
            Debug.LogWarning("no gameObject");
            Finish();
            return;
        }
        _sprite = go.GetComponent<UISprite>();
        if(_sprite == null)
        {
            Debug.LogWarning("no UISprite");
            Finish();
            return;
        }
        ChangeSprite();
        Finish();
    }

    #endregion

    #region             PRIVATE

    private void        ChangeSprite()
    {
        _sprite.spriteName = spriteName.Value;
    }

    #endregion
}
