/*
 * A throwable held by an Enemy: Shoot unparents it and sends "shoot" to the PlayMaker FSM found
 * among its children in Awake.
 */
using UnityEngine;

using HutongGames.PlayMaker;

public class ThrowWeapon : MonoBehaviour {
  public Character owner { get; set; }

  public float speed { get; set; }

  protected PlayMakerFSM fsm = null;

  private void Awake() {
    fsm = GetComponentInChildren<PlayMakerFSM>();
  }

  public void Shoot() {
    transform.parent = null;
    fsm.SendEvent("shoot");
  }
}
