/*
 * Runs one play session. Awake finds the player, publishes this object and the player as PlayMaker
 * globals, and caches the FSM on this object. Public Start/Stop/Pause/Resume/Retry calls send
 * named events to that FSM, and the handlers in the event_handler region swap UI panels and start
 * spawning. While playing and not paused, Update drains player HP each frame. OnPlayerHit and
 * OnThrowHit first store a classification in attackResult, then the Proc helpers read it for
 * damage, knockback and effects, so it must be set before any of them runs.
 */
using UnityEngine;

public class GameManager : MonoSingleton<GameManager> {
    #region variables
    protected GameObject enemySpawning;

    protected Player _player;

    protected float? lastPosition = null;
    protected float _distanceFromStart = 0;

    protected PlayMakerFSM _FSM;

    protected float prevTimeScale;

    /// <summary>
    /// Null means offsetZ has not been read yet; after the first read the value stays cached even
    /// if the global changes.
    /// </summary>
    protected float? _zCharLayer = null;
    #endregion

    #region properties
    /// <summary>
    /// The tagged "Respawn" object is searched for again on every access until one is found; until
    /// then this returns null.
    /// </summary>
    public Transform spawningPoint {
        get {
            if(enemySpawning == null) {
                enemySpawning = GameObject.FindGameObjectWithTag("Respawn");
            }
            return enemySpawning != null ? enemySpawning.transform : null;
        }
    }

    /// <summary>
    /// Static shortcut that yields null while no GameManager instance exists, so callers must check
    /// before use.
    /// </summary>
    public static Player player {
        get {
            return instance != null ? instance._player : null;
        }
    }

    public float distanceFromStart { get { return _distanceFromStart; } }

    public float zCharLayer {
        get {
            if(_zCharLayer == null) {
                float t = 0f;
                // Falls back to 0 when the PlayMaker global offsetZ is absent.
                PlayMakerUtil.GetGlobalVariable("offsetZ", out t, 0f);

                _zCharLayer = t;
            }

            return _zCharLayer.Value;
        }
    }

    /// <summary>
    /// Effects sit one unit lower on z than characters, e.g. offsetZ 5 puts effects at z 4.
    /// </summary>
    public float zEffectLayer { get { return zCharLayer-1f; } }

    /// <summary>
    /// Total shown to the UI, e.g. distance 120 plus attack 30 gives 150.
    /// </summary>
    public int score
    {
        get {
            return scoreDistance + scoreAttack;
        }
    }

    public int scoreDistance {
        get; protected set;
    }
    public int scoreAttack {
        get; protected set;
    }

    protected PlayMakerFSM fsm
    {
        get {
            return _FSM;
        }
    }


    /// <summary>
    /// Paused is derived purely from Time.timeScale being exactly 0, so anything else that sets the
    /// scale to 0 also reads as paused here.
    /// </summary>
    public bool paused {
        get {
            return Time.timeScale == 0;
        }
        protected set {
            // Without this check a second pause would store 0 as prevTimeScale and resuming could
            // never restore the real speed.
            if(paused == value)
                return; //this is same

            if(value) {
                // Example: scale 0.5 is saved, time stops at 0, and unpausing restores 0.5.
                prevTimeScale = Time.timeScale;
                Time.timeScale = 0;
            }
            else {
                Time.timeScale = prevTimeScale;
            }
        }
    }

    /// <summary>
    /// Written by CheckAttack and CheckHit; ProcHit, ProcGuard and ProcGetHit compute damage and
    /// knockback from whatever value it holds.
    /// </summary>
    public eAttackResult attackResult {
        get; protected set;
    }

    public bool playing {
        get; protected set;
    }
    #endregion

    #region methods
    public static bool IsPlayer(Character c) {
        return player != null && c == player;
    }


    private void Start() {
    }

    private void Awake() {
        _FSM = GetComponent<PlayMakerFSM>();        //set cache

        PlayMakerUtil.SetGlobalVariable("gameManager", this.gameObject);

        //find player
        GameObject go = GameObject.FindGameObjectWithTag("Player");

        if(go == null) {
            Debug.LogError("No Player");
            return;
        }

        // The Player component may sit on a child of the tagged object.
        _player = go.GetComponentInChildren<Player>();

        if(player != null) {
            Vector3 pos = player.transform.localPosition;

            // The y position is replaced only when the offsetY global exists; otherwise the
            // changed copy is discarded and the scene position stays.
            if(PlayMakerUtil.GetGlobalVariable("offsetY", out pos.y, 0f) == true) {
                player.transform.localPosition = pos;
            }

            PlayMakerUtil.SetGlobalVariable("player", player.gameObject);
        }
    }

    private void Update() {
        // Both checks keep HP from draining in menus, on the result screen or while paused.
        if(paused) return;
        if(!playing) return;

        ProcConsumeHp();
    }


    public void StartGame() {
        // Only sends the event; playing becomes true later, when OnGameStart runs.
        SendFsmEvent("play");       //this makes ready -> running
    }

    public void StopGame() {
        // Resetting before unpausing means time scale is restored only after state is cleared; the
        // "menu" event comes last.
        ResetGame();

        paused = false;

        SendFsmEvent("menu");
    }

    /// <summary>
    /// Requires a found player, since player.Reset is called without a null check. Scores are
    /// zeroed but the UI is not told here.
    /// </summary>
    public void ResetGame() {
        if(MonsterSpawnManager.instance != null) {
            MonsterSpawnManager.instance.Reset();
        }

        player.Reset();

        PlayMakerUtil.SetGlobalVariable("playerSpeed", 0f);

        playing = false;

        scoreDistance = 0;
        scoreAttack = 0;
    }

    public void PauseGame() {
        // Early return prevents a duplicate "pause" event and panel switch.
        if(paused) {
            return;
        }

        paused = true;

        SendFsmEvent("pause");

        if(UIManager.instance != null) {
            UIManager.instance.BringIn("PausePanel");
        }
    }

    public void ResumeGame() {
        if(paused == false) {
            return;
        }

        paused = false;

        SendFsmEvent("resume");

        if(UIManager.instance != null) {
            UIManager.instance.BringIn("InGamePanel");
        }
    }

    public void RetryGame() {
        // Clears the session first so the new run starts from zero score and a reset player.
        ResetGame();

        //start game
        StartGame();
    }



    public void SendFsmEvent(string eventName) {
        // Events are silently dropped when this object has no PlayMakerFSM.
        if(fsm == null) {
            return;
        }

        fsm.SendEvent(eventName);
    }

    private void WriteSystemMessage(string msg, float duration) {
        systemMessage = msg;
        // Stores an absolute expiry, e.g. Time.time 10 with duration 1 expires at 11.
        systemMessageTime = Time.time + duration;
    }

    private string systemMessage;
    private float systemMessageTime;

    private void UpdateDistanceRecord() {

    }

    private void ProcConsumeHp() {
        // Drain scales with frame time, e.g. rate 2 and deltaTime 0.016 gives 0.032; a negative
        // rate clamps to 0, so this never heals.
        float v = Mathf.Max(0, Time.deltaTime * Constants.instance._PlayerConsumeHp);

        if(v == 0) {
            return;
        }

        player.OnCosume(v);

        if(UIManager.instance != null) {
            UIManager.instance.OnPlayerDamaged();
        }

        if(player.isDead) {      //player is dead
            OnPlayerDead();
        }
    }

    /// <summary>
    /// Classifies the player's strike from the player's state; any result not in the switch applies
    /// no damage. The kill score is counted before the player death check, so a kill still scores
    /// when the player dies in the same exchange.
    /// </summary>
    private void CheckAttack(Character target) {
        attackResult = GameLogicFuncs.CalcAttackResult(player);

        switch(attackResult) {
        case eAttackResult.Knockback:
            ProcGetHit(target);
            break;

        case eAttackResult.GuardGood:
            ProcGuard(target, false);

            break;
        case eAttackResult.GuardPerfect:
            ProcGuard(target, true);

            break;
        case eAttackResult.HitGood:
        case eAttackResult.HitPerfect:
            ProcHit(target);

            break;
        }

        if(target.isDead) {       //target is dead
            ProcAttackScore(target);
        }

        if(player.isDead) {      //player is dead
            // Returning here skips the system message once the game is over.
            OnPlayerDead();
            return;
        }

        WriteSystemMessage(attackResult.ToString(), 1.0f);
    }

    private void CheckHit(ThrowWeapon weapon) {
        // For thrown weapons only the two guard outcomes block; every other result counts as a hit
        // on the player.
        attackResult = GameLogicFuncs.CalcGuardResult(player.curState);

        switch(attackResult) {
        case eAttackResult.GuardGood:
            ProcGuard(weapon, false);

            break;
        case eAttackResult.GuardPerfect:
            ProcGuard(weapon, true);

            break;

        default:
            ProcGetHit(weapon);

            break;
        }

        // The weapon is destroyed whatever the outcome.
        Destroy(weapon.gameObject);
    }

    private void ProcHit(Character target) {
        // Damage and knockback come from attackResult alone, so HitGood and HitPerfect differ only
        // through GameLogicFuncs.
        float damage = GameLogicFuncs.CalcDamage(attackResult);

        if(target != null) {
            target.knockbackSpeed = GameLogicFuncs.CalcKnockbackSpeed(attackResult);
            target.OnDamage(damage, true);
        }


        if(SequenceManager.isAvailable) {
            SequenceManager.instance.OnHit(attackResult);
        }
    }

    private void ProcGuard(Character target, bool perfect) {
        // Even on a guard the target still takes damage and knockback from the guard result before
        // the player's own guard damage is worked out.
        float damage = GameLogicFuncs.CalcDamage(attackResult);

        if(target != null) {
            target.knockbackSpeed = GameLogicFuncs.CalcKnockbackSpeed(attackResult);
            target.OnDamage(damage, true);
        }

        //get damage with judge
        damage = GameLogicFuncs.CalcGuardDamage(target, perfect);

        // Zero or negative guard damage leaves the player and the HP bar untouched.
        if(damage > 0) {
            player.OnDamage(damage, false);
            if(UIManager.instance != null) {
                UIManager.instance.OnPlayerDamaged();
            }
        }

        if(player.isDead) {      //player is dead
            OnPlayerDead();
            return;
        }

        // The block effect is skipped once the player has died.
        if(SequenceManager.isAvailable) {
            SequenceManager.instance.OnBlock(perfect);
        }
    }

    private void ProcGuard(ThrowWeapon weapon, bool perfect) {
        float damage = GameLogicFuncs.CalcGuardDamage(weapon, perfect);

        // A fully absorbed throw returns before touching the player or the UI.
        if(damage == 0) {
            return;
        }

        player.OnDamage(damage, false);
        if(UIManager.instance != null) {
            UIManager.instance.OnPlayerDamaged();
        }
    }

    /// <summary>
    /// On a Knockback exchange both sides take damage: the target from attackResult, the player
    /// from the target's own damage via the Character overload of CalcDamage.
    /// </summary>
    private void ProcGetHit(Character target) {
        float damage = 0;

        if(target != null) {
            damage = GameLogicFuncs.CalcDamage(attackResult);
            target.knockbackSpeed = GameLogicFuncs.CalcKnockbackSpeed(attackResult);
            target.OnDamage(damage, true);
        }

        damage = GameLogicFuncs.CalcDamage(target); 

        player.OnDamage(damage, true);

        if(UIManager.instance != null) {
            UIManager.instance.OnPlayerDamaged();
        }
    }

    private void ProcGetHit(ThrowWeapon weapon) {
        // Damage is taken from the thrower's stats, not from the weapon itself.
        float damage = GameLogicFuncs.CalcDamage(weapon.owner);

        player.OnDamage(damage, true);

        if(UIManager.instance != null) {
            UIManager.instance.OnPlayerDamaged();
        }
    }

    private void ProcAttackScore(Character target) {
        // Only a dead Enemy with a non-zero score adds points.
        if(target == null || target.isDead == false) {
            return;
        }

        Enemy e = target as Enemy;

        if(e == null) {
            return;
        }

        //add point to player
        if(e.score == 0) {
            return;
        }
        scoreAttack += e.score;

        if(UIManager.isAvailable) {
            // The UI receives the full total, e.g. distance 120 plus attack 30 plus a 10-point
            // kill sends 160.
            UIManager.instance.OnScoreChange(score);
        }
    }

    #region event_handler
    public void OnMenu() {
        if(UIManager.instance != null) {
            UIManager.instance.BringIn("MainPanel");
        }
    }

    public void OnReadyGame() {
        if(UIManager.instance != null) {
            UIManager.instance.DismissAll();
        }

        if(SequenceManager.isAvailable) {
            SequenceManager.instance.OnReadyGame();
        }

        Debug.Log("Game Ready!!!");
    }

    public void OnGameStart() {
        // Setting playing here is what lets Update start draining HP.
        playing = true;

        if(UIManager.instance != null) {
            UIManager.instance.BringIn("InGamePanel");
        }

        if(MonsterSpawnManager.instance != null) {
            MonsterSpawnManager.instance.StartSpawn();
        }
    }

    public void ShowGameResult() {
        // Clearing playing stops the HP drain while the result panel is shown.
        playing = false;

        if(UIManager.instance != null) {
            UIManager.instance.BringIn("ResultPanel");
        }
    }

    public void OnGameOver() {
    }
    #endregion

    public void OnPlayerHit(Character target) {
        CheckAttack(target);
    }

    public void OnThrowHit(ThrowWeapon weapon) {
        CheckHit(weapon);
    }

    public void OnPlayerDead() {
        // Spawning is stopped before the FSM moves to game over.
        if(MonsterSpawnManager.instance != null) {
            MonsterSpawnManager.instance.StopAll();
        }

        SendFsmEvent("gameover");
    }

    #region for_button
    /// <summary>
    /// Only plays the slash effect; the attack itself is triggered by OnAttackPressed.
    /// </summary>
    public void OnAttack() {
        if(SequenceManager.isAvailable) {
            SequenceManager.instance.OnAttack();
        }
    }

    public void OnAttackPressed() {
        InputManager.OnAttackButtonPressed();
    }

    public void OnGuardPressed() {
        InputManager.OnGuardButtonPressed();
    }

    public void OnGuardReleased() {
        InputManager.OnGuardButtonReleased();
    }
    #endregion
    #endregion
}
