/*
 * Singleton through which FadeAction asks other code for extra UI Graphics to fade.
 * InvokeOnFadeEvent raises a weakly held event with an OnTransitionFadeEventArgs naming the target
 * object, and handlers add Graphics to its ListGraphics.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using ND3DPPTCommon;

namespace SylaTec
{
/// <summary>
/// 转场更改，需要对物体添加组件时触发的事件，
/// </summary>
public class TransitionFadeModule
{
    public static TransitionFadeModule Instance
    {
        get
        {
            if (instance == null)
            {
                lock (locker)
                {
                    if (instance == null)
                    {
                        instance = new TransitionFadeModule();
                    }
                }
            }

            return instance;
        }
    }

    /// <summary>
    /// Handlers are kept in a WeakEvent; the custom add and remove forward to it.
    /// </summary>
    private WeakEvent<EventHandler<OnTransitionFadeEventArgs>> onFadeEvent = new WeakEvent<EventHandler<OnTransitionFadeEventArgs>>();

    public event EventHandler<OnTransitionFadeEventArgs> OnFadeEvent
    {
        add { onFadeEvent.Add(value); }
        remove { onFadeEvent.Remove(value); }
    }

    public void InvokeOnFadeEvent(OnTransitionFadeEventArgs arg)
    {
        onFadeEvent.Raise(this, arg);
    }

    private TransitionFadeModule() { }

    private static TransitionFadeModule instance = null;
    private static object locker = new object();
}

public class OnTransitionFadeEventArgs : EventArgs
{
    public GameObject Target
    {
        get { return target; }
        internal set { target = value; }
    }
    /// <summary>
    /// The list is created empty with each args object and has no setter, so handlers add to it
    /// rather than replace it.
    /// </summary>
    public List<Graphic> ListGraphics
    {
        get { return listGraphics; }
    }
    private GameObject target = null;
    private List<Graphic> listGraphics = new List<Graphic>();
}
}
