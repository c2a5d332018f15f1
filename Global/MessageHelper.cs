using System;
using System.Collections.Generic;

/// <summary>
/// The program's message bus: listeners added under a message name are called, in the order added, when the message is
/// broadcast with arguments they take.
/// </summary>
public static class MessageHelper
{
    private static readonly Dictionary<string, List<Delegate>> listeners = new Dictionary<string, List<Delegate>>();

    public static void AddListener(string message, MessageHandler handler)
    {
        Add(message, handler);
    }

    public static void AddListener<T1, T2>(string message, MessageHandler<T1, T2> handler)
    {
        Add(message, handler);
    }

    public static void Broadcast(string message)
    {
        Send(message);
    }

    public static void BroadcastMsg(string message)
    {
        Send(message);
    }

    public static void BroadcastMsg<T>(string message, T arg)
    {
        Send(message, arg);
    }

    private static void Add(string message, Delegate handler)
    {
        List<Delegate> list;
        if (!listeners.TryGetValue(message, out list))
        {
            list = new List<Delegate>();
            listeners.Add(message, list);
        }
        list.Add(handler);
    }

    // Calls the listeners whose parameters take the arguments.
    private static void Send(string message, params object[] args)
    {
        List<Delegate> list;
        if (!listeners.TryGetValue(message, out list))
        {
            return;
        }
        foreach (Delegate handler in list.ToArray())
        {
            System.Reflection.ParameterInfo[] parameters = handler.Method.GetParameters();
            if (parameters.Length == args.Length && Array.TrueForAll(parameters, p => args[p.Position] == null || p.ParameterType.IsInstanceOfType(args[p.Position])))
            {
                handler.DynamicInvoke(args);
            }
        }
    }
}
