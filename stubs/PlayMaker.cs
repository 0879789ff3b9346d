// Stand-in for the PlayMaker plug-in (PlayMakerFSM and HutongGames.PlayMaker), which no registry
// serves: a plain state machine that the scene fills, and the FSM and global variables that the
// scripts read and write.
using System.Collections.Generic;
using System.Linq;
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker {
  public class NamedVariable {
    internal NamedVariable Copy() { return (NamedVariable)MemberwiseClone(); }
  }

  public class FsmFloat : NamedVariable {
    public float Value;

    public static implicit operator FsmFloat(float value) { return new FsmFloat { Value = value }; }
  }

  public class FsmString : NamedVariable {
    public string Value = string.Empty;
  }

  public class FsmGameObject : NamedVariable {
    public GameObject Value;
  }

  /// <summary>
  /// Get makes the variable where it is missing; Find gives null then.
  /// </summary>
  public class FsmVariables {
    public static FsmVariables GlobalVariables = new FsmVariables();

    private Dictionary<string, NamedVariable> variables = new Dictionary<string, NamedVariable>();

    private T Find<T>(string name) where T : NamedVariable {
      NamedVariable v;
      variables.TryGetValue(name, out v);
      return v as T;
    }

    private T Get<T>(string name) where T : NamedVariable, new() {
      T v = Find<T>(name);
      if (v == null) {
        variables[name] = v = new T();
      }

      return v;
    }

    public FsmFloat FindFsmFloat(string name) { return Find<FsmFloat>(name); }

    public FsmFloat GetFsmFloat(string name) { return Get<FsmFloat>(name); }

    public FsmString FindFsmString(string name) { return Find<FsmString>(name); }

    public FsmString GetFsmString(string name) { return Get<FsmString>(name); }

    public FsmGameObject GetFsmGameObject(string name) { return Get<FsmGameObject>(name); }

    internal FsmVariables Copy() {
      return new FsmVariables { variables = variables.ToDictionary(p => p.Key, p => p.Value.Copy()) };
    }
  }
}

/// <summary>
/// Named states with transitions on events, from one state or from any (from null). Entering a
/// state sends its message to this object, plays its clip (named in "curAnimName") and, where the
/// state has a time, takes FINISHED after it. The first state is entered at Start.
/// </summary>
public class PlayMakerFSM : MonoBehaviour {
  private class State {
    public string name, message, clip;
    public FsmFloat time;
    public Dictionary<string, string> transitions = new Dictionary<string, string>();
  }

  private List<State> states = new List<State>();
  private Dictionary<string, string> anyTransitions = new Dictionary<string, string>();
  private State active;
  private float elapsed;

  public FsmVariables FsmVariables = new FsmVariables();

  public string ActiveStateName { get { return active != null ? active.name : string.Empty; } }

  public void AddState(string name, string message = null, string clip = null, FsmFloat time = null) {
    states.Add(new State { name = name, message = message, clip = clip, time = time });
    if (clip != null) {
      FsmVariables.GetFsmString("curAnimName");
    }
  }

  public void AddTransition(string from, string eventName, string to) {
    (from == null ? anyTransitions : states.First(s => s.name == from).transitions)[eventName] = to;
  }

  /// <summary>
  /// An event that the active state has no transition for is ignored.
  /// </summary>
  public void SendEvent(string eventName) {
    string to;
    if (active == null || !active.transitions.TryGetValue(eventName, out to) && !anyTransitions.TryGetValue(eventName, out to)) {
      return;
    }

    Enter(states.First(s => s.name == to));
  }

  private void Enter(State state) {
    active = state;
    elapsed = 0f;
    if (active.clip != null) {
      FsmVariables.GetFsmString("curAnimName").Value = active.clip;
      if (animation != null) {
        animation.Play(active.clip);
      }
    }

    if (active.message != null) {
      gameObject.SendMessage(active.message);
    }
  }

  private void Start() {
    if (states.Count > 0) {
      Enter(states[0]);
    }
  }

  private void Update() {
    if (active != null && active.time != null && (elapsed += Time.deltaTime) >= active.time.Value) {
      SendEvent("FINISHED");
    }
  }

  internal override void Copied() {
    base.Copied();
    FsmVariables = FsmVariables.Copy();
    active = null;
  }
}
