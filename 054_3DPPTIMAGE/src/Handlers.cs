/*
 * Generic delegate families grouped by return type: bool, float, GameObject, int, IEnumerator and
 * void. Each family has forms with zero to three type parameters, and void also has a
 * four-parameter form.
 */
using System.Collections;
using UnityEngine;

namespace _3DPPT_IMAGE
{
    public delegate bool OnBoolHandler();
    public delegate bool OnBoolHandler<T>(T arg1);
    public delegate bool OnBoolHandler<T, U>(T arg1, U arg2);
    public delegate bool OnBoolHandler<T, U, V>(T arg1, U arg2, V arg3);

    public delegate float OnFloatHandler();
    public delegate float OnFloatHandler<T>(T arg1);
    public delegate float OnFloatHandler<T, U>(T arg1, U arg2);
    public delegate float OnFloatHandler<T, U, V>(T arg1, U arg2, V arg3);

    public delegate GameObject OnGameObjectHandler();
    public delegate GameObject OnGameObjectHandler<T>(T arg1);
    public delegate GameObject OnGameObjectHandler<T, U>(T arg1, U arg2);
    public delegate GameObject OnGameObjectHandler<T, U, V>(T arg1, U arg2, V arg3);

    public delegate int OnIntHandler();
    public delegate int OnIntHandler<T>(T arg1);
    public delegate int OnIntHandler<T, U>(T arg1, U arg2);
    public delegate int OnIntHandler<T, U, V>(T arg1, U arg2, V arg3);

    /// <summary>
    /// These forms return IEnumerator, the type Unity runs as a coroutine, so a handler can spread
    /// its work over several frames.
    /// </summary>
    public delegate IEnumerator OnTaskHandler();
    public delegate IEnumerator OnTaskHandler<T>(T arg1);
    public delegate IEnumerator OnTaskHandler<T, U>(T arg1, U arg2);
    public delegate IEnumerator OnTaskHandler<T, U, V>(T arg1, U arg2, V arg3);

    public delegate void OnVoidHandler();
    public delegate void OnVoidHandler<T>(T arg1);
    public delegate void OnVoidHandler<T, U>(T arg1, U arg2);
    public delegate void OnVoidHandler<T, U, V>(T arg1, U arg2, V arg3);
    public delegate void OnVoidHandler<T, U, V, W>(T arg1, U arg2, V arg3, W arg4);
}
