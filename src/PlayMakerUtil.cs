using UnityEngine;

using HutongGames.PlayMaker;

/// <summary>
/// Reads and writes PlayMaker's global variables.
/// </summary>
public static class PlayMakerUtil {
  public static void SetGlobalVariable(string name, float value) {
    FsmVariables.GlobalVariables.GetFsmFloat(name).Value = value;
  }

  public static void SetGlobalVariable(string name, GameObject value) {
    FsmVariables.GlobalVariables.GetFsmGameObject(name).Value = value;
  }

  /// <summary>
  /// True and the global's value where it exists, else false and the fallback.
  /// </summary>
  public static bool GetGlobalVariable(string name, out float value, float fallback) {
    FsmFloat v = FsmVariables.GlobalVariables.FindFsmFloat(name);
    value = v != null ? v.Value : fallback;
    return v != null;
  }
}
