using System.Xml.Serialization;

/// <summary>
/// One wave: count monsters by id, each at its x offset from the spawn point.
/// </summary>
public class MonsterSpawn {
  [XmlAttribute("id")]
  public int ID;

  [XmlAttribute("count")]
  public int count;

  [XmlArray("Monsters")]
  [XmlArrayItem("Monster")]
  public int[] monsters;

  [XmlArray("Offsets")]
  [XmlArrayItem("Offset")]
  public float[] offsets;

  [XmlAttribute("type")]
  public eSpawnType spawnType;

  [XmlAttribute("time")]
  public float spawnTime;
}
