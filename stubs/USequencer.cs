// Stand-in for the uSequencer plug-in, which no registry serves: a sequence that runs for its
// Duration once played; Stop rewinds it.
using UnityEngine;

public class USSequencer : MonoBehaviour {
  public float Duration;

  public float RunningTime { get; private set; }
  public bool IsPlaying { get; private set; }

  public void Play() { IsPlaying = true; }

  public void Stop() {
    IsPlaying = false;
    RunningTime = 0f;
  }

  private void Update() {
    if (IsPlaying && (RunningTime += Time.deltaTime) >= Duration) {
      IsPlaying = false;
    }
  }
}
