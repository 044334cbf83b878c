/*
 * Keeps the GameObject it is attached to alive across scene loads, from Start on.
 */
using UnityEngine;

public class NoDestroyObject : MonoBehaviour {

	void Start () {
	DontDestroyOnLoad (gameObject);
	}
}
