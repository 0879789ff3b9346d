/*
 * Player is a Character whose max HP and attack damage come from Constants. It reads the current
 * animation name from the FSM variable curAnimName and exposes that clip's time, speed and frame,
 * which GameLogicFuncs uses to judge attack timing. The action methods only send FSM events.
 * Equipment prefabs are loaded from Resources and attached to named bones. Collisions with Enemy-
 * or Throw-tagged objects go to GameManager, and non-hit damage can trigger a block.
 */
using UnityEngine;
using System;

using HutongGames.PlayMaker;

public class Player : Character {
  #region Parameters

  /// <summary>
  /// This is set from Constants in Init and read by GameLogicFuncs.CalcDamage as the base damage.
  /// </summary>
  public float attackDamage { get; protected set; }

  #endregion

  protected FsmString _animName;
  public string animName {
    get {
      return _animName != null ? _animName.Value : string.Empty;
    }
  }

  /// <summary>
  /// This falls back to 1 when there is no animation name or no matching state.
  /// </summary>
  public float animSpeed {
    get {
      if (!string.IsNullOrEmpty(animName))
      {
        var state = animation[animName];
        if (state != null) {
          return state.speed;
        }
      }

      return 1f;
    }
  }

  public int animFrame {
    get {
      // Frames are counted at 30 per second and rounded up: 0.5 s gives 15 and 0.51 s gives 16.
      return Mathf.CeilToInt(animTime * 30.0f);
    }
  }

  /// <summary>
  /// AttackAttribute.CheckHit receives this value. It is 0 when no clip can be found.
  /// </summary>
  public float animTime {
    get {
      if (!string.IsNullOrEmpty(animName))
      {
        var state = animation[animName];
        if (state != null) {
          return state.time;
        }
      }

      return 0f;
    }
  }

  protected GameObject weapon = null;
  protected GameObject shield = null;

  #region Bridge / Interface

  protected override void Init() {
    // These values are in place before base.Init runs.
    maxHP = Constants.instance._PlayerMaxHP;
    curHP = maxHP;
    attackDamage = Constants.instance._PlayerAttackDamage;

    Debug.Log("Player Max HP: " + maxHP);

    base.Init();

    // If the variable is not found, _animName stays null and animName reads as empty.
    _animName = fsm.FsmVariables.FindFsmString("curAnimName");

    InitCollider();

    ChangeWeapon(0);
    ChangeShield(0);
  }

  private void InitCollider() {
    var mesh = GetComponentInChildren<SkinnedMeshRenderer>();
    var collider = GetComponentInChildren<MeshCollider>();

    if (mesh != null && collider != null) {
      // The collider takes the renderer's shared mesh, so it follows the base mesh rather than the
      // animated pose.
      collider.sharedMesh = mesh.sharedMesh;
    }
  }

  #endregion

  #region Item Setting

  /// <summary>
  /// index must be 0 to 2. The old weapon is destroyed first, so a failed load leaves the player
  /// unarmed.
  /// </summary>
  public void ChangeWeapon(int index) {
    if (!transformNames.ContainsKey("Bone_R_Weapon")) {
      return;
    }

    if (weapon != null) {
      Destroy(weapon);
      weapon = null;
    }

    string[] names = {
      "Prefabs/Parts/Weapons/RustDagger",
      "Prefabs/Parts/Weapons/OneHandBone",
      "Prefabs/Parts/Weapons/PirateSword",
    };

    GameObject prefab = UnityEngine.Resources.Load(names[index],
        typeof(GameObject)) as GameObject;
    if (prefab == null) {
      Debug.Log("Failed to load a weapon");
      return;
    }

    weapon = UnityEngine.Object.Instantiate(prefab) as GameObject;
    if (weapon == null) {
      Debug.Log("Failed to initiate the weapon prefab");
      return;
    }

    weapon.transform.parent = transformNames["Bone_R_Weapon"];
    weapon.transform.localPosition = prefab.transform.localPosition;
    weapon.transform.localRotation = prefab.transform.localRotation;
  }

  /// <summary>
  /// This removes the current shield, or equips shield 0 when none is held.
  /// </summary>
  public void ToggleShiled() {
    if (shield != null) {
      Destroy(shield);
      shield = null;
    }
    else {
      ChangeShield(0);
    }
  }

  public void ChangeShield(int index) {
    if (!transformNames.ContainsKey("Bone_L_Shield")) {
      return;
    }

    if (shield != null) {
      Destroy(shield);
      shield = null;
    }

    // Only index 0 exists in this list.
    string[] names = {
      "Prefabs/Parts/Shields/WoodenShield",
    };

    GameObject prefab = UnityEngine.Resources.Load(names[index],
        typeof(GameObject)) as GameObject;
    if (prefab == null) {
      Debug.Log("Failed to load a shield");
      return;
    }

    shield = UnityEngine.Object.Instantiate(prefab) as GameObject;
    if (shield == null) {
      Debug.Log("Failed to initiate the shield prefab");
      return;
    }

    shield.transform.parent = transformNames["Bone_L_Shield"];
    shield.transform.localPosition = prefab.transform.localPosition;
    shield.transform.localRotation = prefab.transform.localRotation;
  }

  #endregion

  #region Action meothods

  /// <summary>
  /// What each of these events does depends on the FSM's transitions from its current state.
  /// </summary>
  public void Pow(){
    FsmEvent("pow");
  }

  public void Attack() {
    FsmEvent("attack");
  }

  public void Dash() {
    FsmEvent("dash");
  }

  public void Guard() {
    FsmEvent("guard");
  }

  public void Run() {
    FsmEvent("run");
  }

  /// <summary>
  /// The block event is sent only while the FSM is in NormalGuard.
  /// </summary>
  public void Block() {
    if (!CheckState("NormalGuard")) {
      return;
    }

    FsmEvent("block");
  }
  #endregion

  private void OnCollisionEnter(Collision collision) {
    GameObject hitObj = collision.gameObject;

    if (hitObj.CompareTag("Enemy")) {
      // hitter is null when the enemy has no Character in its children, and it is passed on as is.
      var hitter = collision.gameObject.GetComponentInChildren<Character>();
      Debug.Log($"Hit: {collision.gameObject}");
      GameManager.instance.OnPlayerHit(hitter);
    }
    else if ( hitObj.CompareTag("Throw")) {
      var weapon = collision.gameObject.GetComponentInChildren<ThrowWeapon>();
      Debug.Log($"Throw: {collision.gameObject}");
      GameManager.instance.OnThrowHit(weapon);
    }
  }

  /// <summary>
  /// A guarded hit (hit false) on a living player triggers Block, which acts only while in
  /// NormalGuard.
  /// </summary>
  public override void OnDamage(float damage, bool hit) {
    base.OnDamage(damage, hit);

    if (isDead) {
      return;
    }

    if (!hit) {
      Block();
    }
  }
}
