/*
 * Mirrors Unity log messages into an on-screen list. Init clears the container, hides the box,
 * wires the tap button to toggle the box and subscribes to Application.logMessageReceived. Each
 * message becomes a colour-coded copy of the item template. Messages other than plain logs and
 * warnings also open the box.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UILog : BaseUIBehaviour
{
    [SerializeField] GameObject box;
    [SerializeField] Transform container;
    [SerializeField] Text item;
    [SerializeField] Tapper tap;

    bool state;

    public void Init()
    {
        // The template is blanked and hidden so that only its copies appear in the list.
        item.text = string.Empty;
        item.gameObject.SetActive(false);

        // clear UI lst
        while (container.childCount > 0)
        {
            Transform child = container.GetChild(0);
            child.SetParent(null); // unity: child will be removed after method called
            Destroy(child.gameObject);
        }

        Hide();

        // Each call to Init adds another click handler and another log subscription.
        tap.OnClick += delegate(Tapper s) {
            Toggle();
        };

        Application.logMessageReceived += Application_logMessageReceived;

        Enable();
    }


    void Toggle()
    {
        Set(!state);
    }

    void Show()
    {
        Set(true);
    }

    void Hide()
    {
        Set(false);
    }

    void Set(bool val)
    {
        state = val;
        box.SetActive(state);
    }

    private void Application_logMessageReceived(string condition, string stackTrace, LogType type)
    {
        string var = String.Empty;
        bool show = false;

        // Plain logs show the message alone in white. Warnings add the stack trace in yellow. Any
        // other type shows in red with its stack trace and opens the box.
        switch (type)
        {
            case LogType.Log:
                var = string.Format("<color=white>{0}</color>", condition);
                break;
            case LogType.Warning:
                var = string.Format("<color=yellow>{0}</color>", condition + Environment.NewLine + stackTrace);
                break;
            default:
                var = string.Format("<color=red>{0}</color>", condition + Environment.NewLine + stackTrace);
                show = true;
                break;
        }

        // Add UI
        Text add = Instantiate(item);
        add.text = var;
        add.gameObject.SetActive(true);
        // Parented without keeping the world pose, so the copy takes its place from the container.
        add.transform.SetParent(container, false);

        if (show) Show();
    }
}
