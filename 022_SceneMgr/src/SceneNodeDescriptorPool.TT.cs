/*
 * Keeps one shared map from a scene node's hash code to its descriptor, created on first use of
 * Instance. Nodes add or refresh their own entry, and callers look descriptors up with the same
 * hash code. A lookup for a missing key returns null rather than throwing.
 */
using System.Collections.Generic;

namespace SceneMgr
{
    public class SceneNodeDescriptorPool
    {
        private static readonly object locker = new object();

        /// <summary>
        /// Keys are SceneNode.GetHashCode values, not GUID strings.
        /// </summary>
        private Dictionary<int, SceneNodeDescriptor> descriptors = new Dictionary<int, SceneNodeDescriptor>();

        private static volatile SceneNodeDescriptorPool instance = null;

        public static SceneNodeDescriptorPool Instance
        {
            get
            {
                if (instance == null)
                {

                    lock (locker)
                    {

                        instance = new SceneNodeDescriptorPool();

                    }
                }
                return instance;
            }
        }


        public SceneNodeDescriptor GetSceneNodeDescriptor(int hashCode)
        {
            if (!descriptors.ContainsKey(hashCode))
                return null;
            return descriptors[hashCode];
        }

        internal void AddSceneNodeDescriptor(SceneNode sceneNode)
        {
            // A new key gets a freshly built descriptor. A key holding null is rebuilt. Otherwise
            // the stored descriptor is updated in place, so references callers already hold see
            // the new values.
            if (!descriptors.ContainsKey(sceneNode.GetHashCode()))
            {
                descriptors.Add(sceneNode.GetHashCode(), SceneUtil.SceneNode2Descriptor(sceneNode));
            }
            else
            {
                SceneNodeDescriptor descriptor = descriptors[sceneNode.GetHashCode()];
                if (descriptor == null)
                {
                    descriptor = SceneUtil.SceneNode2Descriptor(sceneNode);
                    descriptors[sceneNode.GetHashCode()] = descriptor;
                }
                else
                {
                    descriptor.UpdateSceneNode(sceneNode);
                }

            }
        }

        /// <summary>
        /// Removing a key that is not present does nothing.
        /// </summary>
        internal void RemoveSceneNodeDescriptor(int hashCode)
        {
            if (descriptors.ContainsKey(hashCode))
            {
                descriptors.Remove(hashCode);
            }
        }
        
    }
}
