/*
 * Saves and loads mesh-related data through files and raw byte arrays. MeshSerialize and
 * MeshDeserialize write and read a SerializeData with BinaryFormatter, and the reader limits which
 * types may appear through MeshDataBinder. SerializeData and DeserializeData do the same for any T
 * without a binder, and the Xml pair uses XmlSerializer. The Read helpers decode one value at an
 * index and return how many bytes they consumed, so callers advance their index by the return
 * value. SerializeAnimCurveToBytes and ReadAnimCurve share one layout: an int key count, then four
 * floats per key in the order inTangent, outTangent, time, value.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
namespace HDAvatarEditer
{
    /// <summary>
    /// Serializable holder for four bone index and weight pairs; BinaryFormatter stores the
    /// compiler-generated backing fields of these auto-properties.
    /// </summary>
    [System.Serializable]
    public struct boneWeight
    {
        public int boneIndex0 { get; set; }
        public int boneIndex1 { get; set; }
        public int boneIndex2 { get; set; }
        public int boneIndex3 { get; set; }

        public float weight0 { get; set; }
        public float weight1 { get; set; }
        public float weight2 { get; set; }
        public float weight3 { get; set; }
    }
    /// <summary>
    /// 测试序列化
    /// </summary>
    public class Serialize<T>
    {

        void Start()
        {

        }

        void Update()
        {

        }
 
        public static void MeshSerialize(SerializeData data, string savePath)
        {
            IFormatter formater = new BinaryFormatter();
            Stream serialStream = new FileStream(savePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None);
            try
            {
                // A SerializationException is logged and rethrown, and the finally block closes
                // the stream on every path.
                formater.Serialize(serialStream, data);
            }
            catch (SerializationException e)
            {
                Debug.Log("Failed to serialize. Reason: " + e.Message);
                throw;
            }
            finally
            {
                serialStream.Close();
            }
        }
        public static void MeshDeserialize(string filePath, out SerializeData data)
        {
            IFormatter formater = new BinaryFormatter();
            // The binder runs for every type name in the stream, so only types MeshDataBinder
            // accepts can be created.
            formater.Binder = new MeshDataBinder();
            Stream serialStream = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.Read);
            try
            {
                data = (SerializeData)formater.Deserialize(serialStream);
            }
            catch (SerializationException e)
            {
                Debug.Log("Failed to deserialize. Reason: " + e.Message);
                throw;
            }
            finally
            {
                serialStream.Close();
            }
        }
        /// <summary>
        /// Resolves each type name recorded in the stream, and throws for any name not covered by
        /// the rule in BindToType.
        /// </summary>
        private sealed class MeshDataBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                System.Reflection.Assembly own = typeof(SerializeData).Assembly;
                // When the stream's assembly simple name matches SerializeData's assembly, that
                // assembly is searched; every other name is looked up in the core library assembly
                // that holds string.
                System.Reflection.Assembly asm = new System.Reflection.AssemblyName(assemblyName).Name == own.GetName().Name ? own : typeof(string).Assembly;
                Type t = asm.GetType(typeName, false);
                Type e = t;
                // Array types are unwrapped down to their element type, so string[] and
                // boneWeight[] are judged as string and boneWeight.
                while (e != null && e.IsArray)
                {
                    e = e.GetElementType();
                }
                // Only primitives, string, and types in SerializeData's own assembly and namespace
                // pass; a name that GetType cannot find leaves e null and also throws.
                if (e != null && (e.IsPrimitive || e == typeof(string) || (e.Assembly == own && e.Namespace == typeof(SerializeData).Namespace)))
                {
                    return t;
                }
                throw new SerializationException("Unexpected type in mesh data: " + typeName);
            }
        }
        /// <summary>
        /// Without a binder, type names in the stream are resolved by BinaryFormatter's default
        /// lookup rather than MeshDataBinder's rule.
        /// </summary>
        public static void SerializeData(T data, string savePath)
        {

            IFormatter formater = new BinaryFormatter();
            Stream serialStream = new FileStream(savePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None);
            try
            {
                formater.Serialize(serialStream, data);
            }
            catch (SerializationException e)
            {
                Debug.Log("Failed to serialize. Reason: " + e.Message);
                throw;
            }
            finally
            {
                serialStream.Close();
            }

        }
        public static void DeserializeData(string filePath, out T data)
        {
            IFormatter formater = new BinaryFormatter();
            // FileShare.ReadWrite lets other handles read and write the file while it is being
            // deserialized.
            Stream serialStream = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite);
            try
            {
                data = (T)formater.Deserialize(serialStream);
            }
            catch (SerializationException e)
            {
                Debug.Log("Failed to deserialize. Reason: " + e.Message);
                throw;
            }
            finally
            {
                serialStream.Close();
            }
        }

        /// <summary>
        /// XmlSerializer reports bad input as InvalidOperationException, which this catch does not
        /// take; it propagates after the finally closes the stream.
        /// </summary>
        public static void DeserializeDataToxml(string savePath, out T data)
        {
            System.Xml.Serialization.XmlSerializer formater = new System.Xml.Serialization.XmlSerializer(typeof(T));
            FileStream serialStream = new FileStream(savePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);

            try
            {
                data = (T)formater.Deserialize(serialStream);
            }
            catch (SerializationException e)
            {
                Debug.Log("Failed to deserialize. Reason: " + e.Message);
                throw;
            }
            finally
            {
                serialStream.Close();
            }
        }

        public static void SerializeDataToxml(string filePath, T data)
        {
            System.Xml.Serialization.XmlSerializer formater = new System.Xml.Serialization.XmlSerializer(typeof(T));
            FileStream serialStream;

            // FileMode.Create truncates an existing file, so no bytes of an earlier, longer
            // document remain.
            serialStream = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None);

            try
            {
                formater.Serialize(serialStream, data);
            }
            catch (SerializationException e)
            {
                Debug.Log("Failed to serialize. Reason: " + e.Message);
                throw;
            }
            finally
            {
                serialStream.Close();
            }
        }


        /// <summary>
        /// Consumes 4 bytes at index; BitConverter throws if fewer than 4 bytes remain, and byte
        /// order follows the machine's endianness.
        /// </summary>
        public static int ReadInt(byte[] bytes, int index, out int integer)
        {
            integer = BitConverter.ToInt32(bytes, index);
            return sizeof(int);
        }
        public static int ReadFloat(byte[] bytes, int index, out float value)
        {
            value = BitConverter.ToSingle(bytes, index);
            return sizeof(float);
        }
        public static int ReadBool(byte[] bytes, int index, out bool value)
        {
            // Consumes one byte, and any non-zero byte reads as true.
            value = BitConverter.ToBoolean(bytes, index);
            return sizeof(bool);
        }
        /// <summary>
        /// Expects an int byte count followed by that many UTF-16 bytes; for example a count of 6
        /// gives 3 characters and a return of 10.
        /// </summary>
        public static int ReadString(byte[] bytes, int index, out string str)
        {
            str = "";
            int length = BitConverter.ToInt32(bytes, index);
            byte[] strBytes = new byte[length];

            for (int i = 0; i < length; i++)
            {
                strBytes[i] = bytes[index + sizeof(int) + i];
            }
            str = System.Text.Encoding.Unicode.GetString(strBytes);
            length += sizeof(int);
            return length;
        }
        /// <summary>
        /// Reads x, y, z as three consecutive floats, 12 bytes in all.
        /// </summary>
        public static int ReadVec3(byte[] bytes, int index, out Vector3 vec3)
        {
            vec3 = new Vector3();
            vec3.x = BitConverter.ToSingle(bytes, index);
            vec3.y = BitConverter.ToSingle(bytes, index + sizeof(float));
            vec3.z = BitConverter.ToSingle(bytes, index + sizeof(float) * 2);
            return sizeof(float) * 3;
        }
        public static int ReadVec2(byte[] bytes, int index, out Vector2 vec2)
        {
            vec2 = new Vector2();
            vec2.x = BitConverter.ToSingle(bytes, index);
            vec2.y = BitConverter.ToSingle(bytes, index + sizeof(float));
            return sizeof(float) * 2;
        }
        /// <summary>
        /// Reads r, g, b, a as four consecutive floats, 16 bytes in all.
        /// </summary>
        public static int ReadColor(byte[] bytes, int index, out Color vec4)
        {
            vec4 = new Color();
            vec4.r = BitConverter.ToSingle(bytes, index);
            vec4.g = BitConverter.ToSingle(bytes, index + sizeof(float));
            vec4.b = BitConverter.ToSingle(bytes, index + sizeof(float) * 2);
            vec4.a = BitConverter.ToSingle(bytes, index + sizeof(float) * 3);
            return sizeof(float) * 4;
        }

        /// <summary>
        /// 序列化Keyframe为byte，一般不需要使用，但可以使用来参考进行序列化基础类型
        /// </summary>
        /// <param name="key">Keyframe数据</param>
        /// <returns>序列化后的byte</returns>
        public static byte[] SerializeKeyframe(Keyframe key)
        {
            // Writes four floats in the order inTangent, outTangent, time, value, 16 bytes, the
            // order ReadKeyframe expects.
            List<byte> byteList = new List<byte>();

            //序列化inTangent
            byteList.AddRange(BitConverter.GetBytes(key.inTangent));

            //序列化outTangent
            byteList.AddRange(BitConverter.GetBytes(key.outTangent));

            //序列化time
            byteList.AddRange(BitConverter.GetBytes(key.time));

            //序列化value
            byteList.AddRange(BitConverter.GetBytes(key.value));

            byte[] bytes = new byte[byteList.Count];
            byteList.CopyTo(bytes);
            byteList.Clear();
            byteList = null;

            return bytes;
        }

        /// <summary>
        /// 反序列化byte为Keyframe
        /// </summary>
        /// <param name="bytes">byte数据</param>		
        /// <param name="index">解析byte数组的起始位置</param>		
        /// <param name="key">获取的Keyframe</param>
        /// <returns>解析byte占用空间的length</returns>
        public static int ReadKeyframe(byte[] bytes, int index, out Keyframe key)
        {
            // Advancing index here is local; the caller learns the size from the return value,
            // always 16.
            float value;
            //读取inTangent
            index += ReadFloat(bytes, index, out value);
            float inTangent = value;

            //读取outTangent
            index += ReadFloat(bytes, index, out value);
            float outTangent = value;

            //读取time
            index += ReadFloat(bytes, index, out value);
            float time = value;

            //读取value
            index += ReadFloat(bytes, index, out value);

            // The bytes are read in tangent-first order, but the Keyframe constructor takes time
            // and value first, so the arguments are reordered.
            key = new Keyframe(time, value, inTangent, outTangent);

            //计算总共占用空间
            int length = sizeof(float) * 4;
            return length;
        }



        /// <summary>
        /// 反序列化byte为曲线
        /// </summary>
        /// <param name="bytes">byte数据</param>		
        /// <param name="index">解析byte数组的起始位置</param>		
        /// <param name="curve">AnimationCurve</param>
        /// <returns>解析byte占用空间的length</returns>
        public static int ReadAnimCurve(byte[] bytes, int index, out AnimationCurve curve)
        {
            // Reads the count, then that many 16-byte keyframes; a count larger than the remaining
            // data makes BitConverter throw.
            int keyCount = 0;

            //读取曲线中keyframe的个数
            index += ReadInt(bytes, index, out keyCount);

            Keyframe[] keyFrames = new Keyframe[keyCount];

            //读取keyframe
            for (int i = 0; i < keyCount; ++i)
            {
                index += ReadKeyframe(bytes, index, out keyFrames[i]);
            }

            //构建曲线
            curve = new AnimationCurve(keyFrames);

            //计算个数int所需的空间为sizeof(int)=4
            int length = sizeof(int) + (sizeof(float) * 4) * keyCount;
            // Three keys, for example, give 4 + 16 * 3 = 52 bytes.
            return length;
        }

        /// <summary>
        /// 序列化曲线为byte数据
        /// </summary>
        /// <param name="curve">曲线</param>
        /// <returns>byte数据</returns>
        public static byte[] SerializeAnimCurveToBytes(AnimationCurve curve)
        {
            byte[] curveByte = new byte[0];

            // A null curve yields an empty array, which has no count prefix at all.
            if (curve == null)
            {
                return curveByte;
            }

            List<byte> byteList = new List<byte>();

            //获取并添加曲线中key的个数
            byteList.AddRange(BitConverter.GetBytes(curve.keys.Length));


            for (int i = 0; i < curve.keys.Length; ++i)
            {
                //序列化keyframe并添加
                byteList.AddRange(SerializeKeyframe(curve.keys[i]));
            }

            curveByte = new byte[byteList.Count];
            byteList.CopyTo(curveByte);
            byteList.Clear();
            byteList = null;

            return curveByte;
        }

    }


    /// <summary>
    /// Binary payload for MeshSerialize; every type it holds must pass MeshDataBinder's assembly
    /// and namespace rule to load back.
    /// </summary>
    [System.Serializable]
    public class SerializeData
    {

        public string shoeGuid;
        public float[] LocModel;
        public boneWeight[] BoneWeights;
        public string[] boneName;
        public float BoneOffset;
        public SerilaizeTransform Transform;
        public UV2[] uv2;
        /// <summary>
        /// The arrays are sized from the arguments and LocModel always gets 16 floats; shoeGuid,
        /// BoneOffset and Transform keep their defaults.
        /// </summary>
        public SerializeData(int _boneNameNum, int _boneWeights, int uv2_length)
        {
            LocModel = new float[16];
            boneName = new string[_boneNameNum];
            BoneWeights = new boneWeight[_boneWeights];
            uv2 = new UV2[uv2_length];
        }
    }
}
