/*
 * Holds the settings for placing and showing the character at launch: platform type, UI canvas,
 * camera, transform, screen position, render layer and start-up flags.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AIAssistant
{
    public class LaunchParams
    {
        public LaunchType launchType = LaunchType.WinStandalone;
        public Canvas uiCanvas = null;
        public Camera roleCamera = null;
        /// <summary>
        /// Falls back to Camera.main when no camera was assigned; Camera.main is itself null if no
        /// camera is tagged MainCamera.
        /// </summary>
        public Camera RoleCamera
        {
            get
            {
                if(roleCamera == null)
                {
                    return Camera.main;
                }
                return roleCamera;
            }
        }
        public Vector3 rolePosition = Vector3.zero;
        public Quaternion roleRotation = Quaternion.identity;
        public Vector3 roleScale = Vector3.one;
        public Vector3 screenPosition = Vector3.one;
        public int roleLayerID = 0;
        public bool showOnInit = true;
        public bool useBlender = false;

    }
}
