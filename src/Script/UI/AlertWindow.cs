/*
 * A popup that shows a title and description, then runs a stored callback whenever it is
 * dismissed, including through its close button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Garmerel.UI;

public class AlertWindow : Window {
    [SerializeField]
    Text title, description;
    [SerializeField]
    Button closeBtn;

    Action callback;

    protected override void Initialize() {
        closeBtn.onClick.AddListener(() => Dismiss());
    }

    /// <summary>
    /// Expects completion as title string, description string, then an Action; a wrong type throws.
    /// </summary>
    public override void Present(params object[] completion) {
        base.Present(completion);
        title.text = (string)completion[0];
        description.text = (string)completion[1];
        callback = (Action)completion[2];
    }

    public override void Dismiss(Action completion = null) {
        // The stored callback runs after the base dismissal.
        base.Dismiss(completion);
        if (callback != null) {
            callback();
        }
    }
}
