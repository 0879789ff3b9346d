/*
 * Base class for panels that receive score and HP broadcasts; both defaults do nothing.
 */
using UnityEngine;

public class UIPanelEventHandler : MonoBehaviour {
    public virtual void OnScoreChange(int score) {
    }

    public virtual void OnHpChange() {
    }
}
