// Stands in for Unity's UnityEngine.EventSystems.BaseRaycaster: a component that finds what lies under a screen point for the EventSystem; the enabled ones are listed.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class BaseRaycaster : UIBehaviour
    {
        private static readonly List<BaseRaycaster> s_Raycasters = new List<BaseRaycaster>();

        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

        public abstract Camera eventCamera { get; }

        /// <summary>Results of a raycaster with a higher priority come first (an overlay canvas's sorting order).</summary>
        internal virtual int sortOrderPriority
        {
            get { return int.MinValue; }
        }

        internal static List<BaseRaycaster> GetRaycasters()
        {
            return new List<BaseRaycaster>(s_Raycasters);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!s_Raycasters.Contains(this))
            {
                s_Raycasters.Add(this);
            }
        }

        protected override void OnDisable()
        {
            s_Raycasters.Remove(this);
            base.OnDisable();
        }
    }
}
