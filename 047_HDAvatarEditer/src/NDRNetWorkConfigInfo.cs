/*
 * Holds the network settings the avatar editor uses for each resource environment. The constructor
 * records the chosen environment in a shared static field and fills one Netinfo with that
 * environment's root category code, GUID, category name and user name. The static strings are
 * fixed resource-metadata codes, pairs of test and formal category codes, and slash-separated
 * category paths.
 */
using UnityEngine;
using System.Xml.Serialization;

namespace HDAvatarEditer
{
    public class NDRNetWorkConfigInfo
    {
        /// <summary>
        /// Static, so every constructor call overwrites it and the last instance built decides the
        /// environment for all code that reads it.
        /// </summary>
        public static NDREnv ndrEnv;

        public Netinfo info
        {
            get { return _info; }
        }

        /// <summary>
        /// Created at field initialization so the constructor can assign its fields directly. For
        /// an environment value other than the two handled cases it keeps its defaults, and the
        /// user name is not stored either.
        /// </summary>
        private Netinfo _info = new Netinfo();

        public NDRNetWorkConfigInfo(NDREnv env, string strUserName)
        {
            ndrEnv = env;
            // The two branches differ only in root category code and GUID. The category name and
            // user name are set the same way in both.
            switch (env)
            {
                case NDREnv.TestEnv:
                    // Same value as roleEditor_Test, so the test root is the role editor library
                    // code.
                    _info.rootParCateCode = "RC01080000000000";
                    _info.NetResReflectInfoGuid = "699e3ad8-e87c-470d-8c71-61c99af6b380";
                    _info.CategoryName = "角色2.0";
                    _info.strUserName = strUserName;
                    break;
                case NDREnv.FormalEnv:
                    // Same value as roleEditor_Formal, mirroring the test branch.
                    _info.rootParCateCode = "RC01070000000000";
                    _info.NetResReflectInfoGuid = "611b4300-e225-45ac-b9f9-9090d8d33542";
                    _info.CategoryName = "角色2.0";
                    _info.strUserName = strUserName;
                    // Only the formal branch logs the user name. The test branch stores it
                    // silently.
                    Debug.Log("strUserName1:" + strUserName);
                    break;
            }
        }

        /// <summary>
        /// 显式类型编码,不能直接修改,除非恰当了解其含义
        /// </summary>
        public static string ExplictCategory = "$RA0106";

        /// <summary>
        /// 统一资源分类编码,不能直接修改
        /// </summary>
        public static string UniformResCategory = "RT022";

        /// <summary>
        ///falsh文件大小的值域范围,不能直接修改
        /// </summary>
        public static string ResRange = "RL004000";

        /// <summary>
        /// 游戏引擎资源文件扩展名,不能直接修改
        /// </summary>
        public static string UnityMaterial = "$F080001";

        /// <summary>
        /// 3d模型资源文件扩展名,不能直接修改
        /// </summary>
        public static string ThreeDemisionRes = "$F080002";

        //资源提供单位
        public static string resProvider = "示例科技公司";
        //资源来源
        public static string resProviderSource = "自创生产";
        //资源提供模式
        public static string resPublisher = "Contoso";
        public static string resProvidermode = "角色2.0";
        //公共库
        public static string publicLib = "ND公共库";
        //资源版本
        public static string strVersion = "1.0.0.0";


        /// <summary>
        /// 3D模型库的类目编码
        /// </summary>
        public static string ThreeDModole_Test = "RC01000000000000";
        /// <summary>
        /// 角色编辑器库类目编码
        /// </summary>
        public static string roleEditor_Test = "RC01080000000000";
        /// <summary>
        /// 角色编辑器终成库类目编码
        /// </summary>
        public static string FinishLib_Test = "RC01080900000000";
        /// <summary>
        /// 风格
        /// </summary>
        public static string StyleCategory_Test = "TS0600000000000";
        /// <summary>
        /// 写实
        /// </summary>
        public static string Realistic_Test = "TS0600900000000";
        /// <summary>
        /// 状态
        /// </summary>
        public static string BrandND_Test = "PR22000000";
        /// <summary>
        /// 查询数据库路径
        /// </summary>
        public static string SqlCataCode_Formal = "RC01071600000000";
        /// <summary>
        /// The test and formal SQL codes differ only in their category segment, in the same way as
        /// the two root codes set in the constructor.
        /// </summary>
        public static string SqlCataCode_Test = "RC01081000000000";
        /// <summary>
        /// This and the following path strings have no test or formal variant. Each begins with the
        /// same category name the constructor writes into CategoryName.
        /// </summary>
        public static string SqlCataCode = "角色2.0/配置数据库";
        public static string RoleStyleCataCode = "角色2.0/配置表/风格配置表";
        public static string ShaderCataCode = "角色2.0/配置表/Shader配置表";
        public static string WomanBoneConfigCataCode = "角色2.0/骨骼总配置表/女性/骨骼配置表";
        public static string ManBoneConfigCataCode = "角色2.0/骨骼总配置表/男性/骨骼配置表";
        public static string ChildBoneConfigCataCode = "角色2.0/骨骼总配置表/小孩/骨骼配置表";
        public static string DmapConfigCataCode = "角色2.0/配置表/体型变换配置表";

        /// <summary>
        /// 3D模型库的类目编码
        /// </summary>
        public static string ThreeDModole_Formal = "RC01000000000000";
        /// <summary>
        /// 角色编辑器库类目编码
        /// </summary>
        public static string roleEditor_Formal = "RC01070000000000";
        /// <summary>
        /// 角色编辑器终成库类目编码
        /// </summary>
        public static string FinishLib_Formal = "RC01071500000000";
        /// <summary>
        /// 风格
        /// </summary>
        public static string StyleCategory_Formal = "TS0400000000000";
        /// <summary>
        /// 写实
        /// </summary>
        public static string Realistic_Formal = "TS0402600000000";
        /// <summary>
        /// 状态
        /// </summary>
        public static string BrandND_Formal = "PR03000000";
    }
}
