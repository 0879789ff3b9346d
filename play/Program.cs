// The start: builds the scene, runs it at 1/30 s a frame and reads typed commands from standard
// input, one a line, printing after each what a player would see.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

using Object = UnityEngine.Object;

public static class Program {
  /// <summary>
  /// Runs until standard input ends and ReadLine gives null; a blank or all-space line runs no
  /// frame and prints nothing.
  /// </summary>
  public static void Main() {
    Console.WriteLine(Start());
    string line;
    while ((line = Console.ReadLine()) != null) {
      if (line.Trim().Length > 0) {
        Console.WriteLine(Run(line));
      }
    }
  }

  /// <summary>
  /// Builds the scene and runs its first frame.
  /// </summary>
  public static string Start() {
    // Makes every number in the status line use a point, e.g. hp 12.5 rather than 12,5, and parses
    // the wait count the same way on any machine.
    CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
    Scene.Build();
    // The first frame wakes the whole built scene and sends Start, so the first status already
    // shows each FSM in its first state.
    Engine.Frame();
    return Status();
  }

  /// <summary>
  /// Runs one command and returns the status line, or one line that reports what was skipped.
  /// </summary>
  public static string Run(string line) {
    string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    KeyCode key = default(KeyCode);
    int frames = 0;
    // A key command needs exactly two words and a named key; Enum.TryParse also accepts digits, so
    // "down 99" parses, but IsDefined turns it away and it falls to the default.
    bool isKey = w.Length == 2 && Enum.TryParse(w[1], out key) && Enum.IsDefined(key);

    switch (w.Length > 0 ? w[0] : string.Empty) {
    case "down" when isKey:
      Input.Press(key);
      Engine.Frame();
      break;

    case "up" when isKey:
      Input.Release(key);
      Engine.Frame();
      break;

    // Press and release go in separate frames, so scripts see the key go down in one Update and
    // come up in the next.
    case "press" when isKey:
      Input.Press(key);
      Engine.Frame();
      Input.Release(key);
      Engine.Frame();
      break;

    // A count of zero or less runs no frame but still prints the status; a count that is not a
    // whole number falls to the default.
    case "wait" when w.Length == 2 && int.TryParse(w[1], out frames):
      for (int i = 0; i < frames; i++) {
        Engine.Frame();
      }
      break;

    case "send" when w.Length == 3 || w.Length == 4:
    case "hit" when w.Length == 2:
      GameObject target = Find(w[1]);
      if (target == null) {
        return "no such object: " + w[1];
      }

      if (w[0] == "hit") {
        // Acts as if the knight touched the target; no frame runs, so anything the collision
        // starts moves only on a later command.
        GameManager.player.gameObject.SendMessage("OnCollisionEnter", new Collision(target));
      }
      else {
        // The argument goes as a string; Engine.Send converts it to the method's single parameter
        // type, e.g. "2" for an int.
        target.SendMessage(w[2], w.Length == 4 ? w[3] : null);
      }
      break;

    case "pass" when w.Length == 1:
      LevelManager level = LevelManager.instance;
      // Takes the next level piece from the level FSM's levelNext variable and hands its
      // BoxCollider to OnTriggerEnter, as if the knight had entered it.
      GameObject next = level.GetComponent<PlayMakerFSM>().FsmVariables.GetFsmGameObject("levelNext").Value;
      level.gameObject.SendMessage("OnTriggerEnter", next.GetComponent<BoxCollider>());
      break;

    default:
      // Also reached by known words whose guard failed, e.g. "wait x" or "hit" with no name.
      return "unknown command: " + line.Trim();
    }

    return Status();
  }

  /// <summary>
  /// An active object by name or tag; of several, the live one nearest the knight.
  /// </summary>
  private static GameObject Find(string name) {
    // Among active objects that match by name or tag, dead Characters are dropped and the nearest
    // along x wins: with the knight at x 5, matches at 3 and 10 give the one at 3.
    float x = GameManager.player.transform.position.x;
    return Object.FindObjectsOfType<Transform>().Select(t => t.gameObject)
      .Where(g => (g.name == name || g.CompareTag(name)) && (g.GetComponent<Character>() == null || !g.GetComponent<Character>().isDead))
      .OrderBy(g => Math.Abs(g.transform.position.x - x)).FirstOrDefault();
  }

  public static string Status() {
    GameManager game = GameManager.instance;
    Player knight = GameManager.player;
    // Spawned effects keep their prefab's name, so these keys pick them out among all transforms
    // below.
    ICollection<string> effectNames = PoolManager.Pools["HitEffect"].prefabs.Keys;

    // Only panels active in the hierarchy are found, each listed with its sliders' values and its
    // labels' texts.
    IEnumerable<string> panels = Object.FindObjectsOfType<UIPanel>().Select(p => p.name
      + string.Concat(p.GetComponentsInChildren<UISlider>().Select(s => $" hp {s.sliderValue:0.###}"))
      + string.Concat(p.GetComponentsInChildren<UILabel>().Select(l => $" label {l.text}")));
    IEnumerable<string> enemies = Object.FindObjectsOfType<Enemy>().Where(e => !e.isDead)
      .OrderBy(e => e.transform.position.x).Select(e => $"{e.name} x {e.transform.position.x:0.00} hp {e.curHP:0.#}");
    IEnumerable<string> ground = Object.FindObjectsOfType<LevelObject>().Select(l => l.begin).OrderBy(b => b).Select(b => $"{b:0.#}");
    IEnumerable<string> effects = Object.FindObjectsOfType<Transform>().Where(t => effectNames.Contains(t.name))
      .Select(t => t.name + (t.parent != null ? " on " + t.parent.name : " at " + t.position));
    IEnumerable<string> throws = Object.FindObjectsOfType<ThrowWeapon>()
      .Select(t => t.name + (t.transform.parent != null ? " held by " + t.owner.name : $" at x {t.transform.position.x:0.0}"));
    IEnumerable<string> sequences = Object.FindObjectsOfType<USSequencer>().Where(s => s.IsPlaying).Select(s => $"{s.name} {s.RunningTime:0.00}s");

    return $"frame {Time.frameCount} | game {game.GetComponent<PlayMakerFSM>().ActiveStateName}"
      + $" | knight {knight.curState} f{knight.animFrame} at {knight.transform.position} hp {knight.curHP:0.##}/{knight.maxHP:0}"
      + $" weapon {Held(knight, "Bone_R_Weapon")} shield {Held(knight, "Bone_L_Shield")} | score {game.score}"
      + $" | panel {List(panels)} | time {(game.paused ? "paused" : "runs")} | enemies {List(enemies)}"
      + $" | throws {List(throws)} | ground {List(ground)} | effects {List(effects)} | sequence {List(sequences)}";
  }

  private static string Held(Player knight, string bone) {
    // GetComponentsInChildren lists the bone itself first, so Skip(1) leaves what is attached;
    // this gives the first active part's name, or "-" when nothing is attached.
    return knight.transformNames[bone].GetComponentsInChildren<Transform>().Skip(1).Select(t => t.name).FirstOrDefault() ?? "-";
  }

  private static string List(IEnumerable<string> items) {
    return items.Any() ? string.Join(", ", items) : "-";
  }
}
