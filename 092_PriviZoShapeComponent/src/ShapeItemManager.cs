/*
 * Keeps a process-wide registry mapping each shape GameObject to its ItemShape2D, reached through
 * a lazily created singleton. Callers register with AddItemShape, look up with GetItemShape and
 * unregister with RemoveItemShape; a lookup of an unregistered or null object yields null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.ShapeComponent {
    /// <summary>
    /// 图形管理类
    /// </summary>
    internal class ShapeItemManager {
        // 静态单例实例
        private static ShapeItemManager instance = null;
        /// <summary>
        /// Guards creation of the singleton: the outer null check skips the lock once an instance
        /// exists, and the inner one stops two threads that both passed the first check from each
        /// creating an instance.
        /// </summary>
        private static object locker = new object();

        // 项目图形字典
        private Dictionary<GameObject, ItemShape2D> dicItemShape = new Dictionary<GameObject, ItemShape2D>();

        /// <summary>
        /// 私有构造
        /// </summary>
        private ShapeItemManager() {
        }

        /// <summary>
        /// 实例（使用线程方法）
        /// </summary>
        internal static ShapeItemManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new ShapeItemManager();
                        }
                    }
                }
                return instance;
            }
        }
        /// <summary>
        /// 添加图形
        /// </summary>
        /// <param name="objItemShape">图形对象</param>
        /// <param name="itemShape">图形类</param>
        internal void AddItemShape(GameObject objItemShape, ItemShape2D itemShape) {
            // A duplicate key is ignored, so the first ItemShape2D registered for an object is
            // kept.
            if (!dicItemShape.ContainsKey(objItemShape)) {
                dicItemShape.Add(objItemShape, itemShape);
            }
        }

        /// <summary>
        /// 移除图形
        /// </summary>
        /// <param name="objItemShape">图形对象</param>
        public void RemoveItemShape(GameObject objItemShape) {
            // Removing an object that was never registered does nothing.
            if (dicItemShape.ContainsKey(objItemShape)) {
                dicItemShape.Remove(objItemShape);
            }
        }

        /// <summary>
        /// 获取图形
        /// </summary>
        /// <param name="objItemShape">图形对象</param>
        /// <returns></returns>
        internal ItemShape2D GetItemShape(GameObject objItemShape) {
            // Checked first because Dictionary throws on a null key.
            if (objItemShape == null) {
                return null;
            }
            if (dicItemShape.ContainsKey(objItemShape)) {
                return dicItemShape[objItemShape];
            }
            return null;
        }
    }
}
