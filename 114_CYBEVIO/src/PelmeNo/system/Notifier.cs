using PelmeNo.events;

namespace PelmeNo.system
{
    /// <summary>
    /// The toolkit's global message bus: any class listens to or sends events by type name.
    /// </summary>
    public static class Notifier
    {
        private static readonly EventDispatcher dispatcher = new EventDispatcher();

        public static void addEventListener(string type, EventListener listener, EventPhase phase = EventPhase.CAPTURING_PHASE,
            int priority = 0, bool useWeakReference = false)
        {
            dispatcher.addEventListener(type, listener, phase, priority, useWeakReference);
        }

        public static void removeEventListener(string type, EventListener listener, EventPhase phase = EventPhase.CAPTURING_PHASE)
        {
            dispatcher.removeEventListener(type, listener, phase);
        }
    }
}
