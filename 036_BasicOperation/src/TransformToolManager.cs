/*
 * Singleton registry that maps scene GameObjects to a GizmoOperation3DControl component added to
 * each. AddCtrlComponent adds a component only for objects not yet registered, so each object
 * keeps a single control. The DestroyHandle overloads call each control's Destroy and drop its
 * entry; RefreshCtrlByState uses them to prune objects that are inactive, and ReleaseHandle clears
 * every entry and resets the mode to UpMove. ShowUIPanel forwards visibility to one registered
 * control or to all of them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;
using System.Linq;

namespace BasicOperation
{
    public class TransformToolManager
    {
        #region Fields
        public enum HandleType
        {
            None = 0, 				// 无操作模式，只有移动和选择
            RotationAround, 		// 旋转
            Scale,					// 缩放
            Up,						// 拉伸
            UpMove,					// 移动
        }

        private Dictionary<GameObject, GizmoOperation3DControl> gizmoControlList = new Dictionary<GameObject, GizmoOperation3DControl>();
        private static TransformToolManager _instance = null;
        /// <summary>
        /// Starts as Scale, while ReleaseHandle sets UpMove.
        /// </summary>
        private HandleType m_handleType = HandleType.Scale;
        #endregion
        #region Property
        public HandleType CurrentHandleType
        {
            get { return m_handleType; }
        }

        public static TransformToolManager Instance
        {
            get
            {
                return _instance ?? (_instance = new TransformToolManager());
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// 设置handle的类型，旋转，缩放，拉伸等
        /// </summary>
        /// <param name="type"></param>
        public void SetHanldeType(HandleType type)
        {
            m_handleType = type;
        }

        /// <summary>
        /// A null list is ignored, but entries must not be null, since Dictionary.ContainsKey
        /// throws on a null key; an object listed twice gets one component because the second
        /// occurrence is already registered.
        /// </summary>
        public void AddCtrlComponent(List<GameObject> gos, bool enabled, bool onlyScaleAllowed)
        {
            if (gos == null)
                return;
            for (int i = 0; i < gos.Count; i++)
            {
                if (!gizmoControlList.ContainsKey(gos[i]))
                {
                    var cmp = gos[i].AddComponent<GizmoOperation3DControl>();                    
                    gizmoControlList.Add(gos[i], cmp);
                    // Mode flags apply only to newly added components; objects already registered
                    // keep the mode they were given earlier.
                    cmp.SetCtrlMode(enabled, onlyScaleAllowed);
                }
            }
        }

        public void RefreshCtrlByState()
        {
            // Keys are copied to a list first so DestroyHandle can remove entries without breaking
            // an enumeration of the dictionary; for example, with three registered objects of
            // which one has activeSelf false, only that one is destroyed and removed.
            var keys = gizmoControlList.Keys.ToList<GameObject>();
            var goList = keys.FindAll(x=>!x.activeSelf);
            DestroyHandle(goList);
        }
 
        private void UpdateRelations(Transform so)
        {
            if (so != null)
            {
            }
        }

        private void OnButtonUp(Transform so)
        {
            if (so != null)
            {
            }
        }
        /// <summary>
        /// 销毁模型操作工具
        /// </summary>
        private void DestroyHandle()
        {
            // Every control is destroyed inside the loop and the dictionary is cleared only
            // afterwards, because removing entries during foreach would throw.
            if (gizmoControlList != null)
            {
                foreach (var t in gizmoControlList.Values)
                {
                    t.Destroy();
                }
                gizmoControlList.Clear();
            }
        }

        /// <summary>
        /// Keys that are not registered are ignored, and a key listed twice is handled once because
        /// the first pass removes it.
        /// </summary>
        public void DestroyHandle(List<GameObject> keys)
        {
            if (keys != null)
            {
                for (int i = 0; i < keys.Count; i++)
                {
                    if (gizmoControlList.ContainsKey(keys[i]))
                    {
                        gizmoControlList[keys[i]].Destroy();
                        gizmoControlList.Remove(keys[i]);
                    }
                }
            }
        }

        public void ReleaseHandle()
        {
            DestroyHandle();
            m_handleType = HandleType.UpMove;
        }

        public void ShowUIPanel(GameObject go, bool show)
        {
            if (go != null && gizmoControlList.ContainsKey(go))
            {
                gizmoControlList[go].ShowUIPanel(show);
            }
        }

        /// <summary>
        /// Applies the same visibility to every registered control.
        /// </summary>
        public void ShowUIPanel(bool Show)
        {
            bool show = Show;
            foreach (var key in gizmoControlList.Keys)
            {
                show = Show;
                gizmoControlList[key].ShowUIPanel(show);
            }
        }
        #endregion
    }
}
