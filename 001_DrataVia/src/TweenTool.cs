using System;
using System.Collections.Generic;
using DrataVia;
using UnityEngine;
using UnityEngine.UI;


/// <summary> TweenTool is the class which provides creating actions of UI objects. </summary>
public class TweenTool : MonoBehaviour
{
    /// <summary> The pre-unit action motions. </summary>
    public TweenAction[] TweenActions;

    private List<TweenAction> _actionsInProcess;
    private List<TweenAction> _actionsToRemove;
    private List<Action> _finishedActionCallbacks;

    /// <summary>
    /// Lists are created in Start, so calling DoAction before Start throws; Update checks for null
    /// for the same reason.
    /// </summary>
    void Start()
    {
        _actionsInProcess = new List<TweenAction>();
        _actionsToRemove = new List<TweenAction>();
        _finishedActionCallbacks = new List<Action>();
    }

    /// <summary>
    /// Do action defined by name.
    /// </summary>
    /// <param name="actionName">Action name which would be performed.</param>
    /// <param name="finishedCallback">The function to be executed when the action is done.</param>
    public TweenMotion[] DoAction(string actionName, Action finishedCallback = null)
    {
        // When several actions share a name, the last one in the array wins.
        var action = Array.FindLast(TweenActions, (ta) => ta.ActionName == actionName);

        if (action == null)
        {
            Debug.LogError("There is no tween action with name '" + actionName + "'.");
            return null;
        }

        // An action already running is not restarted; the caller receives null, the same result as
        // an unknown name.
        if (_actionsInProcess.Contains(action)) return null;

        // Prepare runs on every start, so changes to TweenableObjects made after the previous run
        // take effect.
        foreach (var t in action.ActionMotions)
        {
            t.Prepare();
        }

        action.Start(finishedCallback);

        _actionsInProcess.Add(action);

        return action.ActionMotions;
    }

    /// <summary>
    /// Stops an action defined by the action's name.
    /// </summary>
    /// <param name="actionName">Action name which would be stopped.</param>
    public void Stop(string actionName)
    {
        var action = Array.FindLast(TweenActions, (ta) => ta.ActionName == actionName);

        if (action == null)
        {
            Debug.LogError("There is no tween action with name '" + actionName + "'.");
        }

        // Removes only the running instance; Stop on TweenAction also runs its callback right
        // away.
        action = _actionsInProcess.FindLast((ta) => ta.ActionName == actionName);

        if (action != null)
        {
            action.Stop();
            _actionsInProcess.Remove(action);
        }
    }

    void Update()
    {
        if (_actionsInProcess == null) return;
        foreach (var tweenAction in _actionsInProcess)
        {
            if (tweenAction.IsFinished())
            {
                // Callbacks are collected here and run only after removal, since a callback may
                // start the same action again and change the list.
                _finishedActionCallbacks.Add(tweenAction.FinishedCallback);

                _actionsToRemove.Add(tweenAction);
            }
            else
            {
                tweenAction.Update();
            }
        }

        // Stop and remove actions
        foreach (var tweenAction in _actionsToRemove)
        {
            _actionsInProcess.Remove(tweenAction);
        }
        _actionsToRemove.Clear();

        // Invoke callbacks after all actions was removed
        _finishedActionCallbacks.ForEach(a =>
        {
            if (a != null)
                a();
        });

        _finishedActionCallbacks.Clear();
    }
}
