/*
 * Each frame, when BattleManager exists, is not busy and reports all heroes dead, starts the
 * after-death UI coroutine; on destroy, records the hp generation timestamp.
 */
using UnityEngine;

public class GameOverManager : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
        if (BattleManager.instance == null)
        {
            return;
        }

        if (BattleManager.instance.busy)
        {
            return;
        }

        if (BattleManager.instance.AllPlayerDie())
        {
            StartCoroutine(BattleManager.instance.battleUIManager.AfterPlayerDieProcess());
        }
    }

    void OnDestroy()
    {
        SaveGameManager.instance.hpGeneratateTimestamp = System.DateTime.Now;
    }
}
