/*
 * Loads monster definitions from monsters.xml at Init and indexes them by ID. The indexer returns
 * null for an unknown ID.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MonsterTable : MonoSingleton<MonsterTable> {
  protected MonsterContainer container = null;
  protected Dictionary<int, MonsterData> monstersByID = null;

  public MonsterData this[int id] {
    get {
      return monstersByID != null && monstersByID.ContainsKey(id) ?
        monstersByID[id] : null;
    }
  }

  public override void Init() {
    base.Init();

    string path = "Assets/Resources/Data/monsters.xml";
    Load(path);

    Debug.Log(container.ToString());
  }

  public void Load(string path) {
    container = MonsterContainer.Load(path);
    // Null entries are dropped, and duplicate IDs make ToDictionary throw.
    monstersByID = container.Monsters.
      Where(p => p != null).
      ToDictionary(
          m => m.ID,
          m => m);
  }
}
