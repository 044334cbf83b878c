/*
 * A PlayMaker action that, when its state is entered, calls Modify with 0 on the save game's bag
 * for item ids 1 through 27 and then finishes in the same frame.
 */
using UnityEngine;
using HutongGames.PlayMaker;

[ActionCategory("VV")]
public class DebugSetHeroData : FsmStateAction
{
    public override void Reset()
    {
    }
        
    public override void OnEnter()
    {
        SetData();       
        base.Finish();
    }

    private void SetData()
    {
        Inventory inventory = SaveGameManager.instance.bag;
        inventory.Modify(1, 0);
        inventory.Modify(2, 0);
        inventory.Modify(3, 0);

        for (int i = 1; i <= 27; i++)
        {
            inventory.Modify(i, 0);
        }
    }

}
