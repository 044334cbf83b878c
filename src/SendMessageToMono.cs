/*
 * Forwards an NGUI click on this object as a SendMessage call to the target.
 */
using UnityEngine;

public class SendMessageToMono : MonoBehaviour {

    public GameObject target;
    public string message;

    void OnClick()
    {
        target.SendMessage(message);
    }
}
