/*
 * Chains a command's per-action-type tasks according to an externally supplied order and merges
 * the rest so they run together.
 */
using LitJson;
using UnityEngine;
using System.Collections.Generic;
using UniRx;
using System;

namespace MessageCommandFrame
{
    public class CommandUtility
    {
        public static Dictionary<string, List<string>> _BTOrderList;
        public static Dictionary<string, List<string>> GetBTOrder()
        {
            // The table is rebuilt on every call. It stays empty when no GetActionOrderExternal
            // handler is set, and then nothing is chained.
            _BTOrderList = new Dictionary<string, List<string>>();
            if(MessageCommandManager.Instance.GetActionOrderExternal != null)
            {
                MessageCommandManager.Instance.GetActionOrderExternal(ref _BTOrderList);
            }
            return _BTOrderList;
        }
        
        public static IObservable<Unit> GetOrderedTask(Dictionary<string, IObservable<Unit>> taskList)
        {
            IObservable<Unit> tmpIO = null;
            if (taskList != null)
            {
                
                Dictionary<string, List<string>> BTOrder =  GetBTOrder();
                // For each ordered key that has a task, each listed follower that also has a task
                // is appended with ContinueWith and removed from the dictionary, so it runs after
                // the key's task instead of alongside it. Example: order {A:[B]} with tasks A, B
                // and C gives WhenAll(A then B, C).
                foreach (var item in BTOrder)
                {
                    if (taskList.ContainsKey(item.Key))
                    {
                        for (int i = 0; i < item.Value.Count; i++)
                        {
                            if (taskList.ContainsKey(item.Value[i]))
                            {
                                taskList[item.Key] = taskList[item.Key].ContinueWith(taskList[item.Value[i]]);
                                taskList.Remove(item.Value[i]);
                            }
                        }
                    }
                }

                // tmpIO is null only when taskList is null.
                tmpIO = Observable.WhenAll(taskList.Values);
            }
            return tmpIO;
        }
    }
}
