/*
 * Builds character GameObjects and answers questions about character XML data. Each LoadRole
 * overload makes an empty GameObject, attaches a Character, and starts CreateCharacterRole from a
 * ResId, an XML path or a CharacterInfo. It wraps the caller's callback so that on failure the new
 * object is destroyed, and on success the total load time is recorded when debug timing is on. The
 * helpers deserialize a character XML to list its part ResIds or their local download state.
 * RoleTempalteRecover and RoleTemplateRecover go from id to cached file to parsed info, then build
 * a fresh character from template-merged info. All timing goes through the single global stopwatch
 * StopWatchTimer.swTimer.GlobalSW, keyed by the role's name in HDModuleHandle.ModuleTime.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using ResTransfer;
using UniRx;
using static HDAvatarEditer.HDAvartarModule;
using MultiLoader.Data;

namespace HDAvatarEditer
{
    public static class GlobalConfig
    {
        public static bool isEnableComputeShader = false;
    }
    public static class CharacterFactory
    {
        public static Dictionary<string, List<string>> TaskGuids = new Dictionary<string, List<string>>();

        //重新设置人物的Shader  主要用于编辑器模式下！
        internal static void SetShader(GameObject go)
        {
            SkinnedMeshRenderer[] meshes = go.GetComponentsInChildren<SkinnedMeshRenderer>();
            if (meshes == null)
                return;
            foreach (SkinnedMeshRenderer mesh in meshes)
            {
                if (mesh)
                {
                    Material[] mats = mesh.sharedMaterials;
                    foreach (Material mat in mats)
                    {
                        // Looks the shader up again by its own name so the material is bound to
                        // the shader instance found at run time; if Find returns nothing, the
                        // material keeps its current shader.
                        Shader shader = Shader.Find(mat.shader.name);
                        if (shader)
                        {
                            mat.shader = shader;
                        }
                    }
                    // The shaders were changed on the material objects themselves, which are
                    // shared with any other renderer using them; the array is then assigned back
                    // to the renderer.
                    mesh.sharedMaterials = mats;
                }
            }
        }

        /// <summary>
        /// 推荐使用的创建人物的接口。GUID为资源库生成的GUID
        /// </summary>
        public static Progress LoadRole(ResId fileguid, int lod, bool isSupportEdit, OnCreateCharacterFinished callback = null)
        {
            // The network guid wins when present, e.g. Netguid "" and LocalResName "hero01" give
            // "hero01"; this name keys the timing record, the GameObject and the serialized data.
            string RoleName = string.IsNullOrEmpty(fileguid.Netguid) ? fileguid.LocalResName : fileguid.Netguid;

            // The timing record is created under RoleName here, and the callback fetches it again
            // by the same name, so both must match.
            if (HDModuleHandle.IsDebugRoleTime)
            {
                StopWatchTimer.swTimer.InitGlobalSW();
                HDModuleHandle.ModuleTime.CreateCurRoleTime(RoleName);
            }

            GameObject characterobj = new GameObject();
            characterobj.name = RoleName;

            Character characterscript = characterobj.AddComponent<Character>();
            characterscript.CharacterSerializedata.RoleName = RoleName;

            // The Progress from CreateCharacterRole is returned to the caller, while the callback
            // below runs when creation finishes.
            return characterscript.CreateCharacterRole(fileguid, lod, isSupportEdit, (bool isSuccess, CharacterBase r, List<string> errorMsg) =>
            {
                if (!isSuccess)
                {
                    // A failed load leaves no object behind, and the caller receives null instead
                    // of the partial CharacterBase.
                    UnityEngine.Object.Destroy(characterobj);
                    callback?.Invoke(isSuccess, null, errorMsg);
                    return;
                }

                if (HDModuleHandle.IsDebugRoleTime)
                {
                    StopWatchTimer.swTimer.GlobalSW.Stop();
                    long ms = StopWatchTimer.swTimer.GlobalSW.ElapsedMilliseconds;
                    // Reset after reading so the next load measured by this shared stopwatch
                    // starts from zero.
                    StopWatchTimer.swTimer.GlobalSW.Reset();
                    LoadRoleTime curtime = HDModuleHandle.ModuleTime.GetCurRole(RoleName);
                    curtime.TotalTime = ms; ;
                    HDModuleHandle.ModuleTime.PrintModuleInitTime_NextFrame(RoleName);
                }

                callback?.Invoke(isSuccess, r, errorMsg);
            });
        }

        /// <summary>
        /// 推荐使用的创建人物的接口。Xml的路径
        /// </summary>
        public static Progress LoadRole(string XMlPath, int lod, bool isSupportEdit, OnCreateCharacterFinished Callback = null)
        {
            // Bad input is reported synchronously through the callback, and the returned Progress
            // is null, so callers must check it.
            if (string.IsNullOrEmpty(XMlPath))
            {
                List<string> ErrorMsg = new List<string>();
                ErrorMsg.Add("XMlPath is null!!");
                Callback?.Invoke(false, null,ErrorMsg);
                return null;
            }

            // The file name becomes the role name, e.g. "roles/abc123.xml" gives "abc123"; a path
            // ending in a separator gives "".
            string filename = Path.GetFileNameWithoutExtension(XMlPath);
            string nameguid = string.IsNullOrEmpty(filename) ? "" : filename;
            if (HDModuleHandle.IsDebugRoleTime)
            {
                StopWatchTimer.swTimer.InitGlobalSW();
                HDModuleHandle.ModuleTime.CreateCurRoleTime(nameguid);
            }
            GameObject characterobj = new GameObject();
            characterobj.name = nameguid;
            Character characterscript = characterobj.AddComponent<Character>();
            characterscript.CharacterSerializedata.RoleName = nameguid;

            return characterscript.CreateCharacterRole(XMlPath, lod, isSupportEdit, (bool isSuccess, CharacterBase r, List<string> errorMsg) =>
            {
                if (!isSuccess)
                {
                    UnityEngine.Object.Destroy(characterobj);
                    Callback?.Invoke(isSuccess, null,errorMsg);
                    return;
                }
                characterobj.name = nameguid;
                if (HDModuleHandle.IsDebugRoleTime)
                {
                    StopWatchTimer.swTimer.GlobalSW.Stop();
                    long ms = StopWatchTimer.swTimer.GlobalSW.ElapsedMilliseconds;
                    StopWatchTimer.swTimer.GlobalSW.Reset();
                    LoadRoleTime curtime = HDModuleHandle.ModuleTime.GetCurRole(nameguid);
                    curtime.TotalTime = ms; ;
                    HDModuleHandle.ModuleTime.PrintModuleInitTime_NextFrame(nameguid);
                }
                Callback?.Invoke(isSuccess, r,errorMsg);

            });
        }
        /// <summary>
        /// 创建人物的接口 根据当前人物的XML参数来创建人物
        /// </summary>
        public static Progress LoadRole(CharacterInfo info, int lod, bool isSupportEdit, OnCreateCharacterFinished Callback = null)
        {
            if (info == null)
            {
                List<string> ErrorMsg = new List<string>();
                ErrorMsg.Add("CharacterInfo is null!!");
                Callback?.Invoke(false, null,ErrorMsg);
                return null;
            }

            // A null or empty RoleName becomes "", which then names both the GameObject and the
            // timing record.
            string nameguid = string.IsNullOrEmpty(info.RoleName) ? "" : info.RoleName;

            if (HDModuleHandle.IsDebugRoleTime)
            {
                StopWatchTimer.swTimer.InitGlobalSW();
                HDModuleHandle.ModuleTime.CreateCurRoleTime(nameguid);
            }
            GameObject characterobj = new GameObject();
            characterobj.name = nameguid;
            // Unlike the other overloads, CharacterSerializedata.RoleName is not assigned here
            // before creation.
            Character characterscript = characterobj.AddComponent<Character>();

            return characterscript.CreateCharacterRole(info, lod, isSupportEdit, (bool isSuccess, CharacterBase r, List<string> errorMsg) =>
            {
                if (!isSuccess)
                {
                    UnityEngine.Object.Destroy(characterobj);
                    Callback?.Invoke(isSuccess, null,errorMsg);

                    return;
                }
                characterobj.name = nameguid;
                if (HDModuleHandle.IsDebugRoleTime)
                {
                    StopWatchTimer.swTimer.GlobalSW.Stop();
                    long ms = StopWatchTimer.swTimer.GlobalSW.ElapsedMilliseconds;
                    StopWatchTimer.swTimer.GlobalSW.Reset();
                    LoadRoleTime curtime = HDModuleHandle.ModuleTime.GetCurRole(nameguid);
                    curtime.TotalTime = ms; ;
                    HDModuleHandle.ModuleTime.PrintModuleInitTime_NextFrame(nameguid);
                }
                Callback?.Invoke(isSuccess, r,errorMsg);

            });

        }
        /// <summary>
        /// 获取当前DIY的XML的人物的ID列表{commonbody,commonpants,commonshoes...segment,skinmaskid}
        /// </summary>
        public static List<ResId> GetRolePartsIds(string XmlFilePath, int lod)
        {
            // Every failure path returns null rather than an empty list, so callers must tell the
            // two apart.
            List<ResId> result = new List<ResId>();
            if (string.IsNullOrEmpty(XmlFilePath))
            {
                UnityEngine.Debug.Log("XmlFilePath is nullor empty!!");
                return null;
            }
            if (!File.Exists(XmlFilePath))
            {
                UnityEngine.Debug.Log("找不到当前路径下的xml文件！！Path:" + XmlFilePath);
                return null;
            }
            CharacterInfo data = new CharacterInfo();

            // The returned error string is ignored here, so a failed parse shows up only as an
            // empty part list below.
            CharacterInfo.DeserializeCharacterInfo(XmlFilePath, ref data);

            List<ResToLoaderInfo> PartsResIds = data.GetResInfoList();

            // An empty or missing part list is treated as an old-format resource and yields null.
            if (PartsResIds != null && PartsResIds.Count > 0)
            {
                foreach (ResToLoaderInfo item in PartsResIds)
                {
                    // Removes repeated ids while keeping first-seen order, e.g. parts A, B, A give
                    // A, B; each check scans the list built so far.
                    if (result.Exists(id => id.Equal(item.resid)))
                        continue;
                    result.Add(item.resid);
                }
            }
            else
            {
                UnityEngine.Debug.Log("这是旧版本资源，不支持当前的功能！！");
                return null;
            }

            return result;

        }
        /// <summary>
        /// 获取下载列表
        /// </summary>
        public static List<ResDownloadInfo> GetFinishedCharacterDownloadInfo(ResId characterGuid, string Style, int lod)
        {
            ResId FinishedGuid = characterGuid;
            // A null local path means the finished character's XML is not available locally, so
            // nothing can be listed.
            string localpath = HDModuleHandle.ResMgr.GetResLocalPath(FinishedGuid, Style, lod);
            if (localpath == null)
            {
                UnityEngine.Debug.Log("本地获取不到" + characterGuid + "该人物成品资源的XML");
                return null;
            }

            CharacterInfo data = new CharacterInfo();
            HDModuleHandle.ResMgr.DeserializeCharacterData(localpath, ref data);

            List<ResToLoaderInfo> PartsResIds = data.GetResInfoList();

            if (PartsResIds == null || PartsResIds.Count == 0)
            {
                UnityEngine.Debug.Log("这是旧版本资源，不支持当前的接口！！，请使用旧版本的接口");
                return null;
            }

            List<ResDownloadInfo> resultlist = new List<ResDownloadInfo>();
            // One entry per part in XML order; unlike GetRolePartsIds, repeated ids are not
            // merged.
            foreach (ResToLoaderInfo item in PartsResIds)
            {
                ResDownloadInfo Result = new ResDownloadInfo();
                string path = HDModuleHandle.ResMgr.GetResLocalPath(item.resid, Style, lod);
                // A part counts as downloaded only when a non-empty local path exists;
                // downloadPath is set either way, so it is null or "" for missing parts.
                if (path == "" || path == null)
                {
                    Result.resGuid = item.resid;
                    Result.isDownLoad = false;
                    Result.downloadPath = path;
                    resultlist.Add(Result);
                }
                else
                {
                    Result.resGuid = item.resid;
                    Result.isDownLoad = true;
                    Result.downloadPath = path;
                    resultlist.Add(Result);

                }

            }
            return resultlist;
        }

        /// <summary>
        ///获取当前随机人物的部件的ID列表{commonbody,commonpants,commonshoes...segment,skinmaskid}
        /// </summary>
        public static void GetRolePartsIds(ResId id, int lod, Action<List<ResId>> Callback)
        {
            List<ResId> Resids = new List<ResId>();
            // An empty id is reported synchronously with a null list, without starting any load.
            if (id.isEmpty())
            {
                Debug.LogFormat(" GetRolePartsIds() error: the id is empty!!!");
                Callback?.Invoke(null);
                return;
            }
            // The role XML is fetched with style NONE; on success its cached file is parsed by the
            // path overload, which can still hand null to the callback.
            HDModuleHandle.ResMgr.LoadResByGuid(id, ResStyle.NONE.ToString(), lod, (DownLoadResultData result) =>
            {
                if (!string.IsNullOrEmpty(result.error))
                {
                    Debug.LogFormat(" GetRolePartsIds() error: {0}!!!", result.error);
                    Callback?.Invoke(null);
                    return;
                }
                else
                {
                    Resids = GetRolePartsIds(result.CachePath,lod);
                    Callback?.Invoke(Resids);
                }
            });
        }
        /// <summary>
        /// 人物还原到某一个属性,需要再次调用Set方法去设置，推荐使用
        /// </summary>
        public static void RoleTempalteRecover(CharacterBase OrginRole,ResId templateinfoid,bool isRecover, OnCreateCharacterFinished Callback = null)
        {
            // The failure is reported synchronously with the message in the error list and a null
            // character.
            if (templateinfoid.isEmpty())
            {
                Callback?.Invoke(false, null, new List<string>() { "templateinfo id  is empty!!" });
                return;
            }
            // The template is loaded with the original role's own style and LOD, so the resolved
            // file matches that role.
            HDModuleHandle.ResMgr.LoadResByGuid(templateinfoid, OrginRole.CharacterStyle, OrginRole.CharacterLodLevel, (DownLoadResultData result) =>
            {
                if (!string.IsNullOrEmpty(result.error))
                {
                    Callback?.Invoke(false, null, new List<string>() { result.error });
                    return;
                }
                else
                {
                    RoleTempalteRecover(OrginRole, result.CachePath, isRecover, Callback);
                }
            });

        }
        public static void RoleTempalteRecover(CharacterBase OrginRole,string templateinfofilePath, bool isRecover, OnCreateCharacterFinished Callback = null)
        {
            CharacterInfo TemplateContextInfo = new CharacterInfo();
            // DeserializeCharacterInfo reports failure by returning a non-empty message, which is
            // passed on as the callback's only error.
            string resultstr = CharacterInfo.DeserializeCharacterInfo(templateinfofilePath, ref TemplateContextInfo);
            if (!string.IsNullOrEmpty(resultstr))
            {
                Callback?.Invoke(false, null, new List<string>() { resultstr });
                return;
            }
            else
            {
                // Hands the parsed template to the CharacterInfo overload, spelled
                // RoleTemplateRecover.
                RoleTemplateRecover(OrginRole, TemplateContextInfo, isRecover, Callback);
            }
        }
        /// <summary>
        /// The original role is only read; a new character is built from the merged info, and that
        /// new character is what the callback receives.
        /// </summary>
        public static void RoleTemplateRecover(CharacterBase OrginRole, CharacterInfo Templateinfo, bool isRecover, OnCreateCharacterFinished Callback = null)
        {

            CharacterInfo info = new CharacterInfo();
            // Fills info from the template and the original role, with isRecover passed through to
            // shape the merge.
            OrginRole.GetTemplateRecoverInfo(Templateinfo, isRecover, ref info);
            string guidname = OrginRole.gameObject.name;
            string nameguid = string.IsNullOrEmpty(guidname) ? "" : guidname;
            // GetCurRole's result is dereferenced without a check, so a timing record must already
            // exist under the original object's name.
            HDAvartarModule.HDModuleHandle.ModuleTime.GetCurRole(nameguid).guid = nameguid;
            GameObject characterobj = new GameObject();
            characterobj.name = nameguid;
            Character characterscript = characterobj.AddComponent<Character>();
            characterscript.CharacterSerializedata.RoleName = nameguid;
            // The Progress from CreateCharacterRole is discarded, since this method returns
            // nothing.
            characterscript.CreateCharacterRole(info, OrginRole.CharacterLodLevel, OrginRole.IsSupportEdit, (bool isSuccess, CharacterBase r, List<string> errorMsg) =>
            {
                if (!isSuccess)
                {
                    UnityEngine.Object.Destroy(characterobj);
                    Callback?.Invoke(isSuccess, null,errorMsg);

                    return;
                }
                // Unlike LoadRole, the stopwatch is stopped and TotalTime recorded even when debug
                // timing is off, and it is not initialized in this method, so it measures from the
                // last InitGlobalSW call; only the printing is gated.
                StopWatchTimer.swTimer.GlobalSW.Stop();
                long ms = StopWatchTimer.swTimer.GlobalSW.ElapsedMilliseconds;
                StopWatchTimer.swTimer.GlobalSW.Reset();
                characterobj.name = nameguid;
                LoadRoleTime curtime = HDModuleHandle.ModuleTime.GetCurRole(nameguid);
                curtime.TotalTime = ms; ;
                if (HDModuleHandle.IsDebugRoleTime)
                    HDModuleHandle.ModuleTime.PrintModuleInitTime_NextFrame(nameguid);

                Callback?.Invoke(isSuccess, r,errorMsg);

            });
        }
    }


}
