using System.Xml.Serialization;

/// <summary>
/// One monster's stats; prefabName names its prefab in the "Enemy" pool.
/// </summary>
public class MonsterData {
  [XmlAttribute("id")]
  public int ID;

  [XmlAttribute("hp")]
  public float hp;

  [XmlAttribute("atk")]
  public float atk;

  [XmlAttribute("accel")]
  public float accel;

  [XmlAttribute("speed")]
  public float speed;

  [XmlAttribute("score")]
  public int score;

  [XmlAttribute("prefab")]
  public string prefabName;
}
