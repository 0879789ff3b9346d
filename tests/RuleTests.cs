/*
 * Checks the rules under the play tests: hit windows, guard results, damage, knockback speeds, Pow
 * timing, the knight's start height and loading of data files. Some tests call JobTests.Play first
 * so that the game, its constants and the player exist.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that the jobs rest on.
/// </summary>
public class RuleTests {
  [Fact]
  public void HitWindowsAreInclusiveAndTheFirstMatchWins() {
    AttackAttribute attack = new AttackAttribute {
      hits = new[] {
        new HitFrame { type = eAttackResult.HitPerfect, begin = 8, end = 12 },
        new HitFrame { type = eAttackResult.HitGood, begin = 4, end = 16 },
      },
    };

    // Frames 8 and 12 are both perfect, so both ends of a window count.
    Assert.Equal(eAttackResult.HitPerfect, attack.CheckHit(UnityUtil.ConvertFrameToTime(8)));
    Assert.Equal(eAttackResult.HitPerfect, attack.CheckHit(UnityUtil.ConvertFrameToTime(12)));
    // Frame 13 is outside the perfect window but inside 4 to 16, so the second entry matches.
    Assert.Equal(eAttackResult.HitGood, attack.CheckHit(UnityUtil.ConvertFrameToTime(13)));
    Assert.Equal(eAttackResult.HitGood, attack.CheckHit(UnityUtil.ConvertFrameToTime(4)));
    // Frame 17 is outside every window and gives Knockback.
    Assert.Equal(eAttackResult.Knockback, attack.CheckHit(UnityUtil.ConvertFrameToTime(17)));
    // 15 frames are 0.5 s, so a frame is 1/30 s.
    Assert.Equal(0.5f, UnityUtil.ConvertFrameToTime(15));
  }

  [Fact]
  public void GuardsDamageAndKnockbackFollowTheResult() {
    // Starts the game so that GameManager.player is set for CalcGuardDamage.
    JobTests.Play(JobTests.Started);

    // A block is no guard; only an enemy's attack gets through a guard.
    Assert.Equal(eAttackResult.Invalid, GameLogicFuncs.CalcGuardResult("Block"));
    Assert.Equal(10f, GameLogicFuncs.CalcDamage(eAttackResult.HitGood));
    Assert.Equal(0f, GameLogicFuncs.CalcDamage(eAttackResult.GuardGood));
    Assert.Equal(0f, GameLogicFuncs.CalcGuardDamage(GameManager.player, false));

    Assert.Equal(0.5f, GameLogicFuncs.CalcKnockbackSpeed(eAttackResult.Knockback));
    // Knockback speed grows with the result: 0.5 for a knockback, 1 for good and 1.5 for perfect,
    // for hits and guards alike.
    Assert.Equal(1f, GameLogicFuncs.CalcKnockbackSpeed(eAttackResult.HitGood));
    Assert.Equal(1.5f, GameLogicFuncs.CalcKnockbackSpeed(eAttackResult.HitPerfect));
    Assert.Equal(1f, GameLogicFuncs.CalcKnockbackSpeed(eAttackResult.GuardGood));
    Assert.Equal(1.5f, GameLogicFuncs.CalcKnockbackSpeed(eAttackResult.GuardPerfect));
  }

  [Fact]
  public void ThePowAttackUsesItsOwnWindows() {
    JobTests.Play(JobTests.Started);
    // Releasing Down starts the PowAttack, and 15 more frames reach its frame 16.
    Program.Run("down DownArrow");
    Program.Run("up DownArrow");
    Program.Run("wait 15");

    // Frame 16: a Pow perfect hit (14 to 18); Normal's table would give a good one.
    Assert.EndsWith("hp 8", JobTests.Part(Program.Run("hit Enemy"), "enemies"));
  }

  [Fact]
  public void TheKnightStaysWhereThereIsNoOffsetY() {
    Scene.Build();
    // Empty globals replace the tuned ones before the first frame.
    FsmVariables.GlobalVariables = new FsmVariables();
    Engine.Frame();

    // With no offset the knight stays at y 0, where a normal start puts it at 0.5.
    Assert.Equal(0f, GameManager.player.transform.position.y);
    Assert.Equal(0f, GameManager.instance.zCharLayer);
  }

  [Fact]
  public void AMissingDataFileReadsAsNull() {
    // A missing file returns null.
    Assert.Null(XmlUtil.Deserialize<MonsterContainer>("Assets/Resources/Data/none.xml"));
    Assert.NotNull(MonsterContainer.Load("Assets/Resources/Data/monsters.xml"));
  }
}
