/*
 * Converts between UTF-8 XML strings and two types: a string-to-object SerializableDictionary and
 * ACLuaProperty. Each method builds its own XmlSerializer over an in-memory stream, so calls share
 * no state. The string-to-data and data-to-string methods form matching pairs, so the output of
 * one can be fed back to the other.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace SceneMgr
{


    /// <summary>
    /// 属性实例化序列化工具类
    /// </summary>
    internal class PropertySerializer
    {
        internal SerializableDictionary<string, object> SerializeStringToObject(string pXmlString)
        {
            XmlSerializer XmlSerializerObj = new XmlSerializer(typeof(SerializableDictionary<string, object>));
            byte[] _bytes;
            UTF8Encoding encodedString = new UTF8Encoding();
            // The text is turned into UTF-8 bytes so the serializer can read it from a stream.
            _bytes = encodedString.GetBytes(pXmlString);
            MemoryStream memoryStream = new MemoryStream(_bytes);
            XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);

            // The dictionary's own ReadXml decides the element layout; text that does not match
            // makes Deserialize throw InvalidOperationException.
            SerializableDictionary<string, object> tempObj = (SerializableDictionary<string, object>)XmlSerializerObj.Deserialize(memoryStream);
            return tempObj;
        }

        internal string SerializeObjectToString(SerializableDictionary<string, object> dirtyProperties)
        {
            XmlSerializer XmlSerializerObj = new XmlSerializer(typeof(SerializableDictionary<string, object>));
            MemoryStream memoryStream = new MemoryStream();
            XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);

            XmlSerializerObj.Serialize(xmlTextWriter, dirtyProperties);
            // BaseStream is the stream given to the writer, and ToArray returns every written byte
            // whatever the stream position is, so no rewind is needed.
            memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
            return Encoding.UTF8.GetString(memoryStream.ToArray());
        }

        internal string SerializeDataToString(ACLuaProperty data)
        {
            XmlSerializer XmlSerializerObj = new XmlSerializer(typeof(ACLuaProperty));
            MemoryStream memoryStream = new MemoryStream();
            XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);

            // Same path as the dictionary serializer, with ACLuaProperty as the root type.
            XmlSerializerObj.Serialize(xmlTextWriter, data);
            memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
            return Encoding.UTF8.GetString(memoryStream.ToArray());
        }

        internal ACLuaProperty SerializeStringToData(string data)
        {
            XmlSerializer XmlSerializerObj = new XmlSerializer(typeof(ACLuaProperty));
            byte[] _bytes;
            Encoding encodedString = new UTF8Encoding();
            _bytes = encodedString.GetBytes(data);
            MemoryStream memoryStream = new MemoryStream(_bytes);
            XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);

            // XML that does not match ACLuaProperty makes Deserialize throw
            // InvalidOperationException.
            return (ACLuaProperty)XmlSerializerObj.Deserialize(memoryStream);
        }
    }
}
