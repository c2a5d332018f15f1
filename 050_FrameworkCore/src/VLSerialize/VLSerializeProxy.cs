/*
 * Chooses serializer implementations by VLSerializeType. It also offers static shortcuts for file
 * and string conversion that create a fresh serializer on each call. Unknown types fall back to
 * JSON, and nodes are always the JSON kind.
 */
using LitJson;
using UnityEngine;

namespace FrameworkCore.VLSerialize
{
    public class VLSerializeProxy
    {
        /// <summary>
        /// Static, so every proxy shares it. Each constructor replaces it, and GetSerializeType on
        /// any instance reports the type of the most recently constructed proxy.
        /// </summary>
        static IVLSerialize m_pVLSerialize = null;
        public VLSerializeType GetSerializeType()
        {
            if (m_pVLSerialize == null)
            {
                return VLSerializeType.NONE;
            }
            return m_pVLSerialize.GetSerializeType();
        }

        public VLSerializeProxy()
        {
            m_pVLSerialize = CreateSerializeTools(VLSerializeType.JSON);
        }

        public VLSerializeProxy(VLSerializeType eSerialzedType)
        {
            m_pVLSerialize = CreateSerializeTools(eSerialzedType);
        }

        public static IVLSerialize CreateSerializeTools(VLSerializeType eSerialzedType = VLSerializeType.JSON)
        {
            IVLSerialize pVLSerialize = null;
            switch (eSerialzedType)
            {
                case VLSerializeType.XML:
                    {
                        pVLSerialize = new VLSerializeXML();
                        break;
                    }
                case VLSerializeType.PROTO:
                    {
                        pVLSerialize = new VLSerializeProto();
                        break;
                    }
                case VLSerializeType.JSON:
                    {
                        pVLSerialize = new VLSerializeJSON();
                        break;
                    }
            }
            // Any type without a case, such as NONE, gets the JSON serializer, so this method
            // never returns null.
            if (pVLSerialize == null)
            {
                pVLSerialize = new VLSerializeJSON();
            }
            return pVLSerialize;
        }

        /// <summary>
        /// Returns a JSON node whatever type is asked for. objValue should be a JsonData tree or
        /// null, since the node keeps nothing else.
        /// </summary>
        public static IVLSerializeNode CreateSerializeNode(VLSerializeType eSerialzedType, object objValue = null)
        {
            IVLSerializeNode pNode = null;
            if (eSerialzedType == VLSerializeType.JSON)
            {
                pNode = new VLSerializeNode_JSON(objValue);
            }
            if (pNode == null)
            {
                pNode = new VLSerializeNode_JSON(objValue);
            }
            return pNode;
        }

        /// <summary>
        /// For XML or PROTO, the serializer built here inherits the base File2Data, String2Data and
        /// Data2File, which throw NotImplementedException.
        /// </summary>
        public static IVLSerializeNode File2Data(string strFilePath, VLSerializeType eSerializeType)
        {
            IVLSerialize pSerializeTools = CreateSerializeTools(eSerializeType);
            if (pSerializeTools == null)
            {
                return null;
            }
            return pSerializeTools.File2Data(strFilePath);
        }

        public static IVLSerializeNode String2Data(string strContent, VLSerializeType eSerializeType)
        {
            IVLSerialize pSerializeTools = CreateSerializeTools(eSerializeType);
            if (pSerializeTools == null)
            {
                return null;
            }
            return pSerializeTools.String2Data(strContent);
        }

        public static bool Data2File(IVLSerializeNode pSerializeData, string strFilePath, VLSerializeType eSerializeType)
        {
            IVLSerialize pSerializeTools = CreateSerializeTools(eSerializeType);
            if (pSerializeTools == null)
            {
                return false;
            }
            return pSerializeTools.Data2File(pSerializeData, strFilePath);
        }
    }
}
