namespace PelmeNo.events
{
    /// <summary>
    /// A mouse button event over a display object, without data.
    /// </summary>
    public class MouseEvent : Ivent
    {
        public MouseEvent(string type) : base(type, null) { }
    }
}
