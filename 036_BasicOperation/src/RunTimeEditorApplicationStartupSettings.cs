/*
 * Groups serialized startup options: whether vertex snapping info is acquired (default true),
 * whether object colliders are attached to all scene objects (default false), and the collider
 * attachment settings.
 */
using UnityEngine;
using System;

namespace BasicOperation
{
    [Serializable]
    public class RuntimeEditorApplicationStartupSettings
    {
        [SerializeField]
        private bool _acquireVertexSnappingInfoOnStartup = true;

        public bool AcquireVertexSnappingInfoOnStartup
        {
            get { return _acquireVertexSnappingInfoOnStartup; }
            set { _acquireVertexSnappingInfoOnStartup = value; }
        }

        [SerializeField]
        private bool _attachObjectCollidersToAllSceneObjectsAtStartup = false;
        public bool AttachObjectCollidersToAllSceneObjectsAtStartup
        {
            get { return _attachObjectCollidersToAllSceneObjectsAtStartup; }
            set { _attachObjectCollidersToAllSceneObjectsAtStartup = value; }
        }

        /// <summary>
        /// The attachment settings start as a new instance and have no setter, so callers change
        /// them through the returned object.
        /// </summary>
        [SerializeField]
        private ObjectColliderAttachmentSettings _objectColliderAttachmentSettings = new ObjectColliderAttachmentSettings();
        
        public ObjectColliderAttachmentSettings ObjectColliderAttachmentSettings
        {
            get { return _objectColliderAttachmentSettings; }
        }
    }
}
