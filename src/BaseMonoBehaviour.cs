using UnityEngine;

/// <summary>
/// Base of the battle's units and controllers. BattleManager calls UpdateProcess once per frame,
/// and only while the battle runs, instead of letting each component use its own Update.
/// </summary>
public class BaseMonoBehaviour : MonoBehaviour
{
    public virtual void UpdateProcess()
    {
    }
}
