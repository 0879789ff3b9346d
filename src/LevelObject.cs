using UnityEngine;

/// <summary>
/// One ground segment; its span along x runs from its position across the collider width.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class LevelObject : MonoBehaviour {
    #region variables
    private BoxCollider _bound;
    private bool _isVisible = false;

    private bool isSwitched = false;
    #endregion

    #region properties
    protected bool isVisible {
        get {
            return _isVisible;
        }
        set {
            if(_isVisible != value) {
                // A segment asks for a switch only the first time it becomes visible.
                if(value == true && isSwitched == false) {
                    Debug.Log("Need to switch");

                    if(LevelManager.instance != null) {
                        LevelManager.instance.Switch();
                    }

                    isSwitched = true;
                }
            }

            _isVisible = value;
        }
    }

    public BoxCollider bound {  get { return _bound; } }

    public float begin { get { return transform.position.x; } }
    /// <summary>
    /// Uses the collider size without scale, e.g. x 10 with size 20 ends at 30.
    /// </summary>
    public float end { get { return transform.position.x+bound.size.x; } }
    #endregion

    #region methods
    // Use this for initialization
    void Start() {
    }

    // Update is called once per frame
    void Update() {
    }

    // Called when a new scene and all game objects in it have been initialized
    void Awake() {
        _bound = GetComponent<BoxCollider>();
    }
    #endregion
}
