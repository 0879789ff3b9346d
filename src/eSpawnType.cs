public enum eSpawnType {
  /// <summary>
  /// The next wave comes after spawnTime, or when all of this one is dead.
  /// </summary>
  Time,
  /// <summary>
  /// The next wave comes only when all of this one is dead.
  /// </summary>
  AllDead,
}
