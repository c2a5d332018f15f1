/*
 * Runs several IActionCoroutine nodes at once as one action. Each node's DoCoroutine is wrapped as
 * a UniRx observable, and Observable.WhenAll sets _isComplete once all of them have completed.
 * DoCoroutine polls that flag each frame. OnCancel disposes the combined subscription, marks the
 * action complete and aborts every node.
 */
using MessageCommandFrame;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace AIAssistant
{

    public class ParallelNodeAction : IActionCoroutine
    {
        /// <summary>
        /// 开启的任务
        /// </summary>
        private IDisposable task = null;

        /// <summary>
        /// Filled through AddNode before DoCoroutine runs; each node is stored once.
        /// </summary>
        private List<IActionCoroutine> parallelNodes = new List<IActionCoroutine>();

        private bool _isComplete = false;

        public void AddNode(IActionCoroutine node)
        {
            // Adding the same node instance twice has no effect.
            if (!parallelNodes.Contains(node))
            {
                parallelNodes.Add(node);
            }
        }

        public IEnumerator DoCoroutine()
        {
            // With no nodes, the wait is skipped and the action ends at once, apart from the
            // MultiCommand frame.
            if(parallelNodes.Count > 0)
            {
                var taskList = new List<IObservable<Unit>>();
                for (int i = 0; i < parallelNodes.Count; i++)
                {
                    // The node coroutines start only when the WhenAll result is subscribed.
                    taskList.Add(Observable.FromCoroutine(parallelNodes[i].DoCoroutine));
                }
                //全部完成
                task = Observable.WhenAll(taskList).DoOnCompleted(OnComplete).Subscribe();
                // Only OnComplete or OnCancel ends this loop.
                while(true)
                {
                    if(_isComplete)
                    {
                        break;
                    }

                    yield return null;
                }
            }

            if (ConfigManager.Instance.SettingData.MultiCommand)
                yield return null;
        }

        public void OnCancel()
        {
            // Disposing the subscription stops the node coroutines that are still running, before
            // each node is told to abort.
            task?.Dispose();
            _isComplete = true;
            for (int i = 0; i < parallelNodes.Count; i++)
            {
                parallelNodes[i].AbortAction(null);
            }
        }

        public void BuildCommand(ref MessageCommand command)
        {
        }

        public void AbortAction(object param)
        {
        }

        private void OnComplete()
        {
            Debug.LogError("all complete");
            _isComplete = true;
        }
    }
}
