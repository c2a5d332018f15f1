/*
 * Lets a resource-center list item be dragged out as a floating image. Beginning a drag
 * instantiates a preview prefab showing the stored texture under the main dialog. Dragging moves
 * the preview to the pointer in that dialog's local space. Ending the drag destroys the preview
 * and invokes the stored callback with its data only when the pointer is not over any UI. SetData
 * and SetTexture supply the callback and the image that a drag uses.
 */
using System;
using System.Collections.Generic;
using ND3DPPTCommon;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using SylaTec;

namespace EltaTix
{
    public class ResourceCenterItemEvent : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public Action<object[]> callBack; 
        public object[] calldata;
        public RectTransform rect;
        public RectTransform _mainrect;
        private Vector2 offset = Vector2.zero;
         private Texture texture;

        public void SetData(object[] _calldata, Action<object[]> _callBack)
        {
            calldata = _calldata;
            callBack = _callBack;
        }

        public void SetTexture(Texture _texture)
        {
            texture = _texture;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            GameObject go = RCUtil.LoadAsset<GameObject>("ReourceItemEvent.prefab");
            GameObject goObj = GameObject.Instantiate(go);
            goObj.GetComponent<RawImage>().texture = texture;
           
            rect = goObj.transform.GetComponent<RectTransform> ();
            // The preview is parented to the existing main dialog, whose rect is also the space
            // that pointer positions are converted into during the drag.
            DlgMain dlg = UIManager.Instance.GetExistDlg<DlgMain>();   
            _mainrect = dlg.gameObject.GetComponent<RectTransform>();      
           goObj.transform.SetParent(_mainrect.transform, false);
            goObj.transform.SetAsLastSibling();
        
             Vector2 targetPos;
            // Converts the screen point through the UI camera into the main dialog's local
            // coordinates. When the conversion fails, the preview keeps its prefab position.
            bool result = RectTransformUtility.ScreenPointToLocalPointInRectangle(_mainrect,
                eventData.position, CameraManager.UICamera, out targetPos);
            if (result)
            {
                rect.anchoredPosition = targetPos;
                offset = rect.anchoredPosition  - targetPos;
            } 
        }

        public void OnDrag(PointerEventData eventData)
        {
            Vector2 vPosition = eventData.position;
            Vector2 targetPos;
            targetPos = new Vector2(0, 0);
            bool result = RectTransformUtility.ScreenPointToLocalPointInRectangle(_mainrect,
                eventData.position, CameraManager.UICamera, out targetPos);

            if (result)
            {
                rect.anchoredPosition =  offset + targetPos;
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // The preview is destroyed before the raycast, so it cannot itself count as UI under
            // the pointer.
            if(rect != null){
                DestroyImmediate(rect.gameObject);
            }
            if(IsOverGUI(eventData)){
            }else{
                if( callBack != null)
                    callBack(calldata);
            }
        }

        /// <summary>
        /// Returns true when any raycaster in the current event system hits something at the
        /// pointer position.
        /// </summary>
        bool IsOverGUI( PointerEventData eventData) 
        {
            EventSystem eventSystem = UnityEngine.EventSystems.EventSystem.current;
            List<RaycastResult> raycastResult = new List<RaycastResult>();
            raycastResult.Clear();
            eventSystem.RaycastAll(eventData, raycastResult);
               return raycastResult.Count > 0;
        }
    }
}
