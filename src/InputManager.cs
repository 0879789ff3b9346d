/*
 * Polls the keyboard each frame and turns key presses into actions on GameManager.player. Static
 * button handlers route UI buttons to the same private methods through the singleton. Keys are
 * checked in a fixed priority, and the first matching action returns, so at most one of them runs
 * per frame. The isPow flag joins holding Down (start pow) and releasing Down (attack).
 */
using UnityEngine;

public class InputManager : MonoSingleton<InputManager> {
    /// <summary>
    /// Set only once the player really is in the Pow state; cleared by Attack.
    /// </summary>
    protected bool isPow = false;
    protected bool pressing = false;
    protected float? pressedTime = null;

    protected float currentTime {
        get {
            return Time.realtimeSinceStartup;
        }
    }

    // Use this for initialization
    void Start() {
    }

    // Update is called once per frame
    void Update() {
        UpdateInputs();
    }

    #region tmp
    private void UpdateInputs() {
        // Example: Space pressed while Down is held fires the attack and returns, so Pow is not
        // called that frame.
        if(pressing == false && Input.GetKeyDown(KeyCode.RightArrow)) {           //대응: Dash, None
            Dash();
            return;
        }

        if(Input.GetKeyDown(KeyCode.LeftArrow)) {          //대응: Guard, None
            GuardOn();
            return;
        }

        if(Input.GetKeyUp(KeyCode.LeftArrow)) {            //대응: None, Guard
            GuardOff();

            return;
        }

        // Releasing Down attacks only if a pow was actually started.
        if(isPow && Input.GetKeyUp(KeyCode.DownArrow)) {            //대응 Any, Pow
            Attack();

            return;
        }

        if(Input.GetKeyDown(KeyCode.Space)) {      //대응 Guard or Run, Attack
            Attack();

            return;
        }

        //pow
        //wp1~3 
        if(Input.GetKey(KeyCode.DownArrow)) {       //대응 Run, Pow or Any
            Pow();
        }

        // Keys 1 to 3 select weapon indices 0 to 2 and 0 toggles the shield; else-if allows only
        // one per frame.
        if(Input.GetKeyDown(KeyCode.Alpha1)) {
            ChangeWeapon(0);
        }
        else if(Input.GetKeyDown(KeyCode.Alpha2)) {
            ChangeWeapon(1);
        }
        else if(Input.GetKeyDown(KeyCode.Alpha3)) {
            ChangeWeapon(2);
        }
        else if(Input.GetKeyDown(KeyCode.Alpha0)) {
            ToggleShiled();
        }
    }

    private void UpdateTouches() {

    }

    private void GuardOn() {
        GameManager.player.Guard();
    }

    private void GuardOff() {
        // Returns to running only from a state whose name contains "Guard" or "Block", so a
        // release never interrupts an attack or dash.
        if(GameManager.player.curState.Contains("Guard") == false && GameManager.player.curState.Contains("Block") == false) {
            return;
        }

        GameManager.player.Run();
    }

    private void ChangeWeapon(int index) {
        GameManager.player.ChangeWeapon(index);
    }

    private void ToggleShiled() {
        GameManager.player.ToggleShiled();
    }

    private void Pow() {
        if(isPow) {
            return;         //do not allow repeated call
        }

        GameManager.player.Pow();

        // If the player refused the Pow state, isPow stays false and the pow is tried again next
        // frame while Down is held.
        if(GameManager.player.CheckState("Pow")) {
            isPow = true;
        }

    }

    private void Attack() {
        GameManager.player.Attack();
        // Attacking ends any pending pow, so a later Down release does not attack again.
        pressing = false;
        pressedTime = null;
        isPow = false;
    }

    private void Dash() {
        GameManager.player.Dash();
    }

    #endregion

    #region button_event_handler
    /// <summary>
    /// All three button handlers do nothing when no InputManager instance exists.
    /// </summary>
    public static void OnGuardButtonPressed() {
        if(instance == null) {
            return;
        }

        instance.GuardOn();


    }
    public static void OnGuardButtonReleased() {
        if(instance == null) {
            return;
        }

        instance.GuardOff();
    }

    public static void OnAttackButtonPressed() {
        if(instance == null) {
            return;
        }

        instance.Attack();
    }
    #endregion

}
