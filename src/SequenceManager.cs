/*
 * Plays uSequencer sequences found among its children and spawns effects from the "HitEffect"
 * pool. Hit, block and attack effects are parented to the player and keep the prefab's local
 * position, scale and rotation, so they stay at their authored offset from the player. The enemy
 * death effect is placed in world space at the dead character's position on the character z layer.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;


public class SequenceManager : MonoSingleton<SequenceManager> {
    protected SpawnPool _hitEffectPool;

    protected Dictionary<string, USSequencer> sequences;
    protected USSequencer current;

    /// <summary>
    /// The pool lookup repeats on every access until the pool is found.
    /// </summary>
    protected SpawnPool hitEffectPool {
        get {
            if(_hitEffectPool == null) {
                PoolManager.Pools.TryGetValue("HitEffect", out _hitEffectPool);
            }

            return _hitEffectPool;
        }
    }

    void Awake() {
        // Inactive children are included; two sequences with the same name make ToDictionary
        // throw.
        sequences = GetComponentsInChildren<USSequencer>(true).Where(p => p != null).ToDictionary(p => p.name, p => p);
    }

    public void Play(string name) {
        USSequencer seq = null;
        // Unknown names are ignored; current records the last sequence started.
        if(sequences.TryGetValue(name, out seq) == false) {
            return;
        }

        seq.Stop();

        seq.Play();

        current = seq;
    }

    public void OnHit(eAttackResult result) {
        // Spawns two effects, e.g. HitPerfect gives Result_HitPerfect and HitPerfect; any missing
        // prefab is skipped without error.
        Spawn(string.Format("Result_{0}", result.ToString()), GameManager.player.transform);

        Spawn(result.ToString(), GameManager.player.transform);
    }

    void Spawn(string prefabName, Transform parent) {
        if(hitEffectPool == null) {
            return;
        }

        Transform prefab = null;
        hitEffectPool.prefabs.TryGetValue(prefabName, out prefab);
        if(prefab == null) {
            return;
        }

        // Spawned at the origin, then the parent and the local transform values from the prefab
        // place it.
        Transform clone = hitEffectPool.Spawn(prefab, Vector3.zero, Quaternion.identity); 
        
        clone.parent = GameManager.player.transform;
        clone.localPosition = prefab.localPosition;
        clone.localScale = prefab.localScale;
        clone.localRotation = prefab.localRotation;
    }


    public void OnDead(Character sender) {
        //play effect
        if(hitEffectPool != null) {
            Transform prefab = null;
            hitEffectPool.prefabs.TryGetValue("EnemyDeath", out prefab);
            if(prefab != null) {
                //find position
                Vector3 pos = sender.transform.position;
                // Only z is replaced, so the effect keeps the character's x and y.
                pos.z = GameManager.instance.zCharLayer;

                hitEffectPool.Spawn(prefab, pos, Quaternion.identity);
            }
        }
    }

    public void OnBlock(bool perfect) {
        // Prefab names are "Perfect_Block" or "Normal_Block".
        Spawn(string.Format("{0}_Block", (perfect ? "Perfect" : "Normal")), GameManager.player.transform);
    }

    public void OnAttack() {
        Spawn("slash", GameManager.player.transform);
    }

    public void OnReadyGame() {

    }
}
