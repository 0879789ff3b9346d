/// <summary>
/// GameLogicFuncs looks for the FSM state "{type}Attack" of each type below Max.
/// </summary>
public enum eAttackType {
  Invalid,
  Normal,
  Pow,
  Max,
}
