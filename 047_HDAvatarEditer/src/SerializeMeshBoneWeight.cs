/*
 * Saves a mesh's bone weights to a binary file and restores them into a mesh. Each BoneWeight
 * becomes a 32-byte record of four int indices and then four float weights, and
 * ChangeBytesToBoneWeight reverses ChangeBoneWeightToBytes. SerializeBoneWeight writes an int
 * count followed by the records. RecoverBoneWeight checks that count against the mesh's vertex
 * count and the file length against 4 + 32 × count before assigning the decoded array. The two
 * instance methods connect this to MeshObject and a fixed file under ResourceProviderMgr.SavePath.
 */
using System;
using System.IO;
using UnityEngine;
using System.Text;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace HDAvatarEditer
{
  public class SerializeMeshBoneWeight
    {

        /// <summary>
        /// A null input yields an empty array and false; otherwise the indices occupy bytes 0, 4,
        /// 8, 12 and the weights bytes 16, 20, 24, 28.
        /// </summary>
        public static bool ChangeBoneWeightToBytes(BoneWeight? boneWeight, out byte[] bytes)
        {
            if (boneWeight == null)
            {
                Debug.Log("cannot change null boneweight");
                bytes = new byte[0];
                return false;
            }

            //每个boneWeight需要的存储空间
            bytes = new byte[sizeof(int) * 4 + sizeof(float) * 4];

            for (int i = 0; i < 4; ++i)
            {
                // Each loop copies the four bytes BitConverter produces, so the byte order is the
                // machine's.
                bytes[0 + i] = BitConverter.GetBytes(boneWeight.Value.boneIndex0)[i];
            }
            
            for (int i = 0; i < 4; ++i)
            {
                bytes[0 + sizeof(int) + i] = BitConverter.GetBytes(boneWeight.Value.boneIndex1)[i];
            }

            for (int i = 0; i < 4; ++i)
            {
                bytes[0 + sizeof(int) * 2 + i] = BitConverter.GetBytes(boneWeight.Value.boneIndex2)[i];
            }

            for (int i = 0; i < 4; ++i)
            {
                bytes[0 + sizeof(int) * 3 + i] = BitConverter.GetBytes(boneWeight.Value.boneIndex3)[i];
            }

            for (int i = 0; i < 4; ++i)
            {
                bytes[0 + sizeof(int) * 4 + i] = BitConverter.GetBytes(boneWeight.Value.weight0)[i];
            }

            for (int i = 0; i < 4; ++i)
            {
                bytes[0 + sizeof(int) * 4 + sizeof(float) + i] = BitConverter.GetBytes(boneWeight.Value.weight1)[i];
            }

            for (int i = 0; i < 4; ++i)
            {
                bytes[0 + sizeof(int) * 4 + sizeof(float) * 2 + i] = BitConverter.GetBytes(boneWeight.Value.weight2)[i];
            }

            for (int i = 0; i < 4; ++i)
            {
                bytes[0 + sizeof(int) * 4 + sizeof(float) * 3 + i] = BitConverter.GetBytes(boneWeight.Value.weight3)[i];
            }

            return true;
        }

        public static bool ChangeBytesToBoneWeight(byte[] bytes, out BoneWeight boneWeight)
        {
            boneWeight = new BoneWeight();

            // Anything but exactly 32 bytes is rejected, and boneWeight is left as a default
            // BoneWeight.
            if (bytes.Length != sizeof(int) * 4 + sizeof(float) * 4)
            {
                Debug.Log("bytes data is not correct");
                return false;
            }

            boneWeight.boneIndex0 = BitConverter.ToInt32(bytes, 0);
            boneWeight.boneIndex1 = BitConverter.ToInt32(bytes, 0 + sizeof(int));
            boneWeight.boneIndex2 = BitConverter.ToInt32(bytes, 0 + sizeof(int) * 2);
            boneWeight.boneIndex3 = BitConverter.ToInt32(bytes, 0 + sizeof(int) * 3);
            boneWeight.weight0 = BitConverter.ToSingle(bytes, 0 + sizeof(int) * 4);
            boneWeight.weight1 = BitConverter.ToSingle(bytes, 0 + sizeof(int) * 4 + sizeof(float));
            boneWeight.weight2 = BitConverter.ToSingle(bytes, 0 + sizeof(int) * 4 + sizeof(float) * 2);
            boneWeight.weight3 = BitConverter.ToSingle(bytes, 0 + sizeof(int) * 4 + sizeof(float) * 3);

            return true;
        }

        public static void SerializeBoneWeight(Mesh mesh, string savePath)
        {
            // A null mesh or one without bone weights logs a message and creates no file.
            if (null == mesh || mesh.boneWeights.Length == 0)
            {
                Debug.Log("Mesh is empty");
                return;
            }

            //8个int+8个float
            int boneWeightNum = mesh.boneWeights.Length;
            // For example, 100 weights need 32 * 100 + 4 = 3204 bytes.
            byte[] boneWeightBytes = new byte[(sizeof(int) * 4+ sizeof(float) * 4) * boneWeightNum + sizeof(int)];

            // The first four bytes hold the record count that RecoverBoneWeight checks.
            for (int i = 0; i < sizeof(int); ++i)
            {
                boneWeightBytes[i] = BitConverter.GetBytes(boneWeightNum)[i];
            }
            
            for (int i = 0; i < mesh.boneWeights.Length; ++i)
            {
                byte[] bytes;
                if (ChangeBoneWeightToBytes(mesh.boneWeights[i], out bytes))
                {
                    // Record i starts after the count at 4 + 32 * i; record 2, for example, starts
                    // at byte 68.
                    Buffer.BlockCopy(bytes, 0, boneWeightBytes, sizeof(int) + (sizeof(int) * 4 + sizeof(float) * 4) * i, (sizeof(int) * 4 + sizeof(float) * 4));
                }
                else
                {
                    Debug.Log("Serialize fail");
                    boneWeightBytes = null;
                    return;
                }
            }

            // FileMode.Create replaces any existing file, and BinaryWriter writes the array as raw
            // bytes with no length prefix of its own.
            FileStream fs = File.Open(savePath, FileMode.Create);
            BinaryWriter bw = new BinaryWriter(fs);

            bw.Write(boneWeightBytes);
            fs.Flush();
            fs.Close();

            boneWeightBytes = null;
        }

        public static void RecoverBoneWeight(ref Mesh mesh, string loadPath)
        {
            // A missing file or a null mesh only logs a message and leaves the mesh untouched.
            if( !File.Exists(loadPath))
            {
                Debug.Log("Serialize file is not exist");
                return;
            }

            if (null == mesh)
            {
                Debug.Log("mesh is null");
                return;
            }

            FileStream fs = File.Open(loadPath, FileMode.Open);
            BinaryReader r = new BinaryReader(fs);
            byte[] bytes = r.ReadBytes((int)fs.Length);

            int count = BitConverter.ToInt32(bytes, 0);
            // The stored count must equal the mesh's vertex count, one weight per vertex.
            if (mesh.vertexCount != count)
            {
                Debug.Log("Mesh vertexcount is not same to the count of boneweight");
                fs.Close();
                bytes = null;
                return;
            }

            // The length is checked after the count; 100 records, for example, need a file of
            // exactly 3204 bytes.
            if (fs.Length != (sizeof(int) * 4 + sizeof(float) * 4) * count + sizeof(int))
            {
                Debug.Log("Serialize file length is not correct");
                fs.Close();
                bytes = null;
                return;
            }

            BoneWeight[] boneWeights = new BoneWeight[count];
            for (int i = 0; i < count; ++i)
            {
                byte[] boneWeightBuff = new byte[(sizeof(int) * 4 + sizeof(float) * 4)];
                //拷贝boneweight的二进制数据
                Buffer.BlockCopy(bytes, sizeof(int) + i * (sizeof(int) * 4 + sizeof(float) * 4), boneWeightBuff, 0, (sizeof(int) * 4 + sizeof(float) * 4));

                // Each 32-byte slice is decoded separately, and the first slice that fails aborts
                // the whole recovery.
                if (!ChangeBytesToBoneWeight(boneWeightBuff, out boneWeights[i]))
                {
                    Debug.Log("Recover serialize file fail");
                    fs.Close();
                    bytes = null;
                    return;
                }
            }

            // The mesh changes only after every record has decoded, so any failure leaves its bone
            // weights as they were.
            mesh.boneWeights = boneWeights;

            fs.Close();
            r = null;
        }

        /// <summary>
        /// TestSerializeButton needs this to carry a SkinnedMeshRenderer with a sharedMesh.
        /// </summary>
        public GameObject MeshObject = null;

        public void TestRecoverButton()
        {
            Mesh m = new Mesh();
            // The file is named mesh.xml but holds the binary layout SerializeBoneWeight writes.
            RecoverBoneWeight(ref m, ResourceProviderMgr.SavePath + "/mesh.xml");
        }

        public void TestSerializeButton()
        {
            Mesh m = MeshObject.GetComponent<SkinnedMeshRenderer>().sharedMesh;
            SerializeBoneWeight(m, ResourceProviderMgr.SavePath + "/mesh.xml");
        }


    }
}
