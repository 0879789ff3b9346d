using UnityEngine;

public static class GameLogicFuncs {
  /// <summary>
  /// 기사의 방어 결과를 통해 데미지를 계산한다.
  /// </summary>
  /// <param name="result">방어 결과.</param>
  /// <returns>계산된 데미지.</returns>
  public static float CalcDamage(eAttackResult result) {
    float baseValue = GameManager.player.attackDamage;

    switch (result) {
      case eAttackResult.HitPerfect:
        // A perfect hit deals 20% more, e.g. damage 10 becomes 12.
        baseValue *= 1.2f;
        break;

      case eAttackResult.GuardGood:
      case eAttackResult.GuardPerfect:
        // 가드에 의존하는 데미지 감소값은 따로 CalcGuardDamage를 통해 계산한다.
        // 이 경우엔 0 처리
        baseValue = 0f;
        break;
    }

    return baseValue;
  }

  /// <summary>
  /// Only enemies have attack stats; any other hitter deals 0.
  /// </summary>
  public static float CalcDamage(Character hitter) {
    // 캐릭터가 적인 경우에는 적의 스텟을 반환
    Enemy enemy = hitter as Enemy;
    if (enemy == null) {
      return 0f;
    }

    return enemy.statAttack;
  }

  /// <summary>
  /// 기사의 방어 결과를 통해 데미지 감소량을 계산한다.
  /// </summary>
  /// <param name="hitter">공격자</param>
  /// <param name="perfect">완벽한 방어 여부</param>
  /// <returns>계산된 데미지.</returns>
  public static float CalcGuardDamage(Character hitter, bool perfect) {
    // 완벽한 방어 시에는 데미지는 고려하지 않아도 된다.
    if (perfect) {
      return 0f;
    }

    // 적의 공격력이랑 동일하다 치고 방어력의 60프로를 감소
    // A normal guard lets 60% through, e.g. attack 10 costs 6.
    return CalcDamage(hitter) * 0.6f;
  }

  /// <summary>
  /// Thrown weapons use their owner's attack stat.
  /// </summary>
  public static float CalcGuardDamage(ThrowWeapon weapon, bool perfect) {
    if (perfect) {
      return 0f;
    }

    // 적의 공격력이랑 동일하다 치고 방어력의 60프로를 감소
    return CalcDamage(weapon.owner) * 0.6f;
  }

  /// <summary>
  /// 플레이어가 받는 결과에 따라 얼만큼의 넉백 시간을 부여할 지 계산한다.
  /// </summary>
  /// <param name="result">플레이어가 받은 결과 값</param>
  /// <returns>넉백 시간.</returns>
  public static float CalcKnockbackSpeed(eAttackResult result) {
    // Every result is mapped below, so this starting value is never returned.
    float knockbackValue = 1f;

    switch (result) {
      case eAttackResult.HitGood:
        knockbackValue = Constants.instance._KnockbackGood;
        break;

      case eAttackResult.HitPerfect:
        knockbackValue = Constants.instance._KnockbackPerfect;
        break;

      case eAttackResult.GuardGood:
        knockbackValue = Constants.instance._KnockbackBlock;
        break;

      case eAttackResult.GuardPerfect:
        knockbackValue = Constants.instance._KnockbackPerfectBlock;
        break;

      default:
        knockbackValue = Constants.instance._KnockbackDefault;
        break;
    }

    return knockbackValue;
  }

  /// <summary>
  /// 몬스터가 플레이어를 공격할 시의 타입 판별
  /// </summary>
  private static eAttackType CheckAttackType(Character target) {
    eAttackType type = eAttackType.Invalid;

    // Tries each type from Normal up to Max; if no state matches, Max is returned and has no
    // attack entry.
    for (type = eAttackType.Normal; type < eAttackType.Max; ++type) {
      string eventName = $"{type}Attack";

      if (target.CheckState(eventName)) {
        break;
      }
    }

    return type;
  }

  /// <summary>
  /// 플레이어가 공격했을 시의 결과를 반환한다
  /// </summary>
  /// <param name="player">플레이어 클래스 인스턴스</param>
  public static eAttackResult CalcAttackResult(Player player) {
    // 기사가 가드한 시점에 판정이 나오도록 한다.
    eAttackResult result = CalcGuardResult(player.curState);
    // A guard state decides the result before any attack timing is checked.
    if (result != eAttackResult.Invalid) {
      return result;
    }

    eAttackType type = CheckAttackType(player);

    AttackAttribute attack = Constants.instance.GetAttack(type);
    if (attack == null) {
      Debug.LogError("공격 정보가 없습니다: " + type);
      // Missing attack data is treated as a knockback.
      return eAttackResult.Knockback;
    }

    // The result depends on how far the current animation has played.
    return attack.CheckHit(player.animTime);
  }

  /// <summary>
  /// 기사의 방어 결과를 반환한다
  /// </summary>
  /// <param name="stateName">플레이어의 현재 상태 이름</param>
  public static eAttackResult CalcGuardResult(string stateName) {
    // Exact match on the FSM state names; other states are not guards.
    if (stateName == "PerfectGuard") {
      return eAttackResult.GuardPerfect;
    }
    else if (stateName == "NormalGuard") {
      return eAttackResult.GuardGood;
    }

    return eAttackResult.Invalid;
  }
}
