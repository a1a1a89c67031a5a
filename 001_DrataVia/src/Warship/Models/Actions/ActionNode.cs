/*
 * Builds a tree of named action nodes that client code calls by method and that reach the backend
 * through one chain. AddNode gives a child its name, stores it in the parent's dictionary, and
 * wires the child's RemoteCallEvent and Callback to the parent. A request raised in any leaf
 * therefore climbs level by level, with each parent adding its own Name to the front of the path,
 * until the root's RemoteCallEvent subscriber or Callback handles it. RemoteCall is asynchronous
 * and can show a wait screen until the reply arrives. RemoteCallSync returns the result directly
 * through the Callback chain. Both of the root's hooks must be assigned from outside.
 */
using System;
using System.Collections.Generic;
using Common.Models.Data;
using Common.Models.Results;
using Warship.Models.Event;
using DrataVia;

namespace Warship.Models.Actions
{
    public abstract class ActionNode
    {
        protected string Name { get; set; }

        /// <summary>
        /// Children keyed by their name. Dictionary.Add throws ArgumentException if a name is
        /// registered twice under the same parent.
        /// </summary>
        readonly Dictionary<string, ActionNode> _subnode;

        public delegate ITransactionResult CallbackDelegate(string eventName, DataPath path, params object[] args);

        public CallbackDelegate Callback;

        protected ActionNode () {
            _subnode = new Dictionary<string, ActionNode>();
        }

        /// <summary>
        /// Creates a node through its parameterless constructor and registers it with the overload
        /// below.
        /// </summary>
        public T AddNode<T>(string name) where T : ActionNode, new () {
            var node = new T();
            AddNode<T>(name, node);

            return node;
        }

        /// <summary>
        /// Sets the node's Name, so a node passed in keeps only the last name it was given.
        /// </summary>
        public T AddNode<T> (string name, T actionNode) where T: ActionNode
        {
            actionNode.Name = name;
            _subnode.Add(name, actionNode);
            // The parent's OnRaiseEvent forwards anything the child raises, with the parent's name
            // added in front of the path.
            actionNode.RemoteCallEvent += OnRaiseEvent;

            // Plain assignment, so it replaces any Callback the child already had.
            actionNode.Callback = OnCallback;

            return actionNode;
        }

        /// <summary>
        /// Walks the path one token at a time. For "ships/upgrade" it goes to the "ships" child,
        /// then its "upgrade" child. An empty path returns this node, and an unknown token returns
        /// null.
        /// </summary>
        public ActionNode GetNode(DataPath path)
        {
            if (path.IsEmpty())
            {
                return this;
            }

            var frontToken = path.First();

            if (!_subnode.ContainsKey(frontToken))
            {
                return null;
            }

            return _subnode[frontToken].GetNode(path.SkipFirst());
        }

        public event Action <string, DataPath, Action<TransactionResult>, object[]> RemoteCallEvent;

        protected void RemoteCall (string eventName, Action<ITransactionResult> callback, params object[] args)
        {
            RemoteCall(eventName, true, callback, args);
        }

        /// <summary>
        /// The wrapper hides the wait screen before calling callback. callback is invoked without a
        /// null check, so callers must pass one.
        /// </summary>
        protected void RemoteCall (string eventName, bool showWaitUI, Action<ITransactionResult> callback, params object[] args)
        {
            if (showWaitUI)
            {
                App.UI.ShowWait();
            }

            // Starts the path with this node's own Name. Parents extend it as the event bubbles
            // up.
            RemoteCallEvent?.Invoke(eventName, (DataPath)Name, (TransactionResult call) =>
            {
                if (showWaitUI)
                {
                    App.UI.HideWait();
                }

                callback.Invoke(call);
            }, args);
        }

        /// <summary>
        /// Goes through Callback, which after AddNode points at the parent's OnCallback.
        /// </summary>
        protected ITransactionResult RemoteCallSync(string eventName, params object[] args)
        {
            return Callback(eventName, (DataPath)Name, args);
        }

        void OnRaiseEvent (string eventName, DataPath path, Action<TransactionResult> callback, object[] args)
        {
            // For a PartActions "part" under ShipsActions "ships", the path "part" becomes ships +
            // part here. The root, whose Name is "", passes it on unchanged.
            RemoteCallEvent?.Invoke(eventName, (DataPath)Name + path, callback, args);
        }

        ITransactionResult OnCallback (string eventName, DataPath path, object[] args)
        {
            // The synchronous counterpart of OnRaiseEvent, building the same prefixed path.
            return Callback(eventName, (DataPath)Name + path, args);
        }
    }
}
