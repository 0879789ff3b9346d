/*
 * Receives renderer visibility callbacks, but both bodies are empty, so neither event does
 * anything.
 */
using UnityEngine;

public class LevelEventHandler : MonoBehaviour {

    void OnBecameVisible()
    {
    }

    void OnBecameInvisible()
    {
    }
}
