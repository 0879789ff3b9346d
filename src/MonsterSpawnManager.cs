/*
 * Loads wave definitions from spawns.xml, keyed by ID, and the wave sequence from orders.xml, then
 * steps through that sequence one wave at a time. Each wave draws its monsters from the "Enemy"
 * pool at the game's spawning point and tracks their transforms. The next wave starts when a timed
 * wave's countdown runs out in Update, or when OnDead removes the last tracked instance. Nothing
 * appears until StartSpawn is called.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MonsterSpawnManager :
  MonoSingleton<MonsterSpawnManager>
{
  /// <summary>
  /// This flag gates only Spawn. While it is false, Next can still advance index, but no monsters
  /// are created and no timer is set.
  /// </summary>
  protected bool started = false;
  protected Dictionary<int, MonsterSpawn> spawns = null;
  /// <summary>
  /// index is the position in orders and is -1 before the first wave.
  /// </summary>
  protected int[] orders = null;
  protected int index = -1;
  protected MonsterSpawn current = null;
  /// <summary>
  /// This holds the seconds left on a timed wave; null means no countdown is running.
  /// </summary>
  protected float? duration = null;

  /// <summary>
  /// A set keyed by transform, so a repeated or unknown death report changes nothing.
  /// </summary>
  protected HashSet<Transform> instances
    = new HashSet<Transform>();

  /// <summary>
  /// This returns null for an unknown ID and when spawns failed to load.
  /// </summary>
  public MonsterSpawn this[int id] {
    get {
      return spawns != null && spawns.ContainsKey(id) ?
        spawns[id] : null;
    }
  }

  public override void Init() {
    base.Init();

    string spwansPath = "Assets/Resources/Data/spawns.xml";
    string ordersPath = "Assets/Resources/Data/orders.xml";

    var spawnData = MonsterSpawnContainer.Load(spwansPath);
    if (spawnData != null) {
      // ToDictionary throws if two waves share an ID.
      spawns = spawnData.Spawns.ToDictionary(
          p => p.ID,
          p => p);
    }

    var orderData = MonsterSpawnOrder.Load(ordersPath);
    if (orderData != null) {
      // File order is kept, and a repeated ID runs that wave again.
      orders = orderData.Orders.Select(p => p.ID).ToArray();
    }

    Debug.Log(spawnData?.ToString());
    Debug.Log(orderData?.ToString());
  }

  private void Update() {
    UpdateSpawning();
  }

  private void UpdateSpawning() {
    if (duration == null)
    {
      return;
    }

    this.duration -= Time.deltaTime;
    if (duration <= 0)
    {
      this.duration = null;

      Next();
    }
  }

  /// <summary>
  /// This rewinds to before the first wave and leaves started unchanged.
  /// </summary>
  public void Reset() {
    DespawnAll();
    index = -1;
    current = null;
    duration = null;
  }

  /// <summary>
  /// started is set first because Spawn returns early without it.
  /// </summary>
  public void StartSpawn() {
    started = true;
    Reset();
    Next();
  }

  /// <summary>
  /// Living enemies are stopped but not despawned or untracked, and any running countdown keeps
  /// going.
  /// </summary>
  public void StopAll() {
    foreach (var instance in instances) {
      Character c = instance.GetComponent<Character>();
      if (c == null || c.isDead) {
        continue;
      }

      c.Stop();
    }

    started = false;
  }

  private void Next() {
    ++index;
    // Past the end of the sequence, index keeps growing on later calls and nothing spawns.
    if (orders == null || index >= orders.Length) {
      current = null;
      return;
    }

    int id = orders[index];
    // An id missing from spawns.xml yields null, so that wave is silently passed over.
    current = this[id];
    if (current == null) {
      // Each unknown ID adds one level of recursion.
      Next();
      return;
    }

    Spawn();
  }

  private void Spawn() {
    if (current == null || !started) {
      return;
    }

    // current.monsters and current.offsets need at least count entries each.
    for (int i = 0; i < current.count; ++i) {
      int monsterID = current.monsters[i];
      var monster = MonsterTable.instance[monsterID];
      if (monster == null) {
        continue;
      }

      Spawn(monster, current.offsets[i]);
    }

    // Death-triggered advancing still applies to timed waves. If a 10-second wave is cleared at 4
    // seconds, OnDead starts the next wave at once and the new Spawn replaces the timer. Leftovers
    // from earlier timed waves also count in instances.
    if (current.spawnType == eSpawnType.Time) {
      duration = current.spawnTime;
    }
    else {
      duration = null;
    }

    // A wave without a timer that spawned nothing has no death to wait for.
    if (duration == null && instances.Count == 0) {
      Next();
    }
  }

  private void Spawn(MonsterData data, float offset) {
    const string poolName = "Enemy";
    SpawnPool pool;
    if (!PoolManager.Pools.TryGetValue(poolName, out pool)) {
      Debug.Log($"PoolManager does not contain a pool named {poolName}");
      return;
    }

    // The prefab is chosen by the monster's prefabName within the pool.
    var prefab = pool.prefabs[data.prefabName];

    var instance = pool.Spawn(prefab,
        GameManager.instance.spawningPoint.position,
        GameManager.instance.spawningPoint.rotation);

    instance.position += new Vector3(offset, 0, 0);

    Enemy enemy = instance.GetComponent<Enemy>();
    if (enemy != null)
    {
      enemy.SetData(data);
    }

    // The transform is tracked even when it has no Enemy component.
    instances.Add(instance);
  }

  private void DespawnAll() {
    const string poolName = "Enemy";
    SpawnPool pool;
    if (!PoolManager.Pools.TryGetValue(poolName, out pool)) {
      Debug.Log($"PoolManager does not contain a pool named {poolName}");
      return;
    }

    pool.DespawnAll();

    instances.Clear();

    Debug.Log("Despawn All");
  }

  /// <summary>
  /// Transforms cleared by Reset, or never spawned here, are ignored.
  /// </summary>
  public void OnDead(Transform instance) {
    if (!instances.Contains(instance)) {
      return;
    }

    instances.Remove(instance);

    if (instances.Count == 0) {
      // Spawn next instances.
      Next();
    }
  }
}
