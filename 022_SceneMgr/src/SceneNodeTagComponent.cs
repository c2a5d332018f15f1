/*
 * Tags the root GameObject of a loaded scene node and keeps a weak link back to its SceneNode.
 * DestroySafely marks a deliberate destruction before calling Destroy. OnDestroy treats any other
 * destruction as an error and gives the node a new empty RealObject. It also releases the node's
 * ActorPool reference for non-placeholder objects.
 */
using System;
using UnityEngine;

namespace SceneMgr
{
    class SceneNodeTagComponent : MonoBehaviour
    {
        #region 临时保护模式相关处理
        /// <summary>
        /// A WeakReference, so the tag does not keep its SceneNode from being collected; the getter
        /// returns null once the node is gone.
        /// </summary>
        private WeakReference sceneNode;
        private bool IsDeletedSafely;
        /// <summary>
        /// 该SceneNodeTagComponent对应的SceneNode弱引用
        /// </summary>
        public SceneNode SceneNode
        {
            get { return SceneUtil.GetSceneNode(this.sceneNode); }
            set { this.sceneNode = new WeakReference(value); }
        }

        /// <summary>
        /// 从当前场景中删除SceneNode的目标真实对象
        /// </summary>
        public void DestroySafely()
        {
            // The flag must be set before Destroy, because OnDestroy reads it to tell a deliberate
            // removal from an illegal one.
            this.IsDeletedSafely = true;
            Destroy(this.gameObject);
        }

        void OnDestroy()
        {
            // 当UnitySceneNode或其派生类成功加载真实对象时，
            // 会直接将SceneNode.RealObject指针指向加载出来的GameObject，
            // RealObject的生命周期由SceneNode来管理，销毁时需要通知SceneNode
            // DestroySafely()方法可以设置IsDeletedSafely，这样，如果
            // OnDestroy被调用时，IsDeletedSafely为false，则说明目标对象是在GameObject隶属的
            // SceneNode对象释放之前被销毁。这是一个错误的调用场景。
            if (!IsDeletedSafely)
            {
                Logger.LogWarning("illegal operation, Be sure to destroy " +
                    string.Format("SceneNode({0}) by calling ", gameObject.name) +
                    "DeleteSceneNode Method!");
                if (this.SceneNode != null)
                {
                    // Gives the node a fresh, active empty GameObject so it still has a RealObject
                    // after its own was destroyed outside the node.
                    this.SceneNode.RealObject = new GameObject();
                    this.SceneNode.RealObject.SetActive(true);
                }
                else
                {
                    Logger.LogWarning("SceneNode Deleted already!");
                }
                Logger.LogWarning("The SceneNode unsafely deleted is Recovered!");
            }

            // Objects whose name contains "Loading..." are skipped and do not release an ActorPool
            // reference keyed by BuildParam.
            if (!this.name.Contains("Loading...") && this.SceneNode != null)
            {
                ActorPool.Instance.ReduceActorRef(this.SceneNode.BuildParam, this.gameObject);
            }
        }

        void OnApplicationQuit()
        {
            // Marks destructions during application shutdown as deliberate, so quitting does not
            // log warnings or create replacement objects.
            this.IsDeletedSafely = true;
        }

        #endregion
    }
}
