/*
 * Enemy is a Character whose HP, acceleration, speed, attack and score come from a MonsterData
 * given to SetData, which then resets it and refreshes the HP slider found among its children. It
 * can hold one thrown weapon at a time: ShootReady loads a random throw prefab into the right-hand
 * bone, Shoot releases it, and any damage destroys it instead. On death it reports to
 * SequenceManager and, if one exists, to MonsterSpawnManager.
 */
using UnityEngine;
using System;

using HutongGames.PlayMaker;

public class Enemy : Character {
  protected UISlider sliderHP = null;
  /// <summary>
  /// Before SetData has run, both statAttack and score read as zero, so damage that GameLogicFuncs
  /// derives from this enemy is zero too.
  /// </summary>
  public float statAttack {
    get { return data != null ? data.atk : 0f; }
  }
  public int score {
    get { return data != null ? data.score : 0; }
  }

  protected MonsterData data = null;

  protected ThrowWeapon throwInstance = null;

  protected override void Init() {
    base.Init();

    sliderHP = GetComponentInChildren<UISlider>();
  }

  /// <summary>
  /// Passing this transform lets MonsterSpawnManager find the same key it stored at spawn time;
  /// removing it may start the next wave.
  /// </summary>
  void OnDead(){
    SequenceManager.instance.OnDead(this);

    if (MonsterSpawnManager.instance != null)
    {
      MonsterSpawnManager.instance.OnDead(this.transform);
    }
  }

  /// <summary>
  /// newData is read without a null check. The stats are copied before Reset, so the reset and the
  /// gauge refresh already see the new maxHP.
  /// </summary>
  public void SetData(MonsterData newData) {
    data = newData;
    maxHP = data.hp;
    accel = data.accel;
    maxSpeed = data.speed;

    Reset();
  }

  public override void Reset() {
    base.Reset();

    UpdateHpGauge();
  }

  public void ShootReady() {
    string[] names = {
      "Prefabs/Parts/Throws/Throw_Axe_01",
      "Prefabs/Parts/Throws/Throw_Bomb_01",
      "Prefabs/Parts/Throws/Throw_Knife_01",
    };

    // The upper bound is exclusive, so this picks one of the names.
    int index = UnityEngine.Random.Range(0, names.Length);

    GameObject prefab = UnityEngine.Resources.Load(names[index],
        typeof(GameObject)) as GameObject;
    if (prefab == null) {
      Debug.Log("Failed to load a weapon");
      return;
    }

    GameObject instance = UnityEngine.Object.Instantiate(prefab) as GameObject;
    if (instance == null) {
      Debug.Log("Failed to initiate the weapon prefab");
      return;
    }

    throwInstance = instance.GetComponentInChildren<ThrowWeapon>();
    throwInstance.owner = this;

    instance.layer = gameObject.layer;

    // Parenting to the hand bone and then copying the prefab's local position and rotation makes
    // the prefab's own transform serve as the grip offset.
    instance.transform.parent = transformNames["Bone_R_Weapon"];
    instance.transform.localPosition = prefab.transform.localPosition;
    instance.transform.localRotation = prefab.transform.localRotation;
  }

  /// <summary>
  /// The reference is dropped after the throw, so calling Shoot again without a new ShootReady does
  /// nothing.
  /// </summary>
  public void Shoot() {
    if (throwInstance == null) {
      return;
    }

    throwInstance.Shoot();
    throwInstance = null;
  }

  /// <summary>
  /// The hit flag is not checked here, so any damage, blocked or not, destroys a held weapon before
  /// it can be thrown.
  /// </summary>
  public override void OnDamage(float damage, bool hit) {
    base.OnDamage(damage, hit);

    UpdateHpGauge();

    if (throwInstance != null) {
      Destroy(throwInstance.gameObject);
      throwInstance = null;
    }

    Debug.Log($"Damaged({name}): {damage}");
  }

  private void UpdateHpGauge() {
    if (sliderHP == null) {
      return;
    }

    // This is the fraction of HP left: 30 of 120 gives 0.25. A maxHP of zero makes this float
    // division yield NaN or infinity.
    sliderHP.sliderValue = curHP / maxHP;
  }
}
