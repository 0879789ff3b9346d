/*
 * Keeps the in-game HP slider and score label current; OnEnable refreshes HP and resets the shown
 * score to 0.
 */
using UnityEngine;

public class UIGamePanel : UIPanelEventHandler {
    public UISlider hp;
    public UILabel scoreText;

    void OnEnable() {
        OnHpChange();
        OnScoreChange(0);
    }

    public override void OnHpChange() {
        if(hp == null || GameManager.player == null) {
            return;
        }

        Character player = GameManager.player;

        // Example: 30 of 120 HP shows 0.25; HP above max clamps to 1.
        hp.sliderValue = Mathf.Clamp01(player.curHP / player.maxHP);
    }

    public override void OnScoreChange(int score) {
        if(GameManager.player == null) {
            return;
        }

        // The format prints the integer score with no decimals.
        scoreText.text = string.Format("{0:0}", score);
    }
}
