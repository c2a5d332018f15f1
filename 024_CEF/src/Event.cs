namespace CEF
{
    /// <summary>
    /// The plug-in's event bus: the browser's notifications (keyed by their message id) reach the views and
    /// components through Event.System. UnRegister drops every listener, so a later Init starts with none.
    /// </summary>
    internal static class Event
    {
        private static EventBus _system = new EventBus();

        public static EventBus System
        {
            get { return _system; }
        }

        public static void UnRegister()
        {
            _system = new EventBus();
        }
    }
}
