/*
 * A unit of work made of actions that are compiled into one observable task and run through UniRx.
 * Actions are added first; Build groups them by runtime type name and orders them through
 * CommandUtility, and Invoke subscribes to the result, so Build must run before Invoke. Completion
 * and cancellation both reset Interruptable to true and notify listeners. Cancel disposes the
 * subscription, which drives the cancel path unless the task has already finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Video;
using UniRx;
using MessageCommandFrame;

namespace MessageCommandFrame
{
    public class MessageCommand
    {
        private string id;
       
        /// <summary>
        /// Synchronous and coroutine actions are kept in separate lists because Build turns each
        /// kind into an observable in a different way.
        /// </summary>
        List<IAction> actionList = new List<IAction>();
        List<IActionCoroutine> coroutineActionList = new List<IActionCoroutine>();
        private string queueName = "default";
        private string tag = "";
        public int ActionCount
        {
            get
            {
                return actionList.Count + coroutineActionList.Count;
            }
        }
        private IObservable<Unit> task;
        private IDisposable taskProcess;
        /// <summary>
        /// These are multicast UnityActions: the queue, both managers and callers may each attach
        /// handlers here.
        /// </summary>
        public UnityAction<MessageCommand> OnCommandComplete;
        public UnityAction<MessageCommand> OnCommandStart;
        public UnityAction<MessageCommand> OnCommandCancel;

        public string QueueName
        {
            get
            {
                return queueName;
            }
            set
            {
                queueName = value;
            }
        }

        /// <summary>
        /// Starts true and is set back to true whenever the command ends or is cancelled, so
        /// clearing it lasts for one run only.
        /// </summary>
        private bool _interruptable = true;
        public bool Interruptable
        {
            get
            {
                return _interruptable;
            }

            set
            {
                _interruptable = value;
            }
        }
        public string Tag
        {
            get
            {
                return tag;
            }
            set
            {
                tag = value;
            }
        }
        /// <summary>
        /// Set once completion fires. From then on, Cancel no longer disposes the task and OnCancel
        /// no longer reports a cancel.
        /// </summary>
        private bool _cmdComplete = false;
        private Dictionary<string, string> customAttribute = new Dictionary<string, string>();
        public Dictionary<string, string> CustomAttribute => customAttribute;
        public MessageCommand()
        {
            id = this.GetHashCode().ToString();
        }
        public MessageCommand(string tag)
        {
            id = this.GetHashCode().ToString();
            this.tag = tag;
        }
        
        /// <summary>
        /// Add Action
        /// </summary>
        /// <param name="action"></param>
        public void AddAction(IAction action)
        {
            if(action != null)
            {
                // The command is passed by ref through a local, so if BuildCommand reassigns it,
                // this instance is unaffected; the action is added to the list afterward.
                MessageCommand command = this;
                action.BuildCommand(ref command);
                actionList.Add(action);
            }
        }

        public void AddAction(IActionCoroutine action)
        {
            if (action != null)
            {
                MessageCommand command = this;
                action.BuildCommand(ref command);
                coroutineActionList.Add(action);
            }
        }

        /// <summary>
        /// Build Command, compose all action and parse into task
        /// </summary>
        public void Build()
        {
            // The PreBuild hook receives the command before grouping, so any changes it makes to
            // the action lists are included in the task.
            if(MessageCommandManager.Instance.PreBuildExternal != null)
            {
                MessageCommandManager.Instance.PreBuildExternal(this);
            }
            if (actionList.Count > 0 || coroutineActionList.Count > 0)
            {

                Dictionary<string, IObservable<Unit>> taskList = new Dictionary<string, IObservable<Unit>>();
                string actionName = string.Empty;

                for (int i = 0; i < actionList.Count; i++)
                {
                    // Actions are keyed by runtime type name, so actions of the same type share
                    // one task. The first starts the task with Observable.Start, and later ones
                    // are attached with DoOnCompleted, running after it in list order.
                    actionName = actionList[i].GetType().Name;
                    if (taskList.ContainsKey(actionName))
                    {
                        taskList[actionName] = taskList[actionName].DoOnCompleted(actionList[i].Do);
                    }
                    else
                    {
                        var io = Observable.Start(actionList[i].Do);
                        taskList.Add(actionName, io);
                    }
                }

                for(int i = 0; i < coroutineActionList.Count; i++)
                {
                    actionName = coroutineActionList[i].GetType().Name;
                    if(taskList.ContainsKey(actionName))
                    {
                        // Coroutine actions of the same type are chained with SelectMany, so each
                        // later coroutine starts once the earlier one emits.
                        taskList[actionName] = taskList[actionName].SelectMany(coroutineActionList[i].DoCoroutine);
                    }
                    else
                    {
                        var io = Observable.FromCoroutine(coroutineActionList[i].DoCoroutine);
                        taskList.Add(actionName, io);
                    }
                }                
               
                // The ordered and merged task is kept for Invoke. With no actions, task stays
                // unset and Invoke only logs an error.
                task = CommandUtility.GetOrderedTask(taskList);
            }
            else
            {
                Debug.LogError("Action List is empty! please add action before build");
            }
        }

        /// <summary>
        /// Execute MessageComamnd
        /// </summary>
        public void Invoke()
        {
            if (task != null)
            {
                // OnStart fires before subscribing, so start listeners run even when the task
                // finishes synchronously.
                OnStart();
                // Subscribing starts the task. DoOnCompleted routes completion to OnEnd, and
                // DoOnCancel runs OnCancel when the subscription is disposed.
                taskProcess = task.DoOnCompleted(OnEnd).DoOnCancel(OnCancel).Subscribe();
            }
            else
            {
                Debug.LogError("task is null please build before invoke!");
            }
        }



        /// <summary>
        /// Cancel task
        /// </summary>
        public void Cancel()
        {
            // A finished command is left alone, and a command that was never invoked has no
            // taskProcess, so Cancel does nothing to it.
            if(taskProcess != null && !_cmdComplete)
            {
                taskProcess.Dispose();
            }
           

        }

        private void OnStart()
        {
            if(OnCommandStart != null)
            {
                OnCommandStart(this);
            }
        }
        private void OnEnd()
        {
            // The command is marked complete before listeners run, so a Cancel issued from a
            // completion handler does nothing.
            _cmdComplete = true;
            _interruptable = true;
            if (OnCommandComplete != null)
            {
                OnCommandComplete(this);
            }
            
        }

        private void OnCancel()
        {
            _interruptable = true;
            // Each action is told to cancel, synchronous ones before coroutine ones in list order,
            // and then OnCommandCancel is raised.
            bool isCompleted = _cmdComplete;
            if (!isCompleted)
            {
                for(int i = 0; i < actionList.Count; i++)
                {
                    actionList[i].OnCancel();
                }
                for (int i = 0; i < coroutineActionList.Count; i++)
                {
                    coroutineActionList[i].OnCancel();
                }
                if(OnCommandCancel != null)
                {
                    OnCommandCancel(this);
                }
            }
            
        }

        /// <summary>
        /// Matches by simple type name rather than by type identity, and returns the first match,
        /// searching synchronous actions before coroutine ones.
        /// </summary>
        public bool ContainsAction<T>(out T target)
        {
            target = default(T);
            string compareName = typeof(T).Name;         
            for (int i = 0; i < actionList.Count; i++)
            {
                string refName = actionList[i].GetType().Name;
                if(refName == compareName)
                {
                    target = (T)(object)actionList[i];
                    return true;
                }
            }
            for (int i = 0; i < coroutineActionList.Count; i++)
            {
                string refName = coroutineActionList[i].GetType().Name;
                if (refName == compareName)
                {
                    target = (T)(object)coroutineActionList[i];
                    return true;
                }
            }
            return false;
        }
      
        public void RemoveActionCoroutine(IActionCoroutine action)
        {
            // Removal only changes the lists; an already built task still includes the removed
            // action until Build runs again.
            if (coroutineActionList.Contains(action))
            {
                coroutineActionList.Remove(action);
            }
        }
        public void RemoveAction(IAction action)
        {
            if (actionList.Contains(action))
            {
                actionList.Remove(action);
            }
        }
    }

}
