/*
 * Lets the user pick a scene object with the mouse. Create spawns a game object that holds the
 * handler and applies a node, or default options. StartFindTarget stores the callback and turns on
 * searching. While searching, each frame Update switches the cursor by whether the pointer is over
 * the main UI canvas, raycasts into the scene layers and, on a left-button press over a hit,
 * passes that object to the callback. StopFindTarget ends the search and restores the default
 * cursor.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using VLPaint.Common;
using VLPaint.PelmeNo;

namespace Shell.Common
{
    public class VLMouseSelectTargetNode
    {
        public VLMouseSelectTargetFlter SelectTargetFlter;
        public string TipContent;
        public bool IsShowTip = true;
        public Vector2 TipOffset = new Vector2(0, -50);
        /// <summary>
        /// Used as the raycast range in IsMouseSceneObj.
        /// </summary>
        public float MaxDis = 10000;
        public VL_CursorType CursorType = VL_CursorType.CURSOR_BRUSH;

        public delegate bool VLMouseSelectTargetFlter();
    }

    public class VLMouseSelectTargetHandler : MonoBehaviour
    {
        public VLMouseSelectTargetNode Node;

        /// <summary>
        /// Gates all work in Update; only StartFindTarget and StopFindTarget change it.
        /// </summary>
        bool isFinding;
        bool isSelected;

        Action<GameObject> OnSelect;

        GameObject sceneObj;
        GameObject selectSceneObj;

        bool isBrushState;

        /// <summary>
        /// Components are made through AddComponent, so Create is the entry point rather than this
        /// constructor.
        /// </summary>
        VLMouseSelectTargetHandler() {

        }

        /// <summary>
        /// A null node falls back to a new node with its field defaults.
        /// </summary>
        public static VLMouseSelectTargetHandler Create(VLMouseSelectTargetNode node = null) {
            GameObject go = new GameObject("VLMouseSelectTargetHandler");
            VLMouseSelectTargetHandler handler = go.AddComponent<VLMouseSelectTargetHandler>();
            handler.Init(node);
            return handler;
        }

        public static void Destroy(VLMouseSelectTargetHandler handler)
        {
            // Destroys the whole host game object, not just this component.
            Destroy(handler.gameObject);
        }

        public void Init(VLMouseSelectTargetNode node) {
            if (node == null) {
                Node = new VLMouseSelectTargetNode();
                return;
            }

            Node = node;
        }

        public void StartFindTarget(Action<GameObject> OnSelectObj) {
            OnSelect = OnSelectObj;
            isFinding = true;

            VL_CursorEventMgr.Instance.SetCursor(Node.CursorType);
            isBrushState = true;
        }

        public void StopFindTarget() {
            isFinding = false;

            VL_CursorEventMgr.Instance.SetCursor(VL_CursorType.CURSOR_DEFAULT);
            isBrushState = false;
        }

        void Update() {
            if (!isFinding) {
                return;
            }

            // The cursor is reassigned every frame while searching, so it follows the pointer in
            // and out of the UI.
            if (IsPointerOverUI()) {
                VL_CursorEventMgr.Instance.SetCursor(VL_CursorType.CURSOR_DEFAULT);
                isBrushState = false;
            }
            else {
                VL_CursorEventMgr.Instance.SetCursor(Node.CursorType);
                isBrushState = true;
            }

            if (isBrushState) {
                if (IsMouseSceneObj()) {
                    CheckSelectObj();
                }
                else {
                    selectSceneObj = null;
                }
            }
        }

        bool IsPointerOverUI()
        {
            PointerEventData eventData = new PointerEventData(EventSystem.current);
            eventData.position = new Vector2(GarraTec.mousePosition.x,
                GarraTec.mousePosition.y);
            List<RaycastResult> results = new List<RaycastResult>();
            //发射射线，检测事件挡板物体
            EventSystem.current.RaycastAll(eventData, results);
            if (results.Count > 0)
            {
                // Only the topmost hit counts, and it blocks only when its root is tagged
                // "MainCanvas"; other UI lets scene picking through.
                if (results[0].gameObject.transform.root.tag == "MainCanvas")
                {
                    return true;
                }
            }
            return false;
        }
    
        void CheckSelectObj() {
            if (GarraTec.GetMouseButtonDown(0)){
                SelectObj();
            }
        }

        void SelectObj() {
            // Blocks a second selection while one is pending; the pending object is cleared after
            // the callback, or by Update when the pointer leaves all objects.
            if(selectSceneObj != null) {
                return;
            }
            selectSceneObj = sceneObj;

            // With no callback set, the object stays pending, so further clicks do nothing until
            // the pointer moves off every object.
            if (OnSelect != null && (selectSceneObj != null))
            {
                isSelected = true;
                OnSelect(selectSceneObj);
                selectSceneObj = null;
            }
        }

        bool IsMouseSceneObj()
        {
            // Requires a camera tagged MainCamera; the ray hits only the static-item and edit
            // layers within MaxDis.
            Ray ray = Camera.main.ScreenPointToRay(GarraTec.mousePosition);
            RaycastHit hitInfo;
            if (Physics.Raycast(ray, out hitInfo, Node.MaxDis, SE_PubDef.staticItemLayerMask | SE_PubDef.EditLayerMask))
            {
                GameObject hitGo = hitInfo.transform.gameObject;
                if (hitGo != null)
                {
                    sceneObj = hitGo;
                    return true;
                }
                else
                {
                    sceneObj = null;
                    return false;
                }
            }
            sceneObj = null;
            return false;
        }
    }
}
