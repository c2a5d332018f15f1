/*
 * Static helpers for Unity scenes. One finds the top-level object named "SceneRoot" in a scene,
 * and the other makes a scene the active one after checking that it is valid. These methods never
 * read or write the Scenes field.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;

namespace GarreLor

{
    // 022_SceneMgr's namespace Scene would hide Unity's Scene here.
    using Scene = UnityEngine.SceneManagement.Scene;

    public class SceneMgr
    {
        public static List<Scene> Scenes;

        /// <summary>
        /// 获取场景根节点
        /// </summary>
        /// <param name="scene"></param>
        /// <returns></returns>
        public static GameObject GetSceneRootObj(Scene scene)
        {
            GameObject go = null;
            for (int i = 0; i < scene.rootCount; i++)
            {
                var tmpGo = scene.GetRootGameObjects()[i];
                // Names must match exactly; the first match wins, and null is returned when none
                // matches or the scene has no roots.
                if (tmpGo.name == "SceneRoot")
                {
                    go = tmpGo;

                    break;
                }
            }

            return go;
        }

        /// <summary>
        /// 设置场景为活动场景
        /// </summary>
        /// <param name="scene"></param>
        /// <returns></returns>
        public static bool SetSceneActive(Scene scene)
        {
            // An invalid scene is logged and reported as false instead of being passed to
            // SetActiveScene.
            if (!scene.IsValid())
            {
                UnityEngine.Debug.LogError("scene not IsValid !");
                return false;
            }
            SceneManager.SetActiveScene(scene);

            return true;
        }

    }
}
