public static class UnityUtil {
  /// <summary>
  /// At the 30 frames a second that Player.animFrame counts, e.g. frame 15 is 0.5 s.
  /// </summary>
  public static float ConvertFrameToTime(int frame) {
    return frame / 30f;
  }
}
