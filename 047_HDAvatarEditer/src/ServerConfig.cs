/*
 * Plain data classes for a deformation setup. The focus config nests: FOCUSCONFIG holds parts and
 * exception lists, each part maps an int key to a BONEFOCUS_FOCUSCONFIG, and that holds a list of
 * per-bone entries. Each level's CopyData makes a deep copy: it allocates fresh child objects and
 * arrays and calls the child's CopyData, so a copy shares no arrays or lists with its source.
 * DEFORMATIONCONFIG gathers the focus config with age, Dmap, morph and shared-resource settings,
 * all initialised non-null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using CommonUtility;
using LitJson;
using MultiLoader;

namespace HDAvatarEditer
{
    /// <summary>
    /// 骨骼聚焦说明
    /// </summary>
    public class BONEINFO_FOCUSCONFIG
    {
        public string boneName;             //骨骼名字
        public Ajust_Type editType;
        /// <summary>
        /// The two bounds are Vector3 structs, so CopyData copies them by value.
        /// </summary>
        public Vector3 boneMinValue;
        public Vector3 boneMaxValue;
        /// <summary>
        /// Defaults to an empty array rather than null, so CopyData can read Length on a
        /// default-constructed source.
        /// </summary>
        public int[] mapInfo = new int[0];  //受影响的部件
        public bool IsEffective = false;
        public void CopyData(BONEINFO_FOCUSCONFIG info)
        {
            boneName = info.boneName;
            editType = info.editType;
            boneMinValue = info.boneMinValue;
            boneMaxValue = info.boneMaxValue;
            // A new array is allocated before copying, so later edits to either instance's mapInfo
            // do not affect the other.
            mapInfo = new int[info.mapInfo.Length];
            info.mapInfo.CopyTo(mapInfo, 0);
            IsEffective = info.IsEffective;
        }
    }

    /// <summary>
    /// 瞄准区域分类
    /// </summary>
    public class HITREGION_FOCUSCONFIG
    {
        /// <summary>
        /// Both arrays default to empty, so CopyData works on a default-constructed source.
        /// </summary>
        public int[] vertexList = new int[0];   //激活的点
        public int[] keyPoint = new int[0];     //未激活的点
        public void CopyData(HITREGION_FOCUSCONFIG info)
        {
            vertexList = new int[info.vertexList.Length];   //激活的点
            info.vertexList.CopyTo(vertexList, 0);
            keyPoint = new int[info.keyPoint.Length];     //未激活的点
            info.keyPoint.CopyTo(keyPoint, 0);     //未激活的点
        }
    }

    /// <summary>
    /// 骨骼聚焦配置表
    /// </summary>
    public class BONEFOCUS_FOCUSCONFIG
    {
        public int type;
        public string name;                 //BP_DmapL_Lips_TransTable       BONE_CHINA_L
        public int[] dmapID = new int[0];   //相机视点 Dmap  3开始  无脸6 18 24  14 16
        public List<BONEINFO_FOCUSCONFIG> listBoneInfo = new List<BONEINFO_FOCUSCONFIG>(); //骨骼名字列表，角度旋转大小，属于bg Dmap的部件
        /// <summary>
        /// listBoneInfo is cleared first, so the target ends with exactly the source's entries,
        /// each one a new copy.
        /// </summary>
        public void CopyData(BONEFOCUS_FOCUSCONFIG info)
        {
            type = info.type;
            name = info.name;
            dmapID = new int[info.dmapID.Length];
            info.dmapID.CopyTo(dmapID, 0);
            listBoneInfo.Clear();
            for (int i = 0; i < info.listBoneInfo.Count; i++)
            {
                BONEINFO_FOCUSCONFIG temp = new BONEINFO_FOCUSCONFIG();
                temp.CopyData(info.listBoneInfo[i]);
                listBoneInfo.Add(temp);
            }
        }
    }

    /// <summary>
    /// 身体部位聚焦 Table
    /// </summary>
    public class FOCUSPART_FOCUSCONFIG
    {
        public string name;

        /// <summary>
        /// Keys come straight from the source dictionary in CopyData, so Add there cannot meet a
        /// duplicate key.
        /// </summary>
        public Dictionary<int, BONEFOCUS_FOCUSCONFIG> listBoneFocus = new Dictionary<int, BONEFOCUS_FOCUSCONFIG>();  //key相机视点 BP_DmapL_Lips_TransTable
        public void CopyData(FOCUSPART_FOCUSCONFIG info)
        {
            name = info.name;
            // Clearing first makes the copy replace, not merge with, any existing entries.
            listBoneFocus.Clear();
            foreach (KeyValuePair<int, BONEFOCUS_FOCUSCONFIG> pair in info.listBoneFocus)
            {
                BONEFOCUS_FOCUSCONFIG temp = new BONEFOCUS_FOCUSCONFIG();
                temp.CopyData(pair.Value);
                listBoneFocus.Add(pair.Key, temp);
            }
        }
    }


    /// <summary>
    /// 例外聚焦配置表
    /// </summary>
    public class EXCEPTION_FOCUSCONFIG
    {
        public List<BONEFOCUS_FOCUSCONFIG> listFocus = new List<BONEFOCUS_FOCUSCONFIG>();
        /// <summary>
        /// Copies are appended to listFocus; FOCUSCONFIG.CopyData calls this only on a freshly
        /// constructed instance, whose list starts empty.
        /// </summary>
        public void CopyData(EXCEPTION_FOCUSCONFIG info)
        {
            for (int i = 0; i < info.listFocus.Count; i++)
            {
                BONEFOCUS_FOCUSCONFIG temp = new BONEFOCUS_FOCUSCONFIG();
                temp.CopyData(info.listFocus[i]);
                listFocus.Add(temp);
            }
        }
    }


    /// <summary>
    /// 骨骼聚焦配置文件
    /// </summary>
    public class FOCUSCONFIG
    {
        public List<FOCUSPART_FOCUSCONFIG> listParts = new List<FOCUSPART_FOCUSCONFIG>() { };

        public List<EXCEPTION_FOCUSCONFIG> listException = new List<EXCEPTION_FOCUSCONFIG>();
        public void Clear()
        {
            listParts.Clear();
            listException.Clear();
        }

        /// <summary>
        /// Calls Clear first, so after copying, this instance holds exactly the source's parts and
        /// exceptions in the same order.
        /// </summary>
        public void CopyData(FOCUSCONFIG info)
        {
            Clear();
            foreach (FOCUSPART_FOCUSCONFIG parInfo in info.listParts)
            {
                FOCUSPART_FOCUSCONFIG temp = new FOCUSPART_FOCUSCONFIG();
                temp.CopyData(parInfo);
                listParts.Add(temp);
            }
            for (int i = 0; i < info.listException.Count; i++)
            {
                EXCEPTION_FOCUSCONFIG temp = new EXCEPTION_FOCUSCONFIG();
                temp.CopyData(info.listException[i]);
                listException.Add(temp);
            }
        }
    }



    /// <summary>
    /// blendshape
    /// </summary>
    public class BLENDSHAPECONFIG
    {
        /// <summary>
        /// Carries no copy method; assigning an instance elsewhere shares its delta arrays by
        /// reference.
        /// </summary>
        public int bodyPart;
        public int index;
        public string name;
        public Vector3[] deltVerts;
        public Vector3[] deltNormals;
        public Vector3[] deltTangents;
    }


    /// <summary>
    /// 整体参数配置表
    /// </summary>
    public class DEFORMATIONCONFIG
    {
        /// <summary>
        /// Every member starts non-null, so a new instance can be read or copied into without null
        /// checks.
        /// </summary>
        public string description = "";
        public PHYSIQUE_TYPE type = PHYSIQUE_TYPE.Origin;

        public ModelAgeInfo AllModelAgeConfig = new ModelAgeInfo();
        public List<DmapInfo> AllDmapConfig = new List<DmapInfo>();
        public List<MorphInfo> AllMorphConfig = new List<MorphInfo>();
        public FOCUSCONFIG AllBoneFocusConfig = new FOCUSCONFIG();
        public Dictionary<string, CommonRes> CommonRes = new Dictionary<string, HDAvatarEditer.CommonRes>();
    }
}
