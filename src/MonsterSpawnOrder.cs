/*
 * XML model of the wave order: a MonsterSpawnOrder root holds a Spawns list of Spawn elements, and
 * each id attribute names a wave defined in spawns.xml.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

using UnityEngine;

[XmlRoot("MonsterSpawnOrder")]
public class MonsterSpawnOrder {
  public class SpawnOrder {
    [XmlAttribute("id")]
    public int ID;
  }

  [XmlArray("Spawns")]
  [XmlArrayItem("Spawn")]
  public List<SpawnOrder> Orders
    = new List<SpawnOrder>();

  public static MonsterSpawnOrder Load(string path) {
    return XmlUtil.Deserialize<MonsterSpawnOrder>(path);
  }

  /// <summary>
  /// This writes one ID per line and is used for debug logging.
  /// </summary>
  public override string ToString() {
    System.Text.StringBuilder sb = new System.Text.StringBuilder();

    foreach (var item in Orders) {
      sb.Append(item.ID);
      sb.Append("\n");
    }

    return sb.ToString();
  }
}
