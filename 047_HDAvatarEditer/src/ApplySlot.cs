/*
 * Attaches configured plugin assets to the avatar's bones and later removes them. Apply takes
 * pending results from GetNeedAddPluginData, which skips plugins whose name already exists in the
 * role hierarchy. SetPluginInfo clones each asset under a new "_Bone" node on the configured
 * parent bone. It records the plugin in AvatarRole.Plugins and configures dynamic bones and
 * colliders. AddPluginMat then re-resolves shaders and sets textures. The created bone roots are
 * kept in slotInst, which RemoveApply and RemoveTargetApply destroy from.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HDAvatarEditer
{
    /// <summary>
    /// 插槽资源
    /// </summary>
    public class ApplySlot : ApplyBase
    {
        public static string HairShaderName = "AR/Matcap_Unlit_Mutiply_hair_twopass";
        /// <summary>
        /// Holds the bone-root objects returned by SetPluginInfo; a failed setup adds null, which
        /// both removal loops skip.
        /// </summary>
        public List<GameObject> slotInst = new List<GameObject>();
        public ApplySlot(CharacterBase C) : base(C)
        {

        }

        public override ApplyType Type
        {
            get { return ApplyType.Slot; }
        }

        /// <summary>
        /// The callback runs synchronously after every pending slot is handled, including when
        /// there are none.
        /// </summary>
        public override void Apply(Action callback)
        {
            var slots = GetNeedAddPluginData();
            foreach (var slot in slots)
            {
                if (!slot.HasValue) continue;
                var slotvalue = slot.Value;
                //修改和设置资源关联的相关属性
                GameObject Plugin = SetPluginInfo(slotvalue.PlguinInst, slotvalue.plguinconfig);
                //尝试将shader替换为可用的shader  再赋值相关材质
                AddPluginMat(slotvalue.PlguinInst, slotvalue.plguinTexes, CharacterBase.HairPluginShaderName);

                slotInst.Add(Plugin);
            }
            // Only owners that support editing are told about this apply instance.
            if (Owner.IsSupportEdit)
            {
                Owner.UpdateApplyInst(this);
            }
            if (null != callback)
                callback();
        }

        /// <summary>
        /// 递归查找当前插槽在角色模型中的节点类型
        /// 如果重复即为相同的节点
        /// </summary>
        /// <param name="role"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        private Transform FindPluginInRole(RetargetAvatar role, string name)
        {
            // Passing true includes inactive children, so hidden nodes also count as present; the
            // first name match in the returned order wins.
            var allTrans = role.GetComponentsInChildren<Transform>(true);
            foreach (var T in allTrans)
            {
                if (T.name == name)
                    return T;
            }

            return null;
        }

        protected GameObject SetPluginInfo(GameObject go, PLUGIN_CONFIG info)
        {
            var pluginconfig = info;
            // A missing config returns null before the role is touched.
            if (pluginconfig == null)
            {
                Debug.Log("插槽资源为空");
                return null;
            }

            // The clone's SkinnedMeshRenderer is dereferenced further down, so an asset without
            // one is rejected here.
            if (go.GetComponentInChildren<SkinnedMeshRenderer>() == null)
            {
                Debug.LogWarning("插槽SkinnedMeshRenderer为空");
                return null;
            }

            //从配置中获取插槽需要关联的挂点  并设置相关损发  和 局部缩放
            if (pluginconfig.pluginInfo.unique)
            {
                // For unique plugin types, each existing plugin of the same Type has its bone root
                // destroyed and its record removed before the new one is attached.
                for (int i = 0; i < Owner.AvatarRole.Plugins.Count; i++)
                {
                    if (Owner.AvatarRole.Plugins[i].Type == pluginconfig.pluginInfo.Type)
                    {
                        // Uses the existing plugin's Name plus "_Bone", which is the name given to bone
                        // roots below.
                        string name = Owner.AvatarRole.Plugins[i].Name + "_Bone";

                        var old = FindPluginInRole(Owner.AvatarRole, name);
                        if (null != old)
                        {
                            // Colliders that dynamic bones under the old root point to are taken
                            // out of their lists and destroyed before the root goes.
                            var dbs = old.GetComponentsInChildren<DynamicBone>();
                            for (int j = 0; j < dbs.Length; j++)
                            {
                                for (int k = 0; k < dbs[j].m_Colliders.Count; k++)
                                {
                                    var t = dbs[j].m_Colliders[k];
                                    dbs[j].m_Colliders.Remove(t);
                                    GameObject.DestroyImmediate(t);
                                }
                            }
                            Debug.Log("DestroyImmediate===="+ old.gameObject.name);
                            GameObject.DestroyImmediate(old.gameObject);
                        }
                        //清之前的记录
                        Owner.AvatarRole.Plugins.RemoveAt(i);
                        // Steps back after RemoveAt, so the element that shifted into slot i is
                        // also checked.
                        i--;
                    }
                }
            }
            // If the parent bone is missing, nothing is created and null is returned, although any
            // unique-type removal above has already happened.
            var bone = Owner.AvatarRole.FindBone(pluginconfig.pluginInfo.Parent, Owner.AvatarRole.transform);
            if (bone != null)
            {
                //创建插槽的节点  插槽资源添加在该节点之下
                var boneRoot = new GameObject();
                // The new node sits exactly on the bone, with zero offset and no rotation; only
                // its scale comes from the role.
                boneRoot.transform.parent = bone;
                boneRoot.transform.localPosition = Vector3.zero;
                boneRoot.transform.localRotation = Quaternion.identity;
                // The "_Bone" suffix is what the unique-replacement lookup and RemoveTargetApply
                // rely on to find this node.
                boneRoot.name = pluginconfig.pluginInfo.Name + "_Bone";
                go.name = go.name + "_slot";

                boneRoot.transform.localScale = Owner.AvatarRole.GetPluginBoneScale(pluginconfig.pluginInfo.Parent);
                var ClonePlugin = UnityEngine.GameObject.Instantiate(go);
                var sm = ClonePlugin.GetComponentInChildren<SkinnedMeshRenderer>();
                // Copying the shared mesh lets this instance's mesh be changed without touching
                // the asset's mesh used by other instances.
                var sharedmesh = GameObject.Instantiate(sm.sharedMesh);
                sm.sharedMesh = sharedmesh;

                // The clone gets exactly the configured name, which GetNeedAddPluginData searches
                // for to avoid adding the same plugin twice.
                ClonePlugin.name = pluginconfig.pluginInfo.Name;
                ClonePlugin.transform.parent = boneRoot.transform;
                // Position, scale and rotation from the config are relative to the bone root, not
                // to the bone.
                ClonePlugin.transform.localPosition = pluginconfig.pluginInfo.Position;
                ClonePlugin.transform.localScale = pluginconfig.pluginInfo.Scale;
                ClonePlugin.transform.localEulerAngles = pluginconfig.pluginInfo.Rotation;
                //记录插槽相关信息
                Owner.AvatarRole.Plugins.Add(pluginconfig.pluginInfo);

                // Colliders and dynamic bones are both configured against the role's root
                // transform; the bones use HIGH quality.
                for (int i = 0; i < pluginconfig.dynamicBoneColliderConfigs.Count; ++i)
                {
                    pluginconfig.dynamicBoneColliderConfigs[i].ConfigureComponent(Owner.AvatarRole.transform);
                }

                for (int i = 0; i < pluginconfig.dynamicBoneConfigs.Count; ++i)
                {
                    pluginconfig.dynamicBoneConfigs[i].ConfigureComponent(Owner.AvatarRole.transform, DBONEQUELITY.HIGH);
                }
                return boneRoot;
            }

            return null;
        }

        protected virtual void AddPluginMat(GameObject plugin, Dictionary<string, Texture2D> plguinTexes, string shadername)
        {

            if (plugin != null)
            {
                var skinmeshs = plugin.GetComponentsInChildren<SkinnedMeshRenderer>();
                for (int count = 0; count < skinmeshs.Length; count++)
                {
                    // Works on the renderer's shared material array, so changes reach every
                    // renderer that uses the same materials.
                    var mats = skinmeshs[count].sharedMaterials;
                    for (int index = 0; index < mats.Length; index++)
                    {
                        var mat = mats[index];
                        if (mat == null) continue;
                        if (mat.shader == null) continue;
                        //替换非法shader
                        if (!string.IsNullOrEmpty(mat.shader.name))
                        {
                            var ori = mat.shader.name;
                            // Each material's shader is looked up again by name and swapped in
                            // only when Shader.Find returns one; otherwise the current shader
                            // stays.
                            var s = Shader.Find(ori);
                            if (s != null)
                            {
                                mat.shader = s;
                            }
                        }
                        // Only materials whose shader name matches the requested one get textures.
                        if (mat.shader.name.Equals(shadername))
                        {
                            SetTexture(plguinTexes, mat,index);
                        }
                    }
                    // Writes the possibly changed array back as the renderer's materials.
                    skinmeshs[count].materials = mats;
                }
            }
        }

        protected virtual void SetTexture(Dictionary<string, Texture2D> plguinTexes, Material mat,int matindex)
        {
            // A null or empty texture map, or a null material, logs a warning and sets nothing.
            if (plguinTexes == null || plguinTexes.Count == 0 || mat == null)
            {
                Debug.LogWarningFormat("plguinTexes is null !!! ");
                return;
            }

            foreach (var texRecord in plguinTexes)
            {
                if (texRecord.Value == null)
                    continue;
                // The property name is the last '-' segment of the file name without extension:
                // "vec_i_xxxx_name-_album.png" gives "_album". A name with no '-' uses the whole
                // name.
                string fileName = System.IO.Path.GetFileNameWithoutExtension(texRecord.Key);

                string[] parts = fileName.Split('-');
                if (parts == null || parts.Length == 0)
                {
                    continue;
                }
                int count = parts.Length;

                //命名规范: vec_i_xxxx_name-_album
                //读取命名规范里 name的key 设置到插槽的材质上
                //Albedo替换
                string matPropName = parts[count - 1];
                // Textures whose derived property is not on the material are skipped.
                if (mat.HasProperty(matPropName))
                {
                    mat.SetTexture(matPropName, texRecord.Value);
                }
            }
        }

        /// <summary>
        /// Destroys each recorded root after removing its dynamic-bone colliders; slotInst itself
        /// and AvatarRole.Plugins are left as they are.
        /// </summary>
        public override void RemoveApply()
        {
            foreach (var obj in slotInst)
            {
                if (obj == null)
                    continue;
                else
                {
                    Debug.Log("RemoveApply====" + obj.name);
                    if (null != obj)
                    {
                        var dbs = obj.GetComponentsInChildren<DynamicBone>();
                        for (int j = 0; j < dbs.Length; j++)
                        {
                            for (int k = 0; k < dbs[j].m_Colliders.Count; k++)
                            {
                                var t = dbs[j].m_Colliders[k];
                                dbs[j].m_Colliders.Remove(t);
                                GameObject.DestroyImmediate(t);
                            }
                        }
                        GameObject.DestroyImmediate(obj.transform.gameObject);
                    }
                    GameObject.DestroyImmediate(obj);
                }
            }
        }

        public virtual void RemoveTargetApply(List<string> PluginDatas)
        {
            if (slotInst == null || slotInst.Count == 0)
            {
                Debug.LogWarningFormat("RemoveSlot Fail ! SlotIns is null! ");
                return;
            }
            // Survivors are collected in a copy, so slotInst isn't changed while matching and
            // deleting; the copy replaces it at the end.
            var curSlots = new List<GameObject>(slotInst);
            var ShouldDeleteSlots = slotInst.FindAll(slot =>
            {
                if (slot == null) return false;
                return PluginDatas.Exists(data =>
                {
                    if (string.IsNullOrEmpty(data)) return false;

                    // Entries may be paths or bare names; the extension and folders are stripped,
                    // and the raw string is used if that leaves nothing.
                    var pName = System.IO.Path.GetFileNameWithoutExtension(data);
                    if (string.IsNullOrEmpty(pName))
                        pName = data;  //只存了插槽名

                    // Slot names end in "_Bone", so stripping it gives the configured plugin name
                    // for comparison.
                    string slotPluginConfigName = slot.name.Replace("_Bone", "");

                    // Any substring match either way deletes the slot: slot "Hat01_Bone" with data
                    // "plugins/Hat01.prefab" gives pName "Hat01", which the first test matches.
                    if (slot.name.Contains(pName))
                    {
                        Debug.LogFormat("RemoveTarget slot name : {0}  targetPlugin Name  : {1} ", slot.name, pName);
                        // Returning the GameObject relies on UnityEngine.Object's implicit bool
                        // conversion, which is true for a live object.
                        return slot;
                    }
                    else if (slotPluginConfigName.Contains(pName))
                    {
                        Debug.LogFormat("RemoveTarget slotPluginConfigName.Contains(pName) : {0}  targetPlugin Name  : {1} ", slotPluginConfigName, pName);
                        return slot;
                    }
                    else if (pName.Contains(slotPluginConfigName))
                    {
                        Debug.LogFormat("RemoveTarget pName.Contains(slotPluginConfigName) : {0}  targetPlugin Name  : {1} ", slotPluginConfigName, pName);
                        return slot;
                    }
                    else
                        return false;
                });

            });
            foreach (var obj in ShouldDeleteSlots)
            {
                if (obj == null)
                    continue;
                else
                {
                    Debug.Log("removePlugins====" + obj.name);
                    if (null != obj)
                    {
                        var dbs = obj.GetComponentsInChildren<DynamicBone>();
                        for (int j = 0; j < dbs.Length; j++)
                        {
                            for (int k = 0; k < dbs[j].m_Colliders.Count; k++)
                            {
                                var t = dbs[j].m_Colliders[k];
                                dbs[j].m_Colliders.Remove(t);
                                GameObject.DestroyImmediate(t);
                            }
                        }

                        // Only deleted objects are dropped from the copy; null entries stay in it.
                        curSlots.Remove(obj);
                        GameObject.DestroyImmediate(obj.transform.gameObject);
                    }
                    GameObject.DestroyImmediate(obj);
                }
            }
            slotInst = curSlots;
        }


        /// <summary>
        /// 获取需要添加的插槽资源
        /// </summary>
        /// <returns></returns>
        public Nullable<LoadPluginResult>[] GetNeedAddPluginData()
        {
            // Returns only non-null entries, despite the Nullable element type.
            var needAddPlugins = new List<Nullable<LoadPluginResult>>();
            foreach (var slot in Owner.Data.PluginDatas.Datas)
            {
                LoadPluginResult Result = slot.Value;
                // Results missing either the loaded instance or its config are skipped with a
                // warning.
                if (Result.PlguinInst == null || Result.plguinconfig == null)
                {
                    Debug.LogWarning("plugin is null ! ");
                    continue;
                }

                // A plugin whose configured name already exists anywhere under the role is treated
                // as applied, so calling Apply again does not duplicate it.
                var hasPlugin = FindPluginInRole(Owner.AvatarRole, Result.plguinconfig.pluginInfo.Name);
                if (hasPlugin == null && Result.PlguinInst != null)
                {
                    needAddPlugins.Add(Result);
                }
            }
            return needAddPlugins.ToArray();
        }
    }
}
