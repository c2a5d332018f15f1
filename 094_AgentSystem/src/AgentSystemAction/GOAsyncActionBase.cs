/*
 * Action tied to a GameObject. It runs on a controller component attached to that object, adding
 * one if absent, and stops itself on the first update after the object is destroyed.
 */
namespace AgentSystemAction
{
    public abstract class GOAsyncActionBase : AsyncActionBase
    {
        private UnityEngine.GameObject owner;
        public UnityEngine.GameObject Owner
        {
            get { return owner; }
            protected set { owner = value; }
        }

        public GOAsyncActionBase(UnityEngine.GameObject owner)
        {
            Owner = owner;

            actionController = Owner.GetComponent<ActionController>();

            if (actionController == null)
            {
                actionController = Owner.AddComponent<ActionController>();
            }

            // The base constructor has already added this action to the global controller, so it
            // is listed in both controllers.
            actionController.AddAction(this);
        }

        protected internal override void OnUpdate(float deltaTime)
        {
            if (Owner == null && Status == ActionStatus.Running)
            {
                Stop();
                return;
            }
            base.OnUpdate(deltaTime);
        }
    }
}
