using UnityEngine;

/// <summary>
/// The mission's time limit: counts down while the battle runs and loses the battle at zero.
/// BattleManager doubles the timeout in world 5 before the first UpdateClock.
/// </summary>
public class MissionClock : BaseMonoBehaviour
{
    public float timeout = BattleConfig.MISSION_TIMEOUT; // seconds left
    public UILabel clockLabel;

    private bool isTimeout;

    /// <summary>
    /// Shows the time left as minutes and seconds, rounded up, e.g. 299.2 as "5:00".
    /// </summary>
    public void UpdateClock()
    {
        int seconds = Mathf.CeilToInt(timeout);
        clockLabel.text = (seconds / 60) + ":" + (seconds % 60).ToString("00");
    }

    /// <summary>
    /// Timeout is called only once, on the frame the clock reaches zero.
    /// </summary>
    public override void UpdateProcess()
    {
        if (isTimeout)
        {
            return;
        }

        timeout = Mathf.Max(timeout - Time.deltaTime, 0f);
        UpdateClock();
        if (timeout <= 0f)
        {
            isTimeout = true;
            BattleManager.instance.Timeout();
        }
    }
}
