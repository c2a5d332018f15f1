/*
 * Holds the single shared callback that browser replies are passed to.
 */
using System;

namespace EltaTix
{
    class AndroidEvent
    {
        public static Action<string> OnBrowserAction = null;
    }


}
