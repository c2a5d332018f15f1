/*
 * Lets an AI assistant object be dragged on a slide and reports its position to AIManager. While
 * the slide is in Play state, Update sends the position with false on each frame of a drag, and
 * the end of a drag sends it with true. Both selection tests return true for any point or box.
 * OnEnable makes sure a BoxCollider exists and hooks generation-complete, so the collider is
 * resized to each newly generated character. OnDisable removes that hook.
 */
using BasicOperation;
using SylaTec;
using UnityEngine;

namespace EltaTix
{    
    public class AIAssistantHandler : PPTMouseEventHandler
    {
        protected override void Update()
        {
            base.Update();

            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
            {
                if (isDrag)
                {
                    AIManager.Instance.SendAIPosition(false);
                }
            }
        }
        public override bool IsGameObjectSelected(Vector3 screenPoint, Camera selectCam, out Vector3 selectionWorldPoint, bool bPreciseInterSect = false)
        {
            // Any hit is reported at the world origin, so callers get no real intersection point
            // from this handler.
            selectionWorldPoint = Vector3.zero;
            return true;
        }

        public override bool IsGameObjectSelectedInBox(Vector2 rectStart, Vector2 rectEnd, Camera cam)
        {

            return true;
        }

        public override void OnEndDragPrecisely(UnityEngine.EventSystems.PointerEventData eventData)
        {
            base.OnEndDragPrecisely(eventData);
            AIManager.Instance.SendAIPosition(true);
        }

        /// <summary>
        /// Found or added in OnEnable before OnGenerateCompleted is hooked, so the handler always
        /// has a collider to resize.
        /// </summary>
        BoxCollider collider;
        protected override void OnEnable()
        {
            base.OnEnable();
            collider = gameObject.GetComponent<BoxCollider>();
            if (collider == null)
            {
                collider = gameObject.AddComponent<BoxCollider>();
            }
            // Paired with the unsubscribe in OnDisable so a disabled handler is not resized by
            // later generations.
            AIManager.Instance.OnGenerateCompleted += OnGenerateCompleted;
        }

        protected override void OnDisable()
        {
            AIManager.Instance.OnGenerateCompleted -= OnGenerateCompleted;
            base.OnDisable();
        }

        private void OnGenerateCompleted()
        {
            // Center and size come from the current AI's character data, so the clickable box
            // follows whichever character was just generated.
            collider.center = AIManager.Instance.CurrentAI.itemAIAAssistantData.characterData.ColiderCenter;
            collider.size = AIManager.Instance.CurrentAI.itemAIAAssistantData.characterData.ColiderSize;
        }

        /// <summary>
        /// The empty body means the base class's dynamic-model handling does not run for this
        /// object.
        /// </summary>
        protected override void AutoDealDynamicModel()
        {
            
        }
    }
}
