// Stand-in for the PoolManager plug-in, which no registry serves: pools by name, each spawning
// copies of its prefabs and taking them back for reuse.
using System.Collections.Generic;
using UnityEngine;

public static class PoolManager {
  public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
}

public class SpawnPool {
  public readonly Dictionary<string, Transform> prefabs = new Dictionary<string, Transform>();

  private readonly List<Transform> spawned = new List<Transform>(), despawned = new List<Transform>();

  public SpawnPool(string poolName) { PoolManager.Pools[poolName] = this; }

  /// <summary>
  /// Takes the object out of the scene as a prefab of this pool, under its name.
  /// </summary>
  public void Add(GameObject prefab) { prefabs[prefab.name] = Engine.Prefab(prefab).transform; }

  /// <summary>
  /// Reuses a despawned copy of the prefab before making a new one.
  /// </summary>
  public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot) {
    Transform t = despawned.Find(d => d.name == prefab.name);
    if (t != null) {
      despawned.Remove(t);
    }
    else {
      t = ((GameObject)Object.Instantiate(prefab.gameObject)).transform;
    }

    t.position = pos;
    t.rotation = rot;
    t.gameObject.SetActive(true);
    spawned.Add(t);
    return t;
  }

  public void Despawn(Transform instance) {
    if (spawned.Remove(instance)) {
      instance.gameObject.SetActive(false);
      despawned.Add(instance);
    }
  }

  public void DespawnAll() {
    foreach (Transform t in spawned.ToArray()) {
      Despawn(t);
    }
  }
}
