/*
 * Collects the UI panels and panel event handlers among its children, inactive ones included, and
 * keys panels by object name. It shows one panel at a time and sends HP and score changes to every
 * handler.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class UIManager : MonoSingleton<UIManager> {
    protected UIPanel prevPanel;

    protected UIPanel currentPanel;

    protected Dictionary<string, UIPanel> panels = null;

    protected UIPanelEventHandler[] handlers = null;

    protected string systemMessage;
    protected float systemMessageTime;

    void Awake() {
        handlers = GetComponentsInChildren<UIPanelEventHandler>(true).Where(p => p != null).ToArray();
        // Two panels with the same name make ToDictionary throw.
        panels = GetComponentsInChildren<UIPanel>(true).Where(p => p != null).ToDictionary(p => p.name, p => p);
    }

    // Update is called once per frame
    void Update() {

    }

    #region util
    /// <summary>
    /// Needs an existing instance; the stored message and expiry are not read in this class.
    /// </summary>
    public static void WriteSystemMessage(string msg, float duration) {
        instance.systemMessage = msg;
        instance.systemMessageTime = Time.time + duration;
    }
    #endregion

    public void BringIn(string name) {
        UIPanel panel = null;
        // An unknown name is logged and the visible panel stays as it is.
        if(panels.TryGetValue(name, out panel) == false) {
            Debug.Log("Can't find: " + name);
            return;
        }


        if(currentPanel == panel) {
            return;
        }

        prevPanel = currentPanel;

        currentPanel = panel;

        if(currentPanel != null) {
            // The new panel is activated before the old one is hidden.
            NGUITools.SetActive(currentPanel.gameObject, true);
        }

        if(prevPanel != null) {
            NGUITools.SetActive(prevPanel.gameObject, false);
        }
    }

    public void DismissAll() {
        // With currentPanel null, the next BringIn has no panel to hide.
        prevPanel = currentPanel;

        currentPanel = null;

        if(prevPanel != null) {
            NGUITools.SetActive(prevPanel.gameObject, false);
        }
    }

    #region event_handler
    public void OnPlayerDamaged() {
        // Every handler is called; each panel decides whether to react.
        foreach(UIPanelEventHandler h in handlers) {
            h.OnHpChange();
        }
    }

    public void OnScoreChange(int score) {
        foreach(UIPanelEventHandler h in handlers) {
            h.OnScoreChange(score);
        }
    }
    #endregion
}
