/*
 * Loads a 2.x character from a build parameter and reports the instantiated GameObject together
 * with, when there is one, the local file it came from. One fixed parameter value builds a role
 * from an XML config under StreamingAssets through CharacterFactory.LoadRole. Any other value is a
 * resource id: it is resolved to a local path, downloaded first when no path is known, and loaded
 * through ResFactory. The static scenNodes list is shared with CharacterPlugin2_1, which deletes
 * its entries.
 */
using HDAvatarEditer;
using System;
using System.Collections.Generic;
using UnityEngine;
using GarreLor;
using ND3DPPTCommon;
using System.IO;

namespace CharacterComponent
{
    public class CharacterDownload2_1
    {
        public static List<GameObject> scenNodes = new List<GameObject>();

        public static bool IsCharacterExist(CharacterData data)
        {
            bool isExist = false;
            GarreLor.BasicModel basicModel = new BasicModel(data.Url, GarreLor.LODValue.LOD0);

            return isExist;
        }

        private static void DestroyEffect(GameObject characterGo)
        {
            // Depth-first: a node carrying a ParticleSystem is destroyed whole and not searched
            // further; otherwise each of its children is visited.
            if (characterGo == null) return;
            ParticleSystem partSystem = characterGo.GetComponent<ParticleSystem>();
            if (partSystem != null)
            {
                GameObject.DestroyImmediate(partSystem.gameObject);
            }
            else
            {
                // Children are walked from the last index down, so destroying one does not shift
                // the indices still to visit.
                for (int i = characterGo.transform.childCount - 1; i > -1; i--)
                {
                    GameObject childGo = characterGo.transform.GetChild(i).gameObject;
                    DestroyEffect(childGo);
                }
            }
        }



        /// <summary>
        /// loadFinished is invoked without a null check on every completed path, so it must be
        /// supplied; the early returns in the config branch never call it.
        /// </summary>
        public static void DownloadCharacter(string buildParam, Action<bool, GameObject, string> loadFinished, Action<float> loadProgress, object data = null)
        {
            if (buildParam.Equals("60b10226-6ad4-4c42-87fd-0476426782b8"))
            {
                string teslaConfigPath = Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/AIAssistant/Config/tesla.xml");

                if (string.IsNullOrEmpty(teslaConfigPath))
                {
                    Debug.LogWarningFormat("[HDAvatarPlugin] Load 创建人物，buildParam 传入数据为空！！！ 请检查！ ");
                    return;
                }

                bool isNeedLoadEffect = true; // 是否加载默认的开场光效
                int eyeLashsLevel = 0;        // 是否加载睫毛，0为加载，1表示不加载
                Progress progress = null;

                string extetion = Path.GetExtension(teslaConfigPath);

                if (string.IsNullOrEmpty(extetion) || !extetion.Equals(".xml", System.StringComparison.OrdinalIgnoreCase))
                {
                    Debug.LogWarningFormat("[HDAvatarPlugin] Load 通过xmlPath创建人物，buildParam 路径错误！请检查！ ", teslaConfigPath);
                    return;
                }

                progress = CharacterFactory.LoadRole(teslaConfigPath, eyeLashsLevel, isNeedLoadEffect, (isSuccess, role, errMsg) =>
                 {
                     if (isSuccess)
                     {
                         // No path: the role is built from its config, not a bundle, so nothing is
                         // cached and a reload builds it again.
                         loadFinished(isSuccess, role.gameObject, string.Empty);
                     }
                     else
                     {
                         // Each error message from the loader is logged before failure is reported
                         // with no object.
                         for (int i = 0; i < errMsg.Count; i++)
                         {
                             Debug.LogError(errMsg[i]);
                         }
                         loadFinished(false, null, string.Empty);
                     }

                 });
                // Progress updates reach the caller through the handle that LoadRole returns.
                progress.updateFunc = loadProgress;
            }
            else
            {
                // Shared by the cached and downloaded routes. On success the loaded prefab is
                // instantiated, and the path is passed on so that callers can reload from it.
                Action<string> load = delegate (string path)
                {
                    GarreLor.ResFactory.Instance.LoadResByPath(LoaderResType.GameObject, path, delegate (ResLoaderData downloadInfo)
                    {
                        if (string.IsNullOrEmpty(downloadInfo.errorMsg))
                        {
                            GameObject go = GameObject.Instantiate(downloadInfo.Get() as GameObject);
                            loadFinished(true, go, path);
                        }
                        else
                        {
                            loadFinished(false, null, string.Empty);
                        }
                    });
                };
                // An empty result means the resource has no known local file yet.
                string resPath = GarreLor.ResFactory.Instance.GetFilePathByResourceId(buildParam);

                // Without a local path the file is downloaded first. A download error is
                // logged and reported through loadFinished.
                if (string.IsNullOrEmpty(resPath))
                {
                    GarreLor.ResFactory.Instance.GetAssetFile(buildParam, (fileInfo) =>
                    {
                        if (string.IsNullOrEmpty(fileInfo.Error))
                        {
                            // The downloaded file's local path goes to the same loader a cached
                            // path would.
                            load.Invoke(fileInfo.LocalPath);
                        }
                        else
                        {
                            Debug.LogError(fileInfo.Error + "DownloadFailed");
                            loadFinished(false, null, string.Empty);
                        }
                    });
                }
                else
                {
                    load.Invoke(resPath);
                }



            }


        }
    }
}
