using System;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace PriviZo.TcpModule
{
    /// <summary>
    /// A file the phone sends in chunks: its header (CRC, name, size, task) and the bytes received so far, saved as a
    /// file under the received-files folder when the transfer ends.
    /// </summary>
    public class FilePackage
    {
        public UInt32 File_CRC;
        public UInt32 Start_Pos;
        public UInt32 Receive_Pos;
        public string File_name;
        public string Task_id;
        public UInt32 File_Size;
        public int Transfer_Type;
        public bool Recevie_bSucessful;

        /// <summary>
        /// Where CreateFile saved the file.
        /// </summary>
        public string File_Path;

        private byte[] _content;

        public void Parse(JObject jObj)
        {
            File_CRC = (UInt32)jObj["File_CRC"];
            Start_Pos = jObj["Start_Pos"] == null ? 0 : (UInt32)jObj["Start_Pos"];
            Receive_Pos = jObj["Receive_Pos"] == null ? Start_Pos : (UInt32)jObj["Receive_Pos"];
            File_name = (string)jObj["File_name"];
            Task_id = (string)jObj["task_id"];
            File_Size = jObj["File_Size"] == null ? 0 : (UInt32)jObj["File_Size"];
            Transfer_Type = jObj["Transfer_Type"] == null ? 0 : (int)jObj["Transfer_Type"];
        }

        /// <summary>
        /// Puts a chunk at its place in the file.
        /// </summary>
        public void WriteTo(byte[] data, int offset)
        {
            if (_content == null)
            {
                _content = new byte[File_Size];
            }
            Array.Copy(data, 0, _content, offset, Math.Min(data.Length, _content.Length - offset));
        }

        /// <summary>
        /// Saves what was received as File_name under the received-files folder.
        /// </summary>
        public void CreateFile()
        {
            string folder = Path.Combine(Application.persistentDataPath, "TcpReceiveFile");
            Directory.CreateDirectory(folder);
            File_Path = Path.Combine(folder, Path.GetFileName(File_name));
            File.WriteAllBytes(File_Path, _content ?? new byte[0]);
        }

        public void Destroy()
        {
            _content = null;
        }
    }
}
