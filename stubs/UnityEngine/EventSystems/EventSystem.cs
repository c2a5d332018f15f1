// Stands in for Unity's UnityEngine.EventSystems.EventSystem: keeps the selected object, runs its input module each frame and raycasts the screen for it.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();

        [System.NonSerialized]
        private GameObject m_CurrentSelected;

        [System.NonSerialized]
        private BaseInputModule m_CurrentInputModule;

        /// <summary>The first enabled EventSystem; setting one puts it first.</summary>
        public static EventSystem current
        {
            get { return s_EventSystems.Count > 0 ? s_EventSystems[0] : null; }
            set
            {
                int index = s_EventSystems.IndexOf(value);
                if (index > 0)
                {
                    s_EventSystems.RemoveAt(index);
                    s_EventSystems.Insert(0, value);
                }
            }
        }

        public GameObject firstSelectedGameObject { get; set; }

        /// <summary>No longer kept by Unity either: always null.</summary>
        public GameObject lastSelectedGameObject
        {
            get { return null; }
        }

        public GameObject currentSelectedGameObject
        {
            get { return m_CurrentSelected; }
        }

        /// <summary>True while a selection change is sending its deselect and select events.</summary>
        public bool alreadySelecting { get; private set; }

        internal BaseInputModule currentInputModule
        {
            get { return m_CurrentInputModule; }
        }

        /// <summary>Drag starts once the pointer has moved this many pixels from where it was pressed.</summary>
        internal int pixelDragThreshold
        {
            // Always 10 in this stub; in Unity the drag threshold is a settable property whose
            // default is 10.
            get { return 10; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            s_EventSystems.Add(this);
        }

        protected override void OnDisable()
        {
            s_EventSystems.Remove(this);
            base.OnDisable();
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        /// <summary>Sends deselect to the old selection and select to the new one.</summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (alreadySelecting)
            {
                Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
                return;
            }
            alreadySelecting = true;
            if (selected != m_CurrentSelected)
            {
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            }
            alreadySelecting = false;
        }

        public bool IsPointerOverGameObject()
        {
            return IsPointerOverGameObject(PointerInputModule.kMouseLeftId);
        }

        public bool IsPointerOverGameObject(int pointerId)
        {
            return m_CurrentInputModule != null && m_CurrentInputModule.IsPointerOverGameObject(pointerId);
        }

        /// <summary>Asks every enabled raycaster what is under eventData.position; the nearest, topmost hit comes first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (BaseRaycaster module in BaseRaycaster.GetRaycasters())
            {
                if (module != null && module.IsActive())
                {
                    module.Raycast(eventData, raycastResults);
                }
            }
            List<RaycastResult> sorted = new List<RaycastResult>(raycastResults);
            raycastResults.Clear();
            foreach (RaycastResult result in sorted)
            {
                int at = 0;
                while (at < raycastResults.Count && Compare(raycastResults[at], result) <= 0)
                {
                    at++;
                }
                raycastResults.Insert(at, result);
            }
        }

        /// <summary>
        /// Unlike Unity's comparer, this one ignores the event cameras' depth, the raycasters'
        /// render order priority and the sorting layer, so hits from different cameras or sorting
        /// layers can come out in another order than in Unity.
        /// </summary>
        private static int Compare(RaycastResult lhs, RaycastResult rhs)
        {
            if (lhs.module != rhs.module)
            {
                if (lhs.module.sortOrderPriority != rhs.module.sortOrderPriority)
                {
                    return rhs.module.sortOrderPriority.CompareTo(lhs.module.sortOrderPriority);
                }
            }
            if (lhs.sortingOrder != rhs.sortingOrder)
            {
                return rhs.sortingOrder.CompareTo(lhs.sortingOrder);
            }
            if (lhs.depth != rhs.depth && lhs.module == rhs.module)
            {
                return rhs.depth.CompareTo(lhs.depth);
            }
            if (lhs.distance != rhs.distance)
            {
                return lhs.distance.CompareTo(rhs.distance);
            }
            return lhs.index.CompareTo(rhs.index);
        }

        /// <summary>Each frame the first enabled input module on this object processes the input.</summary>
        protected virtual void Update()
        {
            if (current != this)
            {
                return;
            }
            // Unity also updates every input module each frame and switches modules through
            // ShouldActivateModule, ActivateModule and DeactivateModule; here the first active
            // module is simply taken and processed.
            m_CurrentInputModule = null;
            foreach (BaseInputModule module in GetComponents<BaseInputModule>())
            {
                if (module.isActiveAndEnabled)
                {
                    m_CurrentInputModule = module;
                    break;
                }
            }
            if (m_CurrentInputModule != null)
            {
                m_CurrentInputModule.Process();
            }
        }
    }
}
