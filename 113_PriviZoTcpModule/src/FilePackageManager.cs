/*
 * Keeps received file packages in a dictionary keyed by their UInt32 File_CRC. CreatePackage
 * parses JSON into a FilePackage and registers it. Write2Package appends byte chunks at the
 * package's Receive_Pos. GetPackage looks a package up, and RemovePackage calls Destroy before
 * dropping it.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;
namespace PriviZo.TcpModule
{
    public class FilePackageManager
    {
        private Dictionary<UInt32, FilePackage> _filePackageSet = new Dictionary<UInt32, FilePackage>();
        #region lockcode     
        /// <summary>
        /// Guards only the first creation of the instance. The dictionary operations below take no
        /// lock.
        /// </summary>
        private static readonly object locker = new object();
        #endregion
        public static FilePackageManager _instance = null;
        public static FilePackageManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new FilePackageManager();
                        }
                    }
                }
                return _instance;
            }
        }

        public FilePackage CreatePackage(string content)
        {
            FilePackage file = new FilePackage();
            JObject jsonObj =  Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(content);
            file.Parse(jsonObj);
            // On a duplicate CRC the existing entry stays stored, and the freshly parsed package
            // is returned without being registered.
            if (_filePackageSet != null && _filePackageSet.ContainsKey(file.File_CRC) == false)
            {
                _filePackageSet.Add(file.File_CRC, file);
            }

            return file;
        }

        public void RemovePackage(UInt32 crc)
        {
            FilePackage file = new FilePackage();
            if (_filePackageSet != null && _filePackageSet.ContainsKey(crc))
            {   
                file = _filePackageSet[crc];
                // Destroy runs before the entry is removed. An unknown crc does nothing.
                file.Destroy();
                _filePackageSet.Remove(crc);   
            }        
        }
        /// <summary>
        /// Parses the same way as CreatePackage but registers nothing, so it can be used to find
        /// the key before creating or looking up a package.
        /// </summary>
        public UInt32 GetPackageCRC(string content)
        {
            UInt32 _crc = 0;
            FilePackage file = new FilePackage();
            JObject jsonObj = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(content);
            file.Parse(jsonObj);

            _crc = file.File_CRC;
            return _crc;
        }

        public void Write2Package(UInt32 crc, byte[] data)
        {
            if (_filePackageSet != null && _filePackageSet.ContainsKey(crc))
            {
                FilePackage file = _filePackageSet[crc];
                if (file != null)
                {
                    // Empty or null chunks are ignored, and nothing is written once Receive_Pos
                    // reaches File_Size. Only the start position is compared, not the chunk
                    // length.
                    if (data != null && data.Length > 0)
                        if (file.Receive_Pos < file.File_Size)
                        {
                            file.WriteTo(data, Convert.ToInt32(file.Receive_Pos));
						    // Advances by the chunk length: Receive_Pos 0 plus a 4096-byte chunk
						    // gives 4096 for the next write.
						    file.Receive_Pos += (UInt32)data.Length;
                        }
                }
			
            }
        }
        public FilePackage GetPackage(UInt32 crc)
        {
            // Returns null when no package has this crc.
            FilePackage file = null;
            if (_filePackageSet != null && _filePackageSet.ContainsKey(crc))
            {
                file = _filePackageSet[crc];
            }
            return file;
        }
    }

     
}
