/*
 * Keeps a rolling row of ground segments taken from the "GroundPool" pool, held in PlayMaker FSM
 * GameObject variables named after the eLevelState values. Start removes the dummy level, spawns
 * the current segment at x 0 and the next right after it. When the next segment's trigger enters
 * this object's box, Switch despawns the oldest segment, moves each slot back one and spawns a new
 * segment after the last. Segments line up end to end by LevelObject.end.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(BoxCollider))]
public class LevelManager : MonoSingleton<LevelManager> {
    public enum eLevelState {
        levelRemove,
        levelPrev,
        levelCur,
        levelNext,
    }

    #region variables
    /// <summary>
    /// Scene placeholder destroyed at Start before real segments spawn.
    /// </summary>
    public GameObject _dummyLevel;

    public Transform spawningPoint;

    protected BoxCollider _viewArea;

    protected PlayMakerFSM _fsm;

    /// <summary>
    /// Always 4; the enum order is the slot order, oldest first, that Switch shifts through.
    /// </summary>
    protected readonly int levelCount = Enum.GetNames(typeof(eLevelState)).Length;

    /// <summary>
    /// Each slot holds the FSM variable object from GetFsmGameObject, and Spawn and Switch write
    /// through its Value.
    /// </summary>
    private HutongGames.PlayMaker.FsmGameObject[] levels;
    #endregion

    #region properties
    protected PlayMakerFSM fsm { get { return _fsm; } }

    protected GameObject dummyLevel { get { return _dummyLevel; } }

    /// <summary>
    /// Null before Init has run or when the slot or its object is missing.
    /// </summary>
    public GameObject curLevel {
        get {
            if(levels == null) {
                return null;
            }

            HutongGames.PlayMaker.FsmGameObject go = levels[(int)eLevelState.levelCur];

            if(go == null) {
                return null;
            }

            return go.Value;
        }
    }

    protected GameObject nextLevel {
        get {
            if(levels == null) {
                return null;
            }

            HutongGames.PlayMaker.FsmGameObject go = levels[(int)eLevelState.levelNext];

            if(go == null) {
                return null;
            }

            return go.Value;
        }
    }
    #endregion

    #region methods
    // Use this for initialization
    void Start() {
        //destory dummy
        DestroyImmediate(dummyLevel);

        UpdateViewArea();

        Init();
    }

    // Called when a new scene and all game objects in it have been initialized
    void Awake() {
        //cache
        _fsm = GetComponent<PlayMakerFSM>();
        _viewArea = GetComponent<BoxCollider>();
    }

    // Update is called once per frame
    void Update() {
    }

    private void UpdateViewArea() {
        if(_viewArea == null) {
            return;
        }
    }


    //level variables
    private void Init() {
        // The FSM must define GameObject variables whose names match the enum names exactly.
        levels = new HutongGames.PlayMaker.FsmGameObject[levelCount];
        for(int i = 0; i < levelCount; i++) {
            string key = ((eLevelState)i).ToString();
            levels[i] = fsm.FsmVariables.GetFsmGameObject(key);
        }

        //first spawn
        Spawn(0, levels[(int)eLevelState.levelCur]);
        // The next segment begins where the current ends, e.g. current at x 0 with box width 20
        // puts next at x 20.
        Spawn(levels[(int)eLevelState.levelCur], levels[(int)eLevelState.levelNext]);
    }

    public void Reset() {
    }

    private void Spawn(HutongGames.PlayMaker.FsmGameObject prev, HutongGames.PlayMaker.FsmGameObject go) {
        float p = 0;

        // Without a previous segment, the new one starts at x 0; otherwise the previous object
        // must carry a LevelObject.
        if(prev != null && prev.Value != null) {
            p = prev.Value.GetComponent<LevelObject>().end;
        }

        Spawn(p, go);
    }

    private void Spawn(float position, HutongGames.PlayMaker.FsmGameObject go) {
        SpawnPool pool;

        string pName = "GroundPool";

        if(PoolManager.Pools.TryGetValue(pName, out pool) == false) {
            Debug.Log("PoolManager does not contain a pool named " + pName);
            return;
        }

        // Spawns at spawningPoint, then only x is overridden, so y and z come from spawningPoint.
        Transform clone = pool.Spawn(pool.prefabs["Ground"], spawningPoint.position, spawningPoint.rotation);

        if(clone == null) {
            Debug.Log("Failed to spawn ");
            return;
        }

        clone.position = new Vector3(position, clone.position.y, clone.position.z);

        go.Value = clone.gameObject;
    }

    private void Despawn(HutongGames.PlayMaker.FsmGameObject go) {
        if(go == null || go.Value == null) {
            return;
        }

        SpawnPool pool;

        string pName = "GroundPool";

        if(PoolManager.Pools.TryGetValue(pName, out pool) == false) {
            Debug.Log("PoolManager does not contain a pool named " + pName);
            return;
        }

        pool.Despawn(go.Value.transform);
    }

    /// <summary>
    /// Example: remove R, prev A, cur B, next C ending at x 60. R is despawned, the slots become
    /// remove A, prev B, cur C, and the next slot, still holding C, is replaced by a new segment
    /// starting at x 60.
    /// </summary>
    public void Switch() {
        HutongGames.PlayMaker.FsmGameObject end = null;

        //remove first
        Despawn(levels[(int)eLevelState.levelRemove]);

        for(int i = 1 ; i < levelCount ; i++) {
            // Missing slots are skipped instead of breaking the shift.
            if(levels[i-1] == null || levels[i] == null) {
                continue;
            }

            levels[i-1].Value = levels[i].Value;

            end = levels[i];
        }

        if(end != null && end.Value != null) {
            Spawn(end.Value.GetComponent<LevelObject>().end, end);
        }
    }
    #endregion

    #region collision
    void OnTriggerEnter(Collider trigger)
    {
        // Only the segment currently in the next slot triggers a switch, so other colliders or a
        // second entry of an older segment do nothing.
        if(trigger.tag != "Level" || trigger.gameObject != nextLevel) {
            return;
        }

        Switch();
    }
    #endregion
}
