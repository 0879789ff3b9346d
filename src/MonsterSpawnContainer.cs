using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// The waves of spawns.xml, by id.
/// </summary>
[XmlRoot("MonsterSpawnContainer")]
public class MonsterSpawnContainer {
  [XmlArray("Spawns")]
  [XmlArrayItem("Spawn")]
  public List<MonsterSpawn> Spawns
    = new List<MonsterSpawn>();

  public static MonsterSpawnContainer Load(string path) {
    return XmlUtil.Deserialize<MonsterSpawnContainer>(path);
  }

  /// <summary>
  /// One wave per line, used for the debug log at startup.
  /// </summary>
  public override string ToString() {
    System.Text.StringBuilder sb = new System.Text.StringBuilder();

    foreach (var item in Spawns) {
      sb.Append($"{item.ID}: monsters {string.Join(",", item.monsters)} at {string.Join(",", item.offsets)}, {item.spawnType} {item.spawnTime}");
      sb.Append("\n");
    }

    return sb.ToString();
  }
}
