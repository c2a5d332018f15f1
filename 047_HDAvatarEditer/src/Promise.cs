/*
 * Provides combinators over IPromise inputs. all returns one promise that becomes the NextNode of
 * every input, gathers one value per input and calls Func once every input has reported. Race
 * calls its callback only for the first input that starts it. The non-generic all overloads use
 * object as the result type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace HDAvatarEditer
{
    public static class Promise
    {
        public static Promise<object> all(Action<Promise<object>, object> Func, params IPromise[] PromiseList)
        {
            return all<object>(PromiseList, Func);
        }

        public static Promise<object> all(IPromise[] PromiseList, Action<Promise<object>, object> Func)
        {
            return all<object>(PromiseList, Func);
        }

        public static Promise<T> all<T>(Action<Promise<T>, object> Func, params IPromise[] PromiseList)
        {
            return all<T>(PromiseList, Func);
        }

        public static Promise<T> all<T>(IPromise[] PromiseList, Action<Promise<T>, object> Func)
        {
            // Holds one slot per input, indexed like PromiseList.
            object[] Promisedatas = new object[PromiseList == null ? 0 : PromiseList.Length];

            int FinisehdCount = 0;
            var newpromise = new Promise<T>((promise, data) =>
            {
                // With a null or empty list there is nothing to wait for, so the Start call
                // further down runs Func at once with null data.
                if (PromiseList == null || PromiseList.Length == 0)
                {
                    Func(promise, null);
                }
                else
                {
                    for (int i = 0; i < PromiseList.Length; i++)
                    {
                        // The incoming data is filed under the lowest-index input that has
                        // finished but is not yet marked, which is taken to be the caller. In this
                        // code the mark is never cleared, so an input is counted at most once.
                        if (PromiseList[i].IsEventFinished && !PromiseList[i].IsEventModify)
                        {
                            PromiseList[i].IsEventModify = true;
                            Promisedatas[i] = data;
                            FinisehdCount++;
                            break;
                        }
                    }

                    // With three inputs, the third arrival raises the count to 3, and Func
                    // receives the array of all three values.
                    if (FinisehdCount == PromiseList.Length)
                    {
                        Func(promise, Promisedatas);
                    }
                }
            }
            );

            if (PromiseList != null && PromiseList.Length != 0)
            {
                foreach (var obj in PromiseList)
                {
                    // This overwrites each input's previous successor. An input that has already
                    // finished starts the combined promise immediately.
                    obj.NextNode = newpromise;
                }
            }
            else
                newpromise.Start(null);

            return newpromise;
        }



        public static Promise<T> Race<T>(List<IPromise> promiselist, Action<Promise<T>> func)
        {
            // This flag is shared by every start through the closure, so func runs only for the
            // first input that arrives. func receives the promise but not the input's data.
            bool bFinishedOne = false;
            var newpromise = new Promise<T>((promise, data) =>
            {
                if(!bFinishedOne)
                {
                    bFinishedOne = true;
                    func(promise);
                }
            }
            );

            // With a null or empty list, nothing ever starts the returned promise.
            if (promiselist != null)
            {
                foreach (var obj in promiselist)
                {
                    obj.NextNode = newpromise;
                }
            }

            return newpromise;
        }
    }
}
