using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using HDAvatarEditer;
using Mono.Data.Sqlite;
using Newtonsoft.Json.Linq;
using Tests.Resources;
using UnityEngine;

namespace Tests.HDAvatarEditer
{
    /// <summary>
    /// The HD avatar module started as its callers start it (HDModuleHandle.InitModule, network pipeline) against the
    /// replacement resource server: the style's configs, its resource database and small part bundles (a four-bone
    /// skeleton, a body and a shoe of a few triangles, each skinned to its own copy of the bones) published there.
    /// </summary>
    public sealed class AvatarFixture : IDisposable
    {
        // One module a process: the tests that build roles share this fixture (a second InitModule finds the style started).
        public const string Collection = "HD avatar module";

        public const string Style = "Realistic";
        public static readonly string[] Bones = { "Bip_root", "Bip001", "Bip001 Pelvis", "Bip001 Spine" };

        public AvatarFixture()
        {
            Res = new ResFactoryFixture();
            string package = "package_U3D" + Application.unityVersion + "_realistic";
            var names = new Dictionary<string, string>();
            foreach (string part in new[] { "Skeleton_Woman", "Body01", "Shoe01" })
            {
                names[part + ".assetbundle"] = Put(part + ".assetbundle", package, Encoding.UTF8.GetBytes(Bundle(part)));
            }
            // A body texture, young and old, for the age test.
            foreach (string texture in new[] { "BodyYoung", "BodyOld" })
            {
                names[texture + ".assetbundle"] = Put(texture + ".assetbundle", package, Encoding.UTF8.GetBytes("{\"" + texture + "\":{\"type\":\"UnityEngine.Texture2D\"}}"));
            }
            // The shoe's lift: at full lift the spine rises by 0.1.
            var lift = new MemoryStream();
            new System.Xml.Serialization.XmlSerializer(typeof(LiftShoeBoneInfo)).Serialize(lift, new LiftShoeBoneInfo
            {
                BSName = "ShoeLift_BS",
                BSCount = 5,
                DeltaBoneInfos = new List<ChangeBoneInfo> { new ChangeBoneInfo("Bip001 Spine", new Vector3(0f, 0.1f, 0f), Quaternion.identity, Vector3.one) }
            });
            names["ShoeLift.xml"] = Put("ShoeLift.xml", "config_realistic", lift.ToArray());
            var common = new JObject
            {
                ["RoleStyleConfig"] = Entry("RoleStyleConfig_Realistic.xml", "<RoleStyleDescriptor><StyleName StyleName=\"Realistic\"/><Parts>"
                    + PartXml("Body", true) + PartXml("Shoe", false, "<InfoToLiftShoeBone InfoToLiftShoeBone=\"ShoeLift.xml\"/>") + "</Parts></RoleStyleDescriptor>"),
                ["BoneMappingConfig"] = Entry("BoneMappingConfig_Realistic.xml", "<BoneRetargetConfig><BonesRetargetConfig><BoneRetargetInfo>"
                    + "<HumanName HumanName=\"Hips\"/><boneName boneName=\"Bip001 Pelvis\"/></BoneRetargetInfo></BonesRetargetConfig></BoneRetargetConfig>"),
                ["ShaderConfig"] = Entry("ShaderConfig_Realistic.xml", "<ShaderInfos/>"),
                ["DMapConfigListPath"] = Entry("Woman_DMapConfigListPath_Realistic.xml", "<DMAP_INFO/>"),
                ["FocusConfig"] = Entry("woman_FocusConfig.xml", "<FocusConfig/>"),
                ["SqliteData"] = new JArray(new JObject { ["netguid"] = Put("SqliteData_Realistic.sqlite", "source_realistic", Database(names)), ["localguid"] = "SqliteData_Realistic.sqlite" })
            };
            // The style's common-resource table is read from StreamingAssets when the style is registered.
            string data = Path.Combine(Res.Platform.Folder, "data");
            Directory.CreateDirectory(Path.Combine(data, "StreamingAssets", "HDAvatarEditer"));
            File.WriteAllText(Path.Combine(data, "StreamingAssets", "HDAvatarEditer", "TestEnv_" + Style + "_CommonRes.json"), common.ToString());
            string assets = Application.dataPath;
            List<InitResultInfo> result = null;
            Application.dataPath = data;
            try
            {
                HDAvartarModule.HDModuleHandle.InitModule(new List<string> { Style }, 0, r => result = r, false, false, true, ResourePipline.Network, NDREnv.TestEnv);
            }
            finally
            {
                Application.dataPath = assets;
            }
            ResourceServerFixture.RunFramesUntil(() => result != null);
            InitResult = result;
        }

        public ResFactoryFixture Res { get; }

        public List<InitResultInfo> InitResult { get; }

        /// <summary>
        /// A resource on the server with one file under the tech-info key the module asks for; its id.
        /// </summary>
        public string Put(string fileName, string key, byte[] file)
        {
            string id = Guid.NewGuid().ToString();
            string path = Path.Combine(Res.Platform.Folder, "files", "assets", id, fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, file);
            var body = new JObject
            {
                ["identifier"] = id,
                ["title"] = fileName,
                ["tech_info"] = new JObject { [key] = new JObject { ["location"] = "${ref-path}/assets/" + id + "/" + fileName, ["size"] = file.Length } },
                ["preview"] = new JObject(),
                ["life_cycle"] = new JObject { ["status"] = "CREATED", ["last_update"] = "1700000000000" }
            };
            Directory.CreateDirectory(Path.Combine(Res.Platform.Folder, "assets"));
            File.WriteAllText(Path.Combine(Res.Platform.Folder, "assets", id + ".json"), body.ToString());
            return id;
        }

        /// <summary>
        /// A role file (CreateRoleConfig) with the skeleton and the given parts (type, bundle).
        /// </summary>
        public static string RoleXml(string name, params string[] typeAndPath)
        {
            var parts = new StringBuilder();
            for (int i = 0; i < typeAndPath.Length; i += 2)
            {
                parts.AppendFormat("<RolePartInfo><type type=\"{0}\"/><RolepartPath RolepartPath=\"{1}\"/></RolePartInfo>", typeAndPath[i], typeAndPath[i + 1]);
            }
            return "<CreateRoleConfig><RoleName RoleName=\"" + name + "\"/><RoleStyle RoleStyle=\"" + Style + "\"/>"
                + "<Skeleton><SkeletonGuid SkeletonGuid=\"Skeleton_Woman.assetbundle\"/></Skeleton><RoleParts>" + parts + "</RoleParts><ModifiersInfo/></CreateRoleConfig>";
        }

        public static string BoneName(Transform bone)
        {
            return bone == null ? null : bone.name;
        }

        private JArray Entry(string name, string xml)
        {
            return new JArray(new JObject { ["netguid"] = Put(name, "config_realistic", Encoding.UTF8.GetBytes(xml)), ["localguid"] = name });
        }

        private static string PartXml(string name, bool required, string more = "")
        {
            return "<RolePartDescriptor><PartName PartName=\"" + name + "\"/><isRequired isRequired=\"" + (required ? "true" : "false") + "\"/>" + more + "</RolePartDescriptor>";
        }

        /// <summary>
        /// The skeleton's bone chain as a view node (the last bone innermost).
        /// </summary>
        private static string BoneChain(int from)
        {
            return from == Bones.Length ? "" : "{\"name\":\"" + Bones[from] + "\",\"children\":[" + BoneChain(from + 1) + "]}";
        }

        /// <summary>
        /// A bundle: the skeleton, or a part whose triangle mesh is skinned to the part's own copy of the spine and pelvis.
        /// </summary>
        private static string Bundle(string name)
        {
            string bones = BoneChain(0);
            if (name.StartsWith("Skeleton"))
            {
                return "{\"" + name + "\":{\"name\":\"" + name + "\",\"children\":[" + bones + "]}}";
            }
            float y = name.StartsWith("Shoe") ? -1f : 0f;
            string mesh = "{\"type\":\"UnityEngine.Mesh\",\"fields\":{\"vertices\":[[0," + y + ",0],[1," + y + ",0],[0," + (y + 1) + ",0]],\"triangles\":[0,1,2],"
                + "\"boneWeights\":[{\"boneIndex0\":0,\"weight0\":1},{\"boneIndex0\":1,\"weight0\":1},{\"boneIndex0\":1,\"weight0\":1}]}}";
            string skin = "{\"type\":\"UnityEngine.SkinnedMeshRenderer\",\"fields\":{\"sharedMesh\":" + mesh + ",\"sharedMaterials\":[\"" + name + "_Mat\"],"
                + "\"rootBone\":{\"ref\":\"Bip_root\"},\"bones\":[{\"ref\":\"Bip_root/Bip001/Bip001 Pelvis\"},{\"ref\":\"Bip_root/Bip001/Bip001 Pelvis/Bip001 Spine\"}]}}";
            return "{\"" + name + "\":{\"name\":\"" + name + "\",\"children\":[" + bones + ",{\"name\":\"" + name + "_Mesh\",\"components\":[" + skin + "]}]}}";
        }

        /// <summary>
        /// The style's resource database: the resources' local names and net ids (t_GuidsByLocalOrNet).
        /// </summary>
        private static byte[] Database(Dictionary<string, string> names)
        {
            string file = Path.Combine(Path.GetTempPath(), "avatar-db-" + Guid.NewGuid().ToString("N") + ".sqlite");
            using (var connection = new SqliteConnection("Data Source=" + file))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "create table t_GuidsByLocalOrNet (Lacalguid text, Netguid text)";
                    command.ExecuteNonQuery();
                    command.CommandText = "insert into t_GuidsByLocalOrNet values (@local, @net)";
                    foreach (var name in names)
                    {
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@local", name.Key);
                        command.Parameters.AddWithValue("@net", name.Value);
                        command.ExecuteNonQuery();
                    }
                }
            }
            byte[] bytes = File.ReadAllBytes(file);
            File.Delete(file);
            return bytes;
        }

        public void Dispose()
        {
            Res.Dispose();
        }
    }

    [Xunit.CollectionDefinition(AvatarFixture.Collection)]
    public class AvatarCollection : Xunit.ICollectionFixture<AvatarFixture>
    {
    }
}
