using UnityEngine;
using PriviZo.MediaComponent;
using static PriviZo.MediaComponent.MediaPlayerView;

namespace PriviZo.MediaComponent
{
    public class PointerListener : MonoBehaviour
    {
        
        /// <summary>
        /// Pointer Enter Event Callback
        /// </summary>
        public OnPointerEventVideo onPointEnter;
        
        /// <summary>
        /// Pointer Exit Event Callback
        /// </summary>
        public OnPointerEventVideo onPointerExit;
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }


        /// <summary>
        /// Unity mouse messages fire only on objects with a Collider. No event data exists here, so
        /// both callbacks receive null.
        /// </summary>
        void OnMouseEnter()
        {
            if (onPointEnter != null)
            {
                onPointEnter(null);
            }
        }
        void OnMouseExit()
        {
            if (onPointerExit != null)
            {
                onPointerExit(null);
            }
        }
    }
}
