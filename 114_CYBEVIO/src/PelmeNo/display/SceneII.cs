/*
 * Finds what is under the mouse, either UI elements through the current EventSystem or scene
 * colliders through a ray from the main camera. getMouseTarget returns a single object and checks
 * UI or physics, never both. getAllMouseTarget collects the UI hits first, then the physics hits,
 * into one list.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace PelmeNo.display
{
    public  class SceneII
    {
        public static GameObject getMouseTarget()
        {
             
            if (GarraTec.IsPointerOverUI())
            {
                PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
                pointerEventData.position = new Vector2(GarraTec.mousePosition.x, GarraTec.mousePosition.y);
                List<RaycastResult> result = new List<RaycastResult>();
                EventSystem.current.RaycastAll(pointerEventData, result);
                if (result.Count > 0)
                {
                    // The EventSystem sorts RaycastAll results, so the first entry is the topmost
                    // UI element.
                    return result[0].gameObject;
                }
            }
            else
            {
                RaycastHit hitInfo;
                // Physics.Raycast reports only the nearest hit. With no main camera, the method
                // returns null.
                if (Camera.main && Physics.Raycast(Camera.main.ScreenPointToRay(GarraTec.mousePosition), out hitInfo))
                {
                    // RaycastHit.transform belongs to the hit rigidbody when there is one,
                    // otherwise to the collider.
                    return hitInfo.transform.gameObject;
                }
            }
            return null;
        }

        public static List<GameObject> getAllMouseTarget()
        {

            List<GameObject> list = new List<GameObject>();
            if (GarraTec.IsPointerOverUI())
            {
                PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
                pointerEventData.position = new Vector2(GarraTec.mousePosition.x, GarraTec.mousePosition.y);
                List<RaycastResult> result = new List<RaycastResult>();
                EventSystem.current.RaycastAll(pointerEventData, result);
                for( int i = 0 ; i < result.Count ; i ++ ) {
                    list.Add(result[i].gameObject);

                }
                
            }
 
            // Physics hits are added even when the pointer is over UI, and RaycastAll returns them
            // in no set order.
            if (Camera.main )
            {
                 
                RaycastHit[] array = Physics.RaycastAll( Camera.main.ScreenPointToRay(GarraTec.mousePosition));
                for (int i = 0; i < array.Length; i++)
                {
                    list.Add(array[i].transform.gameObject);
                }
            }

            return list;
        }
    }
}
