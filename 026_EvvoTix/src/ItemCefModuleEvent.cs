/*
 * Holds two static UnityEvents that the web item and word-card item raise from their background
 * load threads once a page reports it has loaded.
 */
using UnityEngine;
using UnityEngine.Events;

namespace EvvoTix
{
    public class ItemCefModuleEvent
    {

        public static OnICLoadedUnityEvent OnICLoadedEvent = new OnICLoadedUnityEvent();

        public static OnICWordCardLoadedUnityEvent OnICWordCardLoadedEvent = new OnICWordCardLoadedUnityEvent();


        /// <summary>
        /// Listeners receive the ItemCefWeb instance whose page finished loading.
        /// </summary>
        public class OnICLoadedUnityEvent : UnityEvent<ItemCefWeb>
        {
        }

        public class OnICWordCardLoadedUnityEvent : UnityEvent<ItemCefWordCard>
        {
        }

    }
}
