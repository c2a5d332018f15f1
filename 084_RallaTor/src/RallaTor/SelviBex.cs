/*
 * Loads a registration prefab from Resources by path, instantiates it and attaches a RegisterView.
 */
using UnityEngine;

using SelviBex;

namespace RallaTor {
    /// <summary>
    /// 注册类的全局方法调用
    /// </summary>
    public class SelviBex {
        /// <summary>
        /// 生成注册类界面
        /// </summary>
        /// <returns>The panel.</returns>
        public static GameObject CreateRegisterPanel(string prefabPath) {
            GameObject obj = null;
            GameObject loginPrefab = Resources.Load<GameObject>(prefabPath);
            if (loginPrefab != null) {
                obj = GameObject.Instantiate(loginPrefab);
                obj.AddComponent<RegisterView>();
            }
            // Null when the prefab at prefabPath fails to load.
            return obj;

        }

    }
}
