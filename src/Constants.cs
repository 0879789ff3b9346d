using UnityEngine;

using System.Xml.Serialization;
using System.Collections.Generic;

/// <summary>
/// 각종 설정 값을 모아놓은 곳
/// </summary>
public class Constants : MonoSingleton<Constants> {
  #region Parameters

  /// <summary>
  /// 플레이어의 스피드 최대치 값
  /// </summary>
  public float _PlayerSpeedMax = 0f;

  /// <summary>
  /// 플레이어의 가속도 값
  /// </summary>
  public float _PlayerAccel = 0f;

  /// <summary>
  /// 플레이어의 HP 최대치 값.
  /// </summary>
  public float _PlayerMaxHP = 0f;

  /// <summary>
  /// 공격 관련 설정 값들
  /// </summary>
  public AttackAttribute[] _Attacks;

  /// <summary>
  /// 플레이어의 공격력 값.
  /// </summary>
  public float _PlayerAttackDamage = 10f;

  /// <summary>
  /// 플레이어의 가드 HP 감소량
  /// </summary>
  public float _PlayerGuardResist = 2f;

  /// <summary>
  /// 플레이어가 가드시에 소모하는 HP 수치
  /// </summary>
  public float _PlayerConsumeHp = 2;

  /// <summary>
  /// 완벽 가드가 유지되는 연속 시간
  /// </summary>
  public float _PerfectGuardTime = 0.2f;

  /// <summary>
  /// 일반적인 피격 시의 넉백 속도
  /// </summary>
  public float _KnockbackDefault = 0.5f;

  /// <summary>
  /// 공격 성공 시의 넉백 속도
  /// </summary>
  public float _KnockbackGood = 1f;

  /// <summary>
  /// 공격 완벽 성공시의 넉백 속도
  /// </summary>
  public float _KnockbackPerfect = 1.5f;

  /// <summary>
  /// 방어 성공 사의 넉백 속도
  /// </summary>
  public float _KnockbackBlock = 1f;

  /// <summary>
  /// 방어 완벽 성공시의 넉백 속도
  /// </summary>
  public float _KnockbackPerfectBlock = 1.5f;

  /// <summary>
  /// 공격 버튼 연타 시간 (이보다 길게 누르면 다음 공격 못 나감)
  /// </summary>
  public float _PressCheckTime = 0.2f;
  #endregion

  /// <summary>
  /// Filled from _Attacks in Init; GetAttack returns null for any type not listed.
  /// </summary>
  protected Dictionary<eAttackType, AttackAttribute> attacksByType
    = new Dictionary<eAttackType, AttackAttribute>();

  public override void Init() {
    base.Init();

    // Pushes tuning values to PlayMaker globals so FSMs read the same numbers.
    PlayMakerUtil.SetGlobalVariable("playerMaxSpeed", _PlayerSpeedMax);
    PlayMakerUtil.SetGlobalVariable("playerAccel", _PlayerAccel);
    PlayMakerUtil.SetGlobalVariable("playerGuardResist", _PlayerGuardResist);
    PlayMakerUtil.SetGlobalVariable("perfectGuardTime", _PerfectGuardTime);

    UpdateAttackTable();
  }

  public AttackAttribute GetAttack(eAttackType type) {
    AttackAttribute attack = null;
    attacksByType.TryGetValue(type, out attack);
    return attack;
  }

  protected void UpdateAttackTable() {
    if (attacksByType == null) {
      attacksByType = new Dictionary<eAttackType, AttackAttribute>();
    }

    attacksByType.Clear();

    // A null _Attacks throws here, and two entries of one type throw on Add.
    foreach (var item in _Attacks) {
      attacksByType.Add(item.type, item);
    }
  }
}
