/*
 * Wraps an FTPClient to move map files between a local path and a remote tree laid out as user
 * directory, then scene directory. Connection settings live in static fields filled by SetConfig,
 * and every transfer method returns false or does nothing until that configuration is marked
 * usable. Init copies the static settings into a new client, using port 21 and remote path "map"
 * by default, so SetConfig must run before the controller is built. Directory checks go through
 * DirExist, which lists only the client's current remote directory. The file methods therefore
 * depend on where the client stands and step back up with ".." afterwards.
 */
using System;
using System.Collections.Generic;

namespace ActionSystemCommon.Recast
{
    /// <summary>
    /// Snapshot of a download's progress, filled by the progress callbacks and written to the log.
    /// </summary>
    public class progressInfo
    {
        public string name;
        public float progress;
        public long shareMapId;
        public uint MapId;
    }

    

    public class FTPController
    {
        public static string strFTPUID = "";
        public static string strFTPPSWD = "";
        public static string strFTPHost = "";
        public static string strConfigName = "FTPConfig.ini";
        /// <summary>
        /// A value above zero enables FTP downloads; DownUseFtp reads it.
        /// </summary>
        public static int nDownUseFTP = 1;
        public static int nUploadComplete = 1;
        /// <summary>
        /// SetConfig sets this true only when host, user and password are all non-empty. It never
        /// clears it, so a later call with empty values leaves an earlier true in place.
        /// </summary>
        public static bool bIsGetConfig = false;

        public static void SetConfig(string host, string uid, string psw, int DownUFtp, int EFtpComplete)
        {
            FTPController.strFTPUID = uid;
            FTPController.strFTPHost = host;
            FTPController.strFTPPSWD = psw;
            FTPController.nDownUseFTP = DownUFtp;
            FTPController.nUploadComplete = EFtpComplete;

            if ((FTPController.strFTPHost.Length > 0) && (FTPController.strFTPUID.Length > 0) && (FTPController.strFTPPSWD.Length > 0))
            {
                FTPController.bIsGetConfig = true;
            }
        }

        
        FTPClient clientText;
        private string DownSceneName = "";
        public bool IsInit = true;
        private long ShareMapId;
        private uint MapId;

        public FTPController()
        {
            Init();
        }

        public FTPController(string RemotePath)
        {
            Init(RemotePath);
        }

        /// <summary>
        /// Reads the static settings at call time, so a later SetConfig does not affect this client
        /// until Init runs again.
        /// </summary>
        public void Init(string RemotePath = "map")
        {
            clientText = new FTPClient();
            clientText.RemoteHost = strFTPHost;
            clientText.RemoteUser = strFTPUID;
            clientText.RemotePass = strFTPPSWD;
            clientText.RemotePort = 21;
            clientText.RemotePath = RemotePath;
            IsInit = true;
        }

        public void Connect()
        {
            clientText.Connect();
        }

        public static bool DownUseFtp()
        {
            if (FTPController.bIsGetConfig == false)
                return false;
            if (FTPController.nDownUseFTP > 0)
                return true;
            return false;
        }

        public static bool EnableUploadComplete()
        {
            if (FTPController.bIsGetConfig == false)
                return false;
            if (FTPController.nUploadComplete > 0)
                return true;
            return false;
        }

        /// <summary>
        /// Exact, case-sensitive match against the names Dir returns for the current directory. The
        /// loop keeps scanning after a match.
        /// </summary>
        private bool DirExist(string DIRName)
        {
            bool bDirExist = false;
            string[] FileList = clientText.Dir("");
            foreach (var f in FileList)
            {
                if (f == DIRName)
                    bDirExist = true;
            }
            return bDirExist;
        }

        void DownProgress(float process)
        {
            progressInfo para = new progressInfo();
            para.name = DownSceneName;
            para.progress = process;
            para.shareMapId = ShareMapId;
            para.MapId = MapId;
            UnityEngine.Debug.LogFormat("FTP download {0}: {1}", para.name, para.progress);
        }

        void DownProcessinUI(float process)
        {
            progressInfo para = new progressInfo();
            para.name = DownSceneName;
            para.progress = process;
            para.shareMapId = ShareMapId;
            para.MapId = MapId;
            UnityEngine.Debug.LogFormat("FTP download {0}: {1}", para.name, para.progress);
        }

        public bool UploadFolder(string FtpPath, string MyPath)
        {
            if (FTPController.bIsGetConfig == false)
                return false;
            // For example, "a//b/" splits into "a", "", "b", "". Empty parts are skipped, so the
            // client creates and enters a, then b. A leading slash also yields an empty first
            // part, so the path is always taken relative to the current directory.
            string[] DirArray = FtpPath.Split('/');
            for (int i = 0; i < DirArray.Length; i++)
            {
                if (!string.IsNullOrEmpty(DirArray[i]))
                {
                    if (!DirExist(DirArray[i]))
                    {
                        clientText.MkDir(DirArray[i]);
                    }
                    clientText.ChDir(DirArray[i]);
                }
            }

            // Uploads into the deepest directory, and the client stays there after returning.
            clientText.Put(MyPath, "*");
            return true;
        }

        public bool DownloadFolder(string FtpPath, string MyPath)
        {
            if (FTPController.bIsGetConfig == false)
                return false;
            string[] DirArray = FtpPath.Split('/');
            for (int i = 0; i < DirArray.Length; i++)
            {
                if (!string.IsNullOrEmpty(DirArray[i]))
                {
                    if (!DirExist(DirArray[i]))
                    {
                        // Stops at the first missing segment and leaves the client in whatever
                        // directory it had reached.
                        return false;
                    }
                    clientText.ChDir(DirArray[i]);
                }
            }

            clientText.Get("", MyPath);
            return true;
        }

        public bool UploadFile(string SceneName, string UserName, string FilePath)
        {
            if (FTPController.bIsGetConfig == false)
                return false;
            if (!DirExist(UserName))
            {
                clientText.MkDir(UserName);
            }
            clientText.ChDir(UserName);

            if (!DirExist(SceneName))
            {
                clientText.MkDir(SceneName);
            }
            clientText.ChDir(SceneName);
            clientText.Put(FilePath, "*");
            clientText.ChDir("..");
            clientText.ChDir("..");
            return true;
        }

        public bool DownloadFile(string LocalFilepath, string SceneName, string UserName, long ShareMapId, uint MapId = 0)
        {
            this.MapId = MapId;
            this.ShareMapId = ShareMapId;
            if (FTPController.bIsGetConfig == false)
                return false;
            if (!DirExist(UserName))
            {
                return false;
            }
            // A nonzero MapId selects DownProcessinUI and zero selects DownProgress. The handler
            // is added to pcb on every call.
            if (MapId != 0)
                clientText.pcb += new FTPClient.ProcessCallBack(DownProcessinUI);
            else
                clientText.pcb += new FTPClient.ProcessCallBack(DownProgress);

            clientText.ChDir(UserName);

            if (!DirExist(SceneName))
            {
                // Steps back out of the user directory before failing, so the client ends where it
                // started.
                clientText.ChDir("..");
                return false;
            }
            clientText.ChDir(SceneName);
            // Set before Get so the progress callbacks log this scene's name.
            DownSceneName = SceneName;
            clientText.Get("", LocalFilepath);
            clientText.ChDir("..");
            clientText.ChDir("..");
            return true;
        }

        public void GetFolder(string uid, ref List<string> fl)
        {
            if (FTPController.bIsGetConfig == false)
                return;
            if (!DirExist(uid))
            {
                return;
            }
            // Leaves the client inside the uid directory.
            clientText.ChDir(uid);
            GetAllFolder(ref fl);
        }

        public void GetAllFolder(ref List<string> f1)
        {
            string[] FileList = clientText.List("");
            foreach (var f in FileList)
            {
                // Each listing line is split on spaces. An entry counts as a folder when its first
                // field contains "d", and its last field is kept as the name. For example,
                // "drwxr-xr-x 2 u g 4096 maps" adds "maps". A name containing spaces keeps only
                // its last word.
                string[] FliesFolds = f.Split(' ');
                if (FliesFolds[0].IndexOf("d") >= 0)
                {
                    f1.Add(FliesFolds[FliesFolds.Length - 1]);
                }
            }
            return;
        }
    }
}
