/*
 * Plain data types for an avatar editor. They cover per-role records (name, skeleton, humanoid
 * bone and skeleton lists, animation clips, controller, a humanoid-bone-to-string map and shared
 * material instances), per-part records holding a model, a PLUGIN_CONFIG and a DmapByteInfo list,
 * and small transform holders. None of these types does work beyond storing values, except
 * RolePartObj.GetPartName, which chooses between two name fields.
 */
using System.Collections.Generic;
using UnityEngine;


namespace HDAvatarEditer
{
    public struct ChangeBoneInfo
    {
        public string              boneName;
        public Vector3             Position;
        public Quaternion          Rotation;
        public Vector3             Scale;

        /// <summary>
        /// Copies the four arguments into the fields unchanged; InTranslate becomes Position.
        /// </summary>
        public ChangeBoneInfo(string InBoneName,Vector3 InTranslate,Quaternion InRotation,Vector3 InScale)
        {
            this.boneName = InBoneName;
            this.Position = InTranslate;
            this.Rotation = InRotation;
            this.Scale = InScale;
        }
    }

   
    public class AvatarRoleInfo
    {
        public string                               AvatarRoleName;
        public GameObject                           Skelton;
        public HumaniodInfo                         avatarinfo;
        public AnimationClip[]                      Clips;
        /// <summary>
        /// Starts true for every new role; nothing in these types clears it.
        /// </summary>
        public bool                                 isFirstChangedColth = true;
        public RuntimeAnimatorController            Controller = null;
        /// <summary>
        /// Created empty with each instance, so callers can add entries without a null check; the
        /// same holds for ShareMaterials below.
        /// </summary>
        public Dictionary<HumanBodyBones, string>   HumanBoneRetargetInfo = new Dictionary<HumanBodyBones, string>();
        public List<MatInstInfo>                    ShareMaterials = new List<MatInstInfo>();

    }

    public struct MatInstInfo
    {
        public string         MaterialName;
        public Material       MatIns;

        public MatInstInfo(string InMatName,Material InMatIns)
        {
            this.MaterialName = InMatName;
            this.MatIns = InMatIns;
        }
    }

    public struct RolePartObj
    {
        public string                 PartName;
        public string                 pType;
        public GameObject             model;
        public PLUGIN_CONFIG          dboneConfig;
        public List<DmapByteInfo>     DmapFiles;
        public int                    layer;
        public bool                   isinflueceByModelBone;

        public string                 SubPartName;

        /// <summary>
        /// Every parameter has a default, but a bare new RolePartObj() still uses the implicit
        /// struct default, not this constructor. Only a call with at least one argument gets pType
        /// "Woman" and isinflueceByModelBone true.
        /// </summary>
        public   RolePartObj(string   Inpartname = "",
                string  Inptype      = "Woman",
                GameObject  Inmodel  = null,
                PLUGIN_CONFIG        Indboninfo = null,
                List<DmapByteInfo>   Indmapfiles = null,
                int       Inlayer  = 0,bool InisinflueceByModelBone = true,string InSubPartNameType = "")
        {
            PartName = Inpartname;
            pType    = Inptype;
            model    = Inmodel;
            dboneConfig = Indboninfo;
            DmapFiles = Indmapfiles;
            layer     = Inlayer;
            isinflueceByModelBone = InisinflueceByModelBone;
            SubPartName = InSubPartNameType;
        }

        public string GetPartName()
        {
            // SubPartName wins when it is non-empty. For example, PartName "Hair" with SubPartName
            // "" returns "Hair", and with SubPartName "Fringe" returns "Fringe".
            return string.IsNullOrEmpty(SubPartName) ? PartName : SubPartName;
        }
    }


    public class BoneTransform
    {
       public Vector3 Pos = Vector3.zero;
       /// <summary>
       /// new Quaternion() has all four components zero, not Quaternion.identity; scale below
       /// likewise starts as the zero vector.
       /// </summary>
       public Quaternion rotation = new Quaternion();
       public Vector3 scale = new Vector3();
       public Vector3 localElur = Vector3.zero;
    }

    public class HumaniodInfo
    {
        public List<HumanBone>              HumanBones = new List<HumanBone>();
        public List<SkeletonBone>           Skeltones = new List<SkeletonBone>();
    }
}
