/*
 * Declares Bot, a MonoBehaviour with no members or behaviour of its own.
 */
using UnityEngine;

public class Bot : MonoBehaviour {
}
