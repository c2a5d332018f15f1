/*
 * JSON implementation of the serializer interface. Object conversions go through Unity's
 * JsonUtility. File and string loading build LitJson JsonData trees wrapped in
 * VLSerializeNode_JSON, and writing requires a node whose value is such a tree.
 */
using LitJson;
using UnityEngine;

namespace FrameworkCore.VLSerialize
{
    class VLSerializeJSON : VLSerializeBase
    {
        public override VLSerializeType GetSerializeType()
        {
            return VLSerializeType.JSON;
        }

        public override T DataToObject<T>(object data)
        {
            // data must be a JSON string; any other object makes the cast throw.
            return VLJsonUtils.FromJson<T>((string)data);
        }

        public override void DataToObjectOverWrite(object obj, object data)
        {
            VLJsonUtils.FromJsonOverwrite(data, obj);
        }

        public override object Object2Data(object obj)
        {
            return VLJsonUtils.ToJson(obj);
        }

        public override IVLSerializeNode File2Data(string strFilePath)
        {

            if (string.IsNullOrEmpty(strFilePath))
            {
                return null;
            }

            // A missing file yields null, except on Android, where the existence check is skipped
            // and the read is left to ReadFromFile.
            if (Application.platform != RuntimePlatform.Android && !System.IO.File.Exists(strFilePath))
            {
                return null;
            }
           
            JsonData objJson = JsonDataExtensions.ReadFromFile(strFilePath);
            if (objJson == null)
            {
                return null;
            }

            IVLSerializeNode pSerializeData = new VLSerializeNode_JSON(objJson);
            if (pSerializeData == null)
            {
                return null;
            }
            return pSerializeData;
        }


        public override bool Data2File(IVLSerializeNode pSerializeNode, string strFilePath)
        {
            if (pSerializeNode == null)
            {
                return false;
            }
            if (string.IsNullOrEmpty(strFilePath))
            {
                return false;
            }
            object objContent = pSerializeNode.GetValue();
            if (objContent == null)
            {
                return false;
            }
            // Only nodes holding a JsonData tree can be written. Any other value returns false
            // without touching the file.
            JsonData jdContent = objContent as JsonData;
            if (jdContent == null)
            {
                return false;
            }
            return jdContent.WriteToFile(strFilePath);
        }

        public override IVLSerializeNode String2Data(string strContent)
        {
            // Parses with LitJson into a tree, unlike ParseString2Object, which maps text straight
            // onto a type with JsonUtility.
            JsonData objJson = JsonMapper.ToObject(strContent);
            if (objJson == null)
            {
                return null;
            }
            IVLSerializeNode pSerializeData = new VLSerializeNode_JSON(objJson);
            if (pSerializeData == null)
            {
                return null;
            }
            return pSerializeData;
        }

        public override T ParseString2Object<T>(string strContext)
        {
            return JsonUtility.FromJson<T>(strContext);
        }

        public override object ParseStringOverwrite(string strContext, object pOverWrite)
        {
            // Fields present in the JSON overwrite those on pOverWrite in place. The same instance
            // is returned, or null when there is none.
            if (pOverWrite == null)
            {
                return null;
            }
            JsonUtility.FromJsonOverwrite(strContext, pOverWrite);
            return pOverWrite;
        }

        public override string ParseObject2String(object objContext)
        {
            // Null becomes an empty string rather than JSON text.
            if (objContext == null)
            {
                return "";
            }
            return JsonUtility.ToJson(objContext);
        }
    }
}
