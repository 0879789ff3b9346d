using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base of the knight and the monsters: HP, the FSM on the object, and movement along x.
/// </summary>
public class Character : MonoBehaviour {
  protected PlayMakerFSM _fsm = null;

  /// <summary>
  /// Positive toward the knight (-x); a knockback makes it negative, and accel wears that off.
  /// </summary>
  protected float speed = 0f;

  public PlayMakerFSM fsm { get { return _fsm; } }

  /// <summary>
  /// Each transform of the hierarchy by name, e.g. "Bone_R_Weapon".
  /// </summary>
  public Dictionary<string, Transform> transformNames { get; protected set; }

  public float maxHP { get; protected set; }
  public float curHP { get; protected set; }
  public float accel { get; protected set; }
  public float maxSpeed { get; protected set; }

  /// <summary>
  /// Set before OnDamage, which pushes the character back at this speed.
  /// </summary>
  public float knockbackSpeed { get; set; }

  public bool isDead { get { return curHP <= 0; } }

  public string curState {
    get { return fsm != null ? fsm.ActiveStateName : string.Empty; }
  }

  void Awake() {
    Init();
  }

  void Update() {
    if (isDead) {
      return;
    }

    speed = Mathf.Min(speed + accel * Time.deltaTime, maxSpeed);
    transform.position -= new Vector3(speed * Time.deltaTime, 0, 0);
  }

  protected virtual void Init() {
    _fsm = GetComponent<PlayMakerFSM>();

    transformNames = new Dictionary<string, Transform>();
    foreach (Transform t in GetComponentsInChildren<Transform>(true)) {
      transformNames[t.name] = t;
    }
  }

  public bool CheckState(string name) {
    return curState == name;
  }

  public void FsmEvent(string name) {
    if (fsm != null) {
      fsm.SendEvent(name);
    }
  }

  public virtual void Reset() {
    curHP = maxHP;
    speed = 0f;
  }

  /// <summary>
  /// The blow that kills sends "OnDead" to the object.
  /// </summary>
  public virtual void OnDamage(float damage, bool hit) {
    if (isDead) {
      return;
    }

    curHP = Mathf.Max(0f, curHP - damage);
    speed = -knockbackSpeed;

    if (isDead) {
      gameObject.SendMessage("OnDead");
    }
  }

  /// <summary>
  /// HP drained with no reaction.
  /// </summary>
  public void OnCosume(float v) {
    curHP = Mathf.Max(0f, curHP - v);
  }

  public void Stop() {
    speed = 0f;
    maxSpeed = 0f;
  }
}
