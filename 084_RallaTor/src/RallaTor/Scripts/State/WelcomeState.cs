/*
 * State that starts the welcome flow by publishing a StartWelcomeWindowEvent with no payload
 * through the container's event aggregator, leaving the work to that event's subscribers.
 */
using System;
using Autofac;
using RallaTor.Scripts.Core.ComponentEvents;
using RallaTor.Scripts.Core.State;
using RallaTor.Scripts.View;
using RallaTor.Scripts.ViewModel;

namespace RallaTor.Scripts.State
{
    [Register]
    public class WelcomeState : IState
    {
        public void StateHandler(IContext context)
        {
            if (context == null) throw new ArgumentNullException("context");

            var startWelcomeWindowEvent = DependencyInjection
                .Container
                .Resolve<Tomato.Events.IEventAggregator>()
                .GetEvent<StartWelcomeWindowEvent>();
            startWelcomeWindowEvent.Publish();
        }
    }
}
