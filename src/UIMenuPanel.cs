/*
 * Menu buttons start the game through GameManager or show the credit panel.
 */
using UnityEngine;

public class UIMenuPanel : UIPanelEventHandler {
    private void OnStart() {
        GameManager.instance.StartGame();
    }

    private void OnCredit() {
        UIManager.instance.BringIn("CreditPanel");
    }
}
