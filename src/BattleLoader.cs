/*
 * Loads the gameplay scene by name one tenth of a second after starting.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class BattleLoader : MonoBehaviour
{
    private IEnumerator Start()
    {
        yield return new WaitForSeconds(0.1f);
        SceneManager.LoadScene("S01 - GamePlay");
    }
}
