/*
 * Lets a Dictionary be written and read by XmlSerializer by implementing IXmlSerializable. Each
 * entry becomes a SerializableDictionary element holding a key element and a value element, each
 * handled by its own XmlSerializer. The value serializer is given the listed base types as extra
 * types, so object-typed values of those types can round-trip.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using UnityEngine;

namespace SceneMgr
{
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {


        #region 自定义序列化

        /// <summary>
        /// A value whose runtime type is not here, or known to TValue, is not accepted by the value
        /// serializer.
        /// </summary>
        public static Type[] baseTypes = new Type[] { typeof(string), typeof(double), typeof(int), typeof(float), typeof(Vector3), typeof(Quaternion), typeof(Vector2) };
        public static Type[] GetExtraType()
        {

            List<Type> tempType = new List<Type>();
            tempType.AddRange(baseTypes);
            return tempType.ToArray();
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // An empty wrapper such as <x/> has no end tag, so the method returns after Read with
            // nothing added; reading further would consume the parent's content.
            bool wasEmpty = reader.IsEmptyElement;
            reader.Read();
            if (wasEmpty)
            {
                return;
            }

            XmlSerializer KeySer = new XmlSerializer(typeof(TKey));
            XmlSerializer ValueSer = new XmlSerializer(typeof(TValue), GetExtraType());
            // Loops until the wrapper's end tag. MoveToContent skips whitespace between entries.
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                reader.ReadStartElement("SerializableDictionary");
                reader.ReadStartElement("key");
                TKey key = (TKey)KeySer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadStartElement("value");
                TValue value = (TValue)ValueSer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadEndElement();
                // Add throws ArgumentException if the input repeats a key.
                this.Add(key, value);
                reader.MoveToContent();
            }
            // Consumes the wrapper's end tag so the caller's reader continues after it.
            reader.ReadEndElement();
        }


        public void WriteXml(XmlWriter writer)
        {
            XmlSerializer KeySer = new XmlSerializer(typeof(TKey));
            XmlSerializer ValueSer = new XmlSerializer(typeof(TValue), GetExtraType());

             
            // Only the entries are written here; XmlSerializer writes the wrapper element around
            // them.
            foreach (KeyValuePair<TKey, TValue> kp in this)
            {
                writer.WriteStartElement("SerializableDictionary");
                writer.WriteStartElement("key");
                KeySer.Serialize(writer, kp.Key);
                writer.WriteEndElement();
                writer.WriteStartElement("value");
                ValueSer.Serialize(writer, kp.Value);
               
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
        #endregion
    }  
}
