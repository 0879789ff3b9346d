using UnityEngine;

/// <summary>
/// Base of the scene's managers: instance is the scene's object of type T.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T> {
  private static T _instance = null;

  /// <summary>
  /// Found on first use and kept, and Init runs then; null while the scene has none.
  /// </summary>
  public static T instance {
    get {
      if (_instance == null) {
        _instance = FindObjectOfType<T>();
        if (_instance != null) {
          _instance.Init();
        }
      }

      return _instance;
    }
  }

  public static bool isAvailable {
    get { return instance != null; }
  }

  public virtual void Init() {
  }
}
