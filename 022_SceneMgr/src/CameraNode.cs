/*
 * Builds the scene node for a camera: loading replaces its GameObject and, in default mode, names
 * it PlayCamera with a disabled Camera, then reports full progress and success.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CustomTypeInterface;

namespace SceneMgr
{
    /// <summary>
    /// the camera adapted logic
    /// </summary>
    internal sealed class CameraNode : SceneNode
    {
        public CameraNode(SceneNodeType type) : base(type)
        {

        }
        public override List<string> GetDependResourceIDs()
        {
            // Returning null also makes GetAllChildDependResourceIDs skip this node's own children
            // when it walks the tree.
            return null;
        }
        protected override void ProtectedLoad(object data = null)
        {
            RealObject = new GameObject();
            if (mode == LoadMode.Default)
            {
                RealObject.name = "PlayCamera";
                RealObject.AddComponent<Camera>().enabled = false;
            }
            Progress = 1f;
            IsSuccess = true;
        }
    }
}
