/*
 * Ivent subclass with timer and timer-complete type names; its constructor passes null as the
 * base's second argument.
 */
namespace PelmeNo.events
{
    public class TimerEvent : Ivent
    {
        public const string TIMER = "timer";
        public const string TIMER_COMPLETE = "timerComplete";

        public TimerEvent( string type ) : base(type, null) { }
    }
}
