/*
 * Plays the game through text commands and checks the status line that each command returns.
 * Program.Start resets the game and Program.Run applies one command. The status is a " | "-joined
 * list of named parts, such as game, knight, enemies, panel and ground, which the helpers below
 * split and parse. Because the game is shared static state, each test starts with Program.Start or
 * Play and then relies on the order of its own commands.
 */
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using HutongGames.PlayMaker;
using UnityEngine;
using Xunit;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a job of ../shared/JOBS.md, played through play/ as a player would.
/// </summary>
public class JobTests {
  /// <summary>
  /// Starts the game and runs the commands; returns the last status line.
  /// </summary>
  internal static string Play(params string[] commands) {
    // Start resets the game, so two calls to Play never share progress; with no commands, the
    // start status is returned.
    string status = Program.Start();
    foreach (string command in commands) {
      // Each command overwrites the status, so only the state after the last command reaches the
      // caller.
      status = Program.Run(command);
    }

    return status;
  }

  /// <summary>
  /// Leaves the menu and waits 31 frames; the first test shows that this reaches game Running with
  /// one goblin at x 20.
  /// </summary>
  internal static readonly string[] Started = { "send MainPanel OnStart", "wait 31" };

  internal static string Part(string status, string name) {
    // Matches on the name plus a space, so "panel" never matches a longer part name; First throws
    // when no part has that name.
    return status.Split(" | ").First(p => p.StartsWith(name + " "));
  }

  internal static float Number(string status, string pattern) {
    // Parses with the invariant culture so that the '.' in the status reads the same on any
    // locale.
    return float.Parse(Regex.Match(status, pattern).Groups[1].Value, CultureInfo.InvariantCulture);
  }

  internal static float KnightHp(string status) {
    // The slash ties the match to the "hp current/max" form, so the InGamePanel's "hp 1" is never
    // read as the knight's hp.
    return Number(status, @"knight .* hp ([\d.]+)/");
  }

  [Fact]
  public void MenuStartsTheGameAndShowsCredits() {
    string status = Program.Start();
    Assert.Contains("game Menu", status);
    Assert.Equal("panel MainPanel", Part(status, "panel"));
    // OnCredit is sent straight from the menu and swaps MainPanel for CreditPanel.
    Assert.Equal("panel CreditPanel", Part(Program.Run("send MainPanel OnCredit"), "panel"));

    // Restarts so that the credits panel doesn't carry over into the start sequence.
    Program.Start();
    status = Program.Run("send MainPanel OnStart");
    Assert.Contains("game Ready", status);
    Assert.Equal("panel -", Part(status, "panel"));

    // The InGamePanel's "hp 1" is the knight's full hp as a fraction; the drain test compares it
    // with hp / 100.
    status = Program.Run("wait 31");
    Assert.Contains("game Running", status);
    Assert.Equal("panel InGamePanel hp 1 label 0", Part(status, "panel"));
    Assert.Equal("enemies Goblin x 20.00 hp 20", Part(status, "enemies"));
  }

  [Fact]
  public void KeysAndButtonsDriveTheKnight() {
    Play(Started);
    Assert.Contains("knight Dash", Program.Run("press RightArrow"));
    Assert.Contains("knight Run", Program.Run("wait 15"));
    // A guard that has just been pressed is perfect; six frames later, at 30 frames a second, 0.2
    // s have passed, the tuned perfectGuardTime, and it is normal.
    Assert.Contains("knight PerfectGuard", Program.Run("down LeftArrow"));
    Assert.Contains("knight NormalGuard", Program.Run("wait 6"));
    Assert.Contains("knight Run", Program.Run("up LeftArrow"));
    // Holding Down charges Pow; only releasing Down starts the PowAttack.
    Assert.Contains("knight Pow", Program.Run("down DownArrow"));
    Assert.Contains("knight Pow", Program.Run("wait 3"));
    Assert.Contains("knight PowAttack", Program.Run("up DownArrow"));
    Assert.Contains("knight Run", Program.Run("wait 30"));

    // Releasing Left outside a guard leaves the attack running.
    Program.Run("press Space");
    Program.Run("down LeftArrow");
    Assert.Contains("knight NormalAttack", Program.Run("up LeftArrow"));
    Program.Run("wait 20");

    // Digit keys switch equipment: 1 to 3 pick a weapon, and 0 toggles the shield off and back on.
    Assert.Contains("weapon OneHandBone shield WoodenShield", Program.Run("press Alpha2"));
    Assert.Contains("weapon PirateSword", Program.Run("press Alpha3"));
    Assert.Contains("weapon RustDagger", Program.Run("press Alpha1"));
    Assert.Contains("shield -", Program.Run("press Alpha0"));
    Assert.Contains("shield WoodenShield", Program.Run("press Alpha0"));

    // The GameManager's events drive the same guard and attack states as the keys.
    Assert.Contains("knight PerfectGuard", Program.Run("send GameManager OnGuardPressed"));
    Assert.Contains("knight Run", Program.Run("send GameManager OnGuardReleased"));
    Assert.Contains("knight NormalAttack", Program.Run("send GameManager OnAttackPressed"));
  }

  [Fact]
  public void ContactIsDecidedByGuardAndAttackTiming() {
    string status = Play(Started);
    float hp = KnightHp(status);

    // Running: a knockback; the goblin (attack 5) hurts the knight and takes the knight's 10.
    status = Program.Run("hit Enemy");
    // The tolerance of three decimals absorbs float error in the hp sum.
    Assert.Equal(hp - 5, KnightHp(status), 3);
    // The knight's 10 takes the goblin from 20 to 10, and the goblin's x reads 20.00 in the same
    // status.
    Assert.Contains("Goblin x 20.00 hp 10", status);
    Assert.True(Number(Program.Run("wait 3"), @"Goblin x ([\d.]+)") > 20f);

    // Perfect guard: the knight loses nothing and the goblin keeps its 10 hp.
    status = Program.Run("down LeftArrow");
    hp = KnightHp(status);
    status = Program.Run("hit Enemy");
    Assert.Equal(hp, KnightHp(status), 3);
    Assert.Contains("hp 10", Part(status, "enemies"));

    // After six frames the guard is normal; a hit costs the knight 3 hp and shows Block.
    hp = KnightHp(Program.Run("wait 6"));
    status = Program.Run("hit Enemy");
    Assert.Equal(hp - 3, KnightHp(status), 3);
    Assert.Contains("knight Block", status);

    Program.Run("up LeftArrow");
    Program.Run("press Space");
    // Space plus eight frames reaches frame 10 of the normal attack, which the test expects to
    // land as a scoring hit.
    status = Program.Run("wait 8");
    Assert.Contains("knight NormalAttack f10", status);
    status = Program.Run("hit Enemy");
    Assert.Contains("score 100", status);
    Assert.EndsWith("label 100", Part(status, "panel"));
  }

  [Fact]
  public void ThrowsAreCancelledGuardedOrHit() {
    Play(Started);
    // ShootReady puts a throw in the goblin's hand; hitting the goblin then clears it.
    Assert.Matches("throws Throw_\\w+ held by Goblin", Program.Run("send Enemy ShootReady"));
    Assert.Contains("throws -", Program.Run("hit Enemy"));

    Program.Run("send Enemy ShootReady");
    string status = Program.Run("send Enemy Shoot");
    // A throw that has been shot starts at the goblin's x 20 and hurts the knight by 5 like a body
    // hit, or by 0 and 3 under perfect and normal guard.
    Assert.Matches("throws Throw_\\w+ at x 20.0", status);
    float hp = KnightHp(status);
    status = Program.Run("hit Throw");
    Assert.Equal(hp - 5, KnightHp(status), 3);
    Assert.Contains("throws -", status);

    hp = KnightHp(Program.Run("down LeftArrow"));
    Program.Run("send Enemy ShootReady");
    Program.Run("send Enemy Shoot");
    Assert.Equal(hp, KnightHp(Program.Run("hit Throw")), 3);

    hp = KnightHp(Program.Run("wait 6"));
    Program.Run("send Enemy ShootReady");
    Program.Run("send Enemy Shoot");
    status = Program.Run("hit Throw");
    Assert.Equal(hp - 3, KnightHp(status), 3);
    Assert.Contains("knight Block", status);
  }

  [Fact]
  public void DrainKillsTheKnightAndShowsTheResult() {
    // Two running hits kill the goblin (20 - 10 - 10 = 0) and cost the knight 5 each.
    float hp = KnightHp(Play(Started));
    Program.Run("hit Enemy");
    string status = Program.Run("hit Enemy");
    Assert.Contains("score 100", status);

    status = Program.Run("wait 30");
    // Worked example: 100 - 10 - 1 = 89 after 30 frames, one hp lost to drain over one second.
    Assert.Equal(hp - 10 - 1, KnightHp(status), 3);
    Assert.Equal(KnightHp(status) / 100, Number(status, @"InGamePanel hp ([\d.]+)"), 3);

    // 3000 frames are 100 s of drain, enough to empty the hp and reach the result screen.
    status = Program.Run("wait 3000");
    Assert.Contains("game Result", status);
    Assert.Contains("hp 0/100", status);
    Assert.Equal("panel ResultPanel label 100", Part(status, "panel"));
    // Enemies stop moving once the result is shown.
    Assert.Equal(Part(status, "enemies"), Part(Program.Run("wait 30"), "enemies"));
  }

  [Fact]
  public void PauseStopsTimeAndResumeGoesOn() {
    Play(Started);
    Program.Run("send GameManager PauseGame");
    // A second PauseGame while paused leaves the game paused.
    string paused = Program.Run("send GameManager PauseGame");
    Assert.Contains("game Paused", paused);
    Assert.Equal("panel PausePanel", Part(paused, "panel"));
    Assert.Contains("time paused", paused);

    // 200 paused frames change neither hp nor enemies.
    string later = Program.Run("wait 200");
    Assert.Equal(KnightHp(paused), KnightHp(later));
    Assert.Equal(Part(paused, "enemies"), Part(later, "enemies"));
    Assert.Contains("game Paused", later);

    string resumed = Program.Run("send GameManager ResumeGame");
    Assert.Contains("game Running", resumed);
    Assert.Contains("panel InGamePanel", resumed);
    Assert.Contains("time runs", resumed);
    // The Skeleton comes within 160 running frames, as in the waves test, so the paused frames did
    // not advance the wave timer.
    Assert.DoesNotContain("Skeleton", Program.Run("wait 130"));
    Assert.Contains("Skeleton", Program.Run("wait 30"));
  }

  [Fact]
  public void ResultRetriesOrExits() {
    Play(Started);
    Program.Run("hit Enemy");
    Program.Run("hit Enemy");
    Program.Run("wait 3000");

    // Retry resets hp, score and enemies and returns to Ready, and the next 31 frames bring a new
    // goblin.
    string status = Program.Run("send ResultPanel OnRetry");
    Assert.Contains("game Ready", status);
    Assert.Contains("hp 100/100", status);
    Assert.Contains("score 0", status);
    Assert.Contains("enemies -", status);
    status = Program.Run("wait 31");
    Assert.Equal("panel InGamePanel hp 1 label 0", Part(status, "panel"));
    Assert.Matches(@"enemies Goblin x [\d.]+ hp 20 \|", status);

    // 3100 frames drain the knight to the result screen again before Exit is tried.
    Program.Run("wait 3100");
    status = Program.Run("send ResultPanel OnExit");
    Assert.Contains("game Menu", status);
    Assert.Equal("panel MainPanel", Part(status, "panel"));
    Assert.Contains("hp 100/100", status);
    Assert.Contains("enemies -", status);
  }

  [Fact]
  public void WavesComeByTimeAndByDeaths() {
    Play(Started);
    // Accel 2 up to speed 3: 2.25 units in the first 1.5 s, then 3 a second.
    Assert.InRange(Number(Program.Run("wait 90"), @"Goblin x ([\d.]+)"), 13f, 13.5f);

    // Wave 1 is timed; the order that spawns.xml lacks is skipped; wave 2 brings one Skeleton,
    // its unknown monster skipped.
    string status = Program.Run("wait 70");
    Assert.Matches(@"enemies Goblin x [\d.]+ hp 20, Skeleton x [\d.]+ hp 30 \|", status);

    // Two hits of 10 kill the 20-hp goblin, leaving the Skeleton.
    Program.Run("hit Enemy");
    status = Program.Run("hit Enemy");
    Assert.Matches(@"enemies Skeleton x [\d.]+ hp 30 \|", status);

    // Three hits kill the 30-hp Skeleton, and that death brings the next wave's two goblins at x
    // 20 and 22.
    Program.Run("hit Enemy");
    Program.Run("hit Enemy");
    status = Program.Run("hit Enemy");
    Assert.Equal("enemies Goblin x 20.00 hp 20, Goblin x 22.00 hp 20", Part(status, "enemies"));

    // Wave 3's time runs out onto the end of the orders.
    Assert.Equal(2, Part(Program.Run("wait 100"), "enemies").Split(',').Length);
    // Four hits kill both goblins; the score ends at 550.
    for (int i = 0; i < 4; i++) {
      status = Program.Run("hit Enemy");
    }
    Assert.Contains("score 550", status);
    // No orders remain, so 200 more frames bring no enemies.
    Assert.Contains("enemies -", Program.Run("wait 200"));
  }

  [Fact]
  public void GroundStreamsAhead() {
    string status = Program.Start();
    // The ground starts with two pieces 20 apart.
    Assert.Equal("ground 0, 20", Part(status, "ground"));
    // An unknown object name returns an error string in place of a status.
    Assert.Equal("no such object: DummyLevel", Program.Run("send DummyLevel Reset"));
    Assert.Equal("ground 0, 20, 40", Part(Program.Run("pass"), "ground"));
    Assert.Equal("ground 0, 20, 40, 60", Part(Program.Run("pass"), "ground"));
    // Each pass adds a piece 20 further on; past four pieces the first is dropped.
    Assert.Equal("ground 20, 40, 60, 80", Part(Program.Run("pass"), "ground"));
  }

  [Fact]
  public void EffectsAndSequencesPlay() {
    Play(Started);
    Assert.Equal("effects slash on Knight", Part(Program.Run("send GameManager OnAttack"), "effects"));

    Program.Run("down LeftArrow");
    // The block effect names the guard result: Perfect_Block, then Normal_Block after six frames.
    Assert.EndsWith("Perfect_Block on Knight", Part(Program.Run("hit Enemy"), "effects"));
    Program.Run("wait 6");
    Assert.EndsWith("Normal_Block on Knight", Part(Program.Run("hit Enemy"), "effects"));
    Program.Run("up LeftArrow");
    Program.Run("press Space");
    Program.Run("wait 8");
    // A perfect hit plays a result effect and a hit effect on the knight; the killing hit adds
    // EnemyDeath at the goblin's position.
    Assert.EndsWith("Result_HitPerfect on Knight, HitPerfect on Knight", Part(Program.Run("hit Enemy"), "effects"));
    Assert.Matches(@"EnemyDeath at \([\d.]+, 0.5, 2.0\)", Part(Program.Run("hit Enemy"), "effects"));

    // Sequence time counts 15 frames as 0.50 s; playing Intro again resets it to 0.00s.
    Assert.Equal("sequence Intro 0.00s", Part(Program.Run("send SequenceManager Play Intro"), "sequence"));
    Assert.Equal("sequence Intro 0.50s", Part(Program.Run("wait 15"), "sequence"));
    Assert.Equal("sequence Intro 0.00s", Part(Program.Run("send SequenceManager Play Intro"), "sequence"));
    // After Play Outro the status still reads Intro at 0.00s.
    Assert.Equal("sequence Intro 0.00s", Part(Program.Run("send SequenceManager Play Outro"), "sequence"));
  }

  [Fact]
  public void TuningReachesTheGlobals() {
    string status = Program.Start();
    FsmVariables globals = FsmVariables.GlobalVariables;
    // Tuning values are read back from the PlayMaker global variables after Start.
    Assert.Equal(5f, globals.FindFsmFloat("playerMaxSpeed").Value);
    Assert.Equal(10f, globals.FindFsmFloat("playerAccel").Value);
    Assert.Equal(2f, globals.FindFsmFloat("playerGuardResist").Value);
    Assert.Equal(0.2f, globals.FindFsmFloat("perfectGuardTime").Value);
    Assert.Equal(eAttackType.Pow, Constants.instance.GetAttack(eAttackType.Pow).type);
    // eAttackType.Max has no attack entry, so GetAttack returns null.
    Assert.Null(Constants.instance.GetAttack(eAttackType.Max));

    Assert.Contains("knight Run f1 at (0.0, 0.5, 0.0)", status);
    // The gameManager and player globals point at the live GameManager and player objects.
    Assert.Same(GameManager.instance.gameObject, globals.GetFsmGameObject("gameManager").Value);
    Assert.Same(GameManager.player.gameObject, globals.GetFsmGameObject("player").Value);
  }
}
