/*
 * Persists a single integer setting named "TextBackground" in a JSON file under the app's roaming
 * directory, in a "TextBackground" subfolder created on demand. ReadJson returns the stored value
 * and creates the file holding 0 when it is absent; WriteJson rewrites the value only in an
 * existing file, so ReadJson must have run at least once before a write can succeed. All file and
 * parse errors are logged, not thrown.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace EltaTix
{
    internal class TextBackgroundJson
    {
        private const string Name = "TextBackgroundData.json";

        /// <summary>
        /// 读取Json
        /// </summary>
        /// <returns></returns>
        public static int ReadJson()
        {
            string rootPath = Path.Combine(AppManager.Instance.RoamingDirctory, "TextBackground");
            if (!Directory.Exists(rootPath))
            {
                Directory.CreateDirectory(rootPath);
            }

            string path = Path.Combine(rootPath, Name);

            // Stays 0 when the file is missing, empty, lacks the key, or fails to parse.
            int switchCount = 0;
            try
            {
                if (File.Exists(path))
                {
                    string jsonReadAll = File.ReadAllText(path);
                    if (!string.IsNullOrEmpty(jsonReadAll))
                    {
                        JObject obj = JObject.Parse(jsonReadAll);
                        if (obj != null)
                        {
                            JToken jToken = null;
                            if (obj.TryGetValue("TextBackground", out jToken))
                            {
                                switchCount = jToken.ToObject<int>();
                            }
                        }
                    }
                }
                else
                {
                    JObject obj = new JObject();
                    // A new file gets the default, producing {"TextBackground":0} on one line.
                    obj["TextBackground"] = switchCount;

                    string json = JsonConvert.SerializeObject(obj); 
                    // 创建文件流

                    FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write); 
                    // 文件流信息

                    StreamWriter sw = new StreamWriter(fs, Encoding.UTF8); 
                    sw.WriteLine(json); 
                    sw.Close(); 
                    fs.Close();
                }

            }
            catch (Exception e)
            {
                // Exceptions are swallowed, so callers get whatever switchCount held when the
                // failure occurred.
                Debug.LogError("TextBackgroundJson  Method ## ReadJson :" + e);
            }
            return switchCount;
        }

        /// <summary>
        /// 改写Json
        /// </summary>
        public static void WriteJson(int value)
        {
            string rootPath = Path.Combine(AppManager.Instance.RoamingDirctory, "TextBackground");
            if (!Directory.Exists(rootPath))
            {
                Directory.CreateDirectory(rootPath);
            }
            string path = Path.Combine(rootPath, Name);
            try
            {
                // With no file nothing is written; no new file is created here.
                if (File.Exists(path))
                {

                    using (StreamReader sr = new StreamReader(path))
                    {

                        JsonTextReader reader = new JsonTextReader(sr);

                        // The cast assumes the file's root is a JSON object; an array or bare
                        // value throws into the catch below.
                        JObject jObj = (JObject)JToken.ReadFrom(reader);

                       

                        // The value is stored as a JSON string, so 1 becomes "1", unlike the
                        // numeric 0 ReadJson writes.
                        jObj["TextBackground"] = value.ToString();



                        reader.Close();

                        // The whole object is rendered into memory first, then written back over
                        // the file in one pass.
                        StringWriter sw = new StringWriter();

                        JsonTextWriter writer = new JsonTextWriter(sw);

                        jObj.WriteTo(writer);



                        writer.Flush();

                        StreamWriter fsObj = new StreamWriter(path);

                        fsObj.Write(sw.ToString());

                        fsObj.Flush();

                        fsObj.Close();

                        writer.Close();

                        sw.Close();

                    }
               }

                

            }
            catch (Exception e)
            {
                Debug.LogError("TextBackgroundJson Method ## WriteJson :" + e);
            }
        }

    }
}
