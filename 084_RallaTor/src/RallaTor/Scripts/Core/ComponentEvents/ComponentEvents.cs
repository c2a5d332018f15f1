/*
 * Declares the publish-subscribe events that open, close and finish the login and register
 * windows. WindowType names each window in the end and finish events. RegisterCalled tells the
 * register window which panel or toolbar opened it.
 */
using Tomato.Events;
using UnityEngine;

namespace RallaTor.Scripts.Core.ComponentEvents
{
    public enum WindowType
    {
        None,
        WelcomeLoginWindow,
        LoginWindow,
        RegisterWindow,
        UnLoginWindow,
        MainToolBar
    }

    public enum RegisterCalled
    {
        FromWelcomePanel,
        FromLoginPanel,
        FromRightSideToolbar
    }

    public class StartWelcomeWindowEvent : PubSubEvent { }
    public class EndWindowEvent : PubSubEvent<WindowType> { }

    public class StartLoginWindowEvent : PubSubEvent<bool> { }
    public class StartRegisterWindowEvent : PubSubEvent<RegisterCalled> { }

    public class StartWindowFinishEvent : PubSubEvent<WindowType>
    {
    }
}
