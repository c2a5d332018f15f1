/*
 * Holds the one static callback that the browser result is delivered to.
 */
using SylaTec;
using System;
using UnityEngine;

namespace ValsaRo
{
    internal class AndroidEvent
    {
        public static Action<string> OnBrowserAction = null;
    }
}
