/*
 * Writes and reads whole text files through explicit streams. Writer replaces any existing
 * content, and Reader returns null instead of throwing when the file is missing.
 */
using System;
using System.IO;

using Autofac;

namespace RallaTor.Scripts.Core.Persistence
{
    [Register]
    public class FileManager : IFileManager
    {
        public void Writer(string fullPath, string data)
        {
            if (string.IsNullOrEmpty(fullPath))
            {
                throw new ArgumentNullException("fullPath");
            }
            // Empty data is rejected, so this method never creates an empty file.
            if (string.IsNullOrEmpty(data))
            {
                throw new ArgumentNullException("data");
            }

            //文件流信息
            StreamWriter sw;
            FileStream fs;
            //找到或创建文件
            if (File.Exists(fullPath))
            {
                // Create truncates the existing file. CreateNew below throws if the file appears
                // between the check and the open.
                fs = new FileStream(fullPath, FileMode.Create);
            }
            else
            {
                fs = new FileStream(fullPath, FileMode.CreateNew);
            }
            //清空原文字并写入
            sw = new StreamWriter(fs);
            //开始写入
            sw.Write(data);
            //清空缓冲区
            sw.Close();
            //关闭流
            fs.Close();
        }

        public string Reader(string fullPath)
        {
            if (string.IsNullOrEmpty(fullPath))
            {
                throw new ArgumentNullException("fullPath");
            }

            if (!File.Exists(fullPath))
            {
                // JsonBookPersistence.Deserialize(string) passes this null on to its caller when
                // the file is absent.
                return null;
            }

            //文件流信息
            FileStream fs = new FileStream(fullPath, FileMode.Open);

            StreamReader sr = new StreamReader(fs);
            string data = sr.ReadToEnd();
            sr.Close();
            fs.Close();

            return data;
        }
    }
}
