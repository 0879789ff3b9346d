/*
 * Shows the final score when enabled; Retry resets and starts a new run, Exit resets and returns
 * to the menu, and both do nothing without a GameManager.
 */
using UnityEngine;

public class UIResultPanel : UIPanelEventHandler {
    public UILabel scoreText;

    void OnEnable() {
        UpdateScoreText();
    }

    private void UpdateScoreText() {
        if(scoreText == null) {
            return;
        }

        // Read once at enable, so later score changes do not update this label.
        scoreText.text = string.Format("{0:0}", GameManager.instance.score);
    }

    public void OnRetry() {
        if(GameManager.instance == null) {
            return;
        }

        GameManager.instance.RetryGame();
    }

    public void OnExit() {
        if(GameManager.instance == null) {
            return;
        }

        GameManager.instance.StopGame();
    }
}
