/*
 * Static XmlSerializer helpers that write and read a value of type T, either to a file or to an
 * in-memory byte array. UnSerializeXml attaches handlers that log any XML element or attribute
 * that does not map onto T.
 */
using System;
using System.IO;
using UnityEngine;
using System.Xml.Serialization;
using System.Xml;

namespace HDAvatarEditer
{
    public class UEditorXmlSerializer
    {
        /// <summary>
        /// 序列化
        /// </summary>
        public static void SerializeToXml<T>(T t, string file)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            // StreamWriter creates or overwrites the file and writes UTF-8 text.
            TextWriter writer = new StreamWriter(file);
            serializer.Serialize(writer, t);
            writer.Close();
        }

        /// <summary>
        /// 反序列化
        /// </summary>
        public static void UnSerializeXml<T>(ref T t, string file)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            // These handlers only log, so unmapped nodes and attributes do not stop
            // deserialization.
            serializer.UnknownNode += new XmlNodeEventHandler(serializer_UnknownNode);
            serializer.UnknownAttribute += new XmlAttributeEventHandler(serializer_UnknownAttribute);


            FileStream fs = new FileStream(file, FileMode.Open);
            t = (T)serializer.Deserialize(fs);
            fs.Close();
        }

        public static byte[] XmlSerializeToByte<T>(T value)
        {
            // For a non-nullable value type this test is never true, so only reference and
            // nullable types can throw here.
            if (value == null)
            {
                throw new ArgumentNullException();
            }

            XmlSerializer serializer = new XmlSerializer(typeof(T));


            using (MemoryStream ms = new MemoryStream())
            {
                using (XmlWriter xw = XmlWriter.Create(ms))
                {
                    serializer.Serialize(xw, value);

                    return ms.ToArray();
                }
            }
        }

        public static T XmlDeserializeFromBytes<T>(byte[] bytes)
        {
            // Null or empty input throws before any parsing, so the XML reader always gets at
            // least one byte.
            if (bytes == null || bytes.Length == 0)
            {
                throw new InvalidOperationException();
            }

            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
            using (MemoryStream _ms = new MemoryStream(bytes))
            {
                using (XmlReader xr = XmlReader.Create(_ms))
                {
                    return (T)xmlSerializer.Deserialize(xr);
                }
            }
        }


        protected static void serializer_UnknownNode(object sender, XmlNodeEventArgs e)
        {
            // Logs the element name and its text, separated by a tab.
            Debug.Log("Unknown Node:" + e.Name + "\t" + e.Text);
        }

        protected static void serializer_UnknownAttribute(object sender, XmlAttributeEventArgs e)
        {
            System.Xml.XmlAttribute attr = e.Attr;
            // Logs the attribute as name='value'.
            Debug.Log("Unknown attribute " + attr.Name + "='" + attr.Value + "'");
        }
    }
}
