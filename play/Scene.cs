// The scene that Unity would load, built in code from the game's own classes, with the tuning
// values; each art asset is a blank placeholder object.
using HutongGames.PlayMaker;
using UnityEngine;

public static class Scene {
  public static void Build() {
    // Build can run again: NewScene destroys the previous objects and resets time and input, and
    // the pools and globals are emptied before anything refills them.
    Engine.NewScene();
    PoolManager.Pools.Clear();
    FsmVariables.GlobalVariables = new FsmVariables();
    // Each global is created by this set, since GetFsmFloat makes a missing one.
    PlayMakerUtil.SetGlobalVariable("offsetY", 0.5f);
    PlayMakerUtil.SetGlobalVariable("offsetZ", 2f);

    GameObject manager = new GameObject("GameManager");
    Constants constants = manager.AddComponent<Constants>();
    constants._PlayerSpeedMax = 5f;
    constants._PlayerAccel = 10f;
    constants._PlayerMaxHP = 100f;
    constants._PlayerConsumeHp = 1f;
    // Hit windows are in animation frames at 30 a second; the perfect window lies inside the good
    // one, so Normal frame 10 falls in both and frame 5 only in good.
    constants._Attacks = new[] {
      Attack(eAttackType.Normal, 8, 12, 4, 16),
      Attack(eAttackType.Pow, 14, 18, 10, 22),
    };
    manager.AddComponent<GameManager>();
    manager.AddComponent<InputManager>();
    manager.AddComponent<MonsterTable>();
    manager.AddComponent<MonsterSpawnManager>();
    PlayMakerFSM game = manager.AddComponent<PlayMakerFSM>();
    game.AddState("Menu", "OnMenu");
    // A state with a time takes FINISHED after that long: Ready moves to Start after 1 s, and
    // Start, with 0, moves to Running on its first Update.
    game.AddState("Ready", "OnReadyGame", null, 1f);
    game.AddState("Start", "OnGameStart", null, 0f);
    game.AddState("Running");
    game.AddState("Paused");
    game.AddState("GameOver", "OnGameOver", null, 1f);
    game.AddState("Result", "ShowGameResult");
    // Menu, added first, is the state entered at Start; "* menu Menu" returns to it from any
    // state.
    Link(game, "Menu play Ready", "Ready FINISHED Start", "Start FINISHED Running", "Running pause Paused",
        "Paused resume Running", "Running gameover GameOver", "GameOver FINISHED Result", "Result play Ready", "* menu Menu");

    GameObject knight = new GameObject("Knight") { tag = "Player" };
    Animation animation = knight.AddComponent<Animation>();
    foreach (string clip in new[] { "Run", "NormalAttack", "PowAttack", "Guard", "Block", "Pow", "Dash" }) {
      animation.AddClip(clip);
    }
    knight.AddComponent<Player>();
    PlayMakerFSM moves = knight.AddComponent<PlayMakerFSM>();
    moves.AddState("Run", null, "Run");
    // 20 / 30 s is 20 animation frames at 30 a second; PowAttack's 30 / 30 s is 30 frames.
    moves.AddState("NormalAttack", null, "NormalAttack", 20 / 30f);
    moves.AddState("PowAttack", null, "PowAttack", 30 / 30f);
    // The state keeps the global FsmFloat object itself, created at 0 if missing, so a later write
    // to perfectGuardTime changes how long PerfectGuard lasts.
    moves.AddState("PerfectGuard", null, "Guard", FsmVariables.GlobalVariables.GetFsmFloat("perfectGuardTime"));
    moves.AddState("NormalGuard", null, "Guard");
    moves.AddState("Block", null, "Block", 0.3f);
    moves.AddState("Pow", null, "Pow");
    moves.AddState("Dash", null, "Dash", 0.5f);
    Link(moves, "Run attack NormalAttack", "PerfectGuard attack NormalAttack", "NormalGuard attack NormalAttack",
        "NormalAttack FINISHED Run", "Run guard PerfectGuard", "PerfectGuard FINISHED NormalGuard", "NormalGuard block Block",
        "Block FINISHED NormalGuard", "PerfectGuard run Run", "NormalGuard run Run", "Block run Run", "Run pow Pow",
        "Pow attack PowAttack", "PowAttack FINISHED Run", "Run dash Dash", "Dash FINISHED Run");
    // The bones are children so that the hierarchy walk in Character.Init lists them by name, and
    // Status reads what hangs under them.
    Child(knight, "Bone_R_Weapon");
    Child(knight, "Bone_L_Shield");

    new GameObject("SpawnPoint") { tag = "Respawn" }.transform.position = new Vector3(20f, 0.5f, 0f);

    GameObject ui = new GameObject("UI");
    ui.AddComponent<UIManager>();
    // Panels start inactive, so nothing on them wakes until they are turned on, and the status
    // lists none of them until then.
    Panel(ui, "MainPanel").AddComponent<UIMenuPanel>();
    Panel(ui, "CreditPanel");
    UIGamePanel inGame = Panel(ui, "InGamePanel").AddComponent<UIGamePanel>();
    inGame.hp = Child(inGame.gameObject, "HP").AddComponent<UISlider>();
    inGame.scoreText = Child(inGame.gameObject, "Score").AddComponent<UILabel>();
    Panel(ui, "PausePanel");
    UIResultPanel result = Panel(ui, "ResultPanel").AddComponent<UIResultPanel>();
    result.scoreText = Child(result.gameObject, "Score").AddComponent<UILabel>();

    GameObject sequences = new GameObject("SequenceManager");
    sequences.AddComponent<SequenceManager>();
    Child(sequences, "Intro").AddComponent<USSequencer>().Duration = 2f;

    GameObject level = new GameObject("LevelManager");
    LevelManager levelManager = level.AddComponent<LevelManager>();
    // An FSM with no states, used here for its variables such as levelNext.
    level.AddComponent<PlayMakerFSM>();
    levelManager._dummyLevel = Child(level, "DummyLevel");
    levelManager.spawningPoint = Child(level, "LevelSpawn").transform;

    SpawnPool enemies = new SpawnPool("Enemy");
    // The path is relative to the working directory; one enemy prefab is made for each monster,
    // named by its prefab attribute.
    foreach (MonsterData data in MonsterContainer.Load("Assets/Resources/Data/monsters.xml").Monsters) {
      GameObject enemy = new GameObject(data.prefabName) { tag = "Enemy" };
      enemy.AddComponent<Enemy>();
      Child(enemy, "HP").AddComponent<UISlider>();
      Child(enemy, "Bone_R_Weapon");
      // Add takes the object out of the scene, so a prefab is never woken or found.
      enemies.Add(enemy);
    }

    SpawnPool effects = new SpawnPool("HitEffect");
    foreach (string name in new[] { "Result_HitGood", "HitGood", "Result_HitPerfect", "HitPerfect", "Normal_Block", "Perfect_Block", "slash", "EnemyDeath" }) {
      effects.Add(new GameObject(name));
    }

    GameObject ground = new GameObject("Ground") { tag = "Level" };
    ground.AddComponent<LevelObject>();
    ground.GetComponent<BoxCollider>().size = new Vector3(20f, 1f, 1f);
    new SpawnPool("GroundPool").Add(ground);

    foreach (string part in new[] { "Weapons/RustDagger", "Weapons/OneHandBone", "Weapons/PirateSword", "Shields/WoodenShield" }) {
      // Served to Resources.Load under a path such as "Prefabs/Parts/Weapons/RustDagger", as an
      // object named by the last part, "RustDagger".
      Resources.Add("Prefabs/Parts/" + part, Engine.Prefab(new GameObject(part.Split('/')[1])));
    }

    foreach (string name in new[] { "Throw_Axe_01", "Throw_Bomb_01", "Throw_Knife_01" }) {
      GameObject throwing = new GameObject(name) { tag = "Throw" };
      throwing.AddComponent<ThrowWeapon>();
      PlayMakerFSM flight = throwing.AddComponent<PlayMakerFSM>();
      flight.AddState("Held");
      flight.AddState("Flying");
      // Flying has no time and no way out, so a thrown weapon stays Flying.
      flight.AddTransition("Held", "shoot", "Flying");
      Resources.Add("Prefabs/Parts/Throws/" + name, Engine.Prefab(throwing));
    }
  }

  private static AttackAttribute Attack(eAttackType type, int perfectBegin, int perfectEnd, int goodBegin, int goodEnd) {
    return new AttackAttribute {
      type = type,
      hits = new[] {
        new HitFrame { type = eAttackResult.HitPerfect, begin = perfectBegin, end = perfectEnd },
        new HitFrame { type = eAttackResult.HitGood, begin = goodBegin, end = goodEnd },
      },
    };
  }

  /// <summary>
  /// Each link is "from event to"; from "*" is any state.
  /// </summary>
  private static void Link(PlayMakerFSM fsm, params string[] links) {
    foreach (string link in links) {
      string[] w = link.Split(' ');
      // "Running pause Paused" adds a transition from Running on the event pause to Paused; a "*"
      // as from becomes null, an any-state transition.
      fsm.AddTransition(w[0] == "*" ? null : w[0], w[1], w[2]);
    }
  }

  private static GameObject Child(GameObject parent, string name) {
    GameObject child = new GameObject(name);
    child.transform.parent = parent.transform;
    return child;
  }

  private static GameObject Panel(GameObject ui, string name) {
    GameObject panel = Child(ui, name);
    panel.AddComponent<UIPanel>();
    // The panel is turned off before the first frame, when SetActive sends nothing; that frame's
    // wake skips it, since Activate does not go into children that are off.
    panel.SetActive(false);
    return panel;
  }
}
