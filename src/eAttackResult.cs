/// <summary>
/// Outcomes of an attack; the scene's hit windows use HitPerfect and HitGood.
/// </summary>
public enum eAttackResult {
  Invalid,
  Knockback,
  GuardGood,
  GuardPerfect,
  HitGood,
  HitPerfect,
}
