using UnityEngine;

/// <summary>
/// The party's shared MP, spent by skill buttons and refilled by tapping. It is kept in the save
/// between battles and shown as a bar and a label.
/// </summary>
public class MPManager : BaseMonoBehaviour
{
    public UILabel mpLabel;
    public UISlider mpBar;

    private int mp;
    private int tapCounter;

    /// <summary>
    /// Always within 0..MAXIMUM_MP; the bar and label follow at once.
    /// </summary>
    public int MP
    {
        get { return mp; }
        set
        {
            mp = Mathf.Clamp(value, 0, BattleConfig.MAXIMUM_MP);
            mpBar.value = (float)mp / BattleConfig.MAXIMUM_MP;
            mpLabel.text = mp + " / " + BattleConfig.MAXIMUM_MP;
        }
    }

    public void Initial()
    {
        tapCounter = 0;
        MP = SaveGameManager.instance.mp;
    }

    /// <summary>
    /// Each tap point is worth TAP_RECOVER_RATIO / MP_RECOVER_RATIO MP; the remainder is kept for
    /// the next taps. A tap of 6 adds 36 to the counter, so 5 taps give 3 MP.
    /// </summary>
    public void AddTapCounter(int count)
    {
        tapCounter += count * BattleConfig.TAP_RECOVER_RATIO;
        MP += tapCounter / BattleConfig.MP_RECOVER_RATIO;
        tapCounter %= BattleConfig.MP_RECOVER_RATIO;
    }

    /// <summary>
    /// Writes the MP into the save and saves, so whatever the battle changed so far is kept.
    /// </summary>
    public void SaveMP()
    {
        SaveGameManager.instance.mp = mp;
        SaveGameManager.instance.SaveGame();
    }
}
