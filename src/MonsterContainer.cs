using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// The monsters of monsters.xml.
/// </summary>
[XmlRoot("MonsterContainer")]
public class MonsterContainer {
  [XmlArray("Monsters")]
  [XmlArrayItem("Monster")]
  public List<MonsterData> Monsters
    = new List<MonsterData>();

  public static MonsterContainer Load(string path) {
    return XmlUtil.Deserialize<MonsterContainer>(path);
  }

  /// <summary>
  /// One monster per line, used for the debug log at startup.
  /// </summary>
  public override string ToString() {
    System.Text.StringBuilder sb = new System.Text.StringBuilder();

    foreach (var item in Monsters) {
      sb.Append($"{item.ID} {item.prefabName}: hp {item.hp}, atk {item.atk}, accel {item.accel}, speed {item.speed}, score {item.score}");
      sb.Append("\n");
    }

    return sb.ToString();
  }
}
