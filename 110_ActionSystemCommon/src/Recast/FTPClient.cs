using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace ActionSystemCommon.Recast
{
    /// <summary>
    /// An FTP client over .NET's FtpWebRequest: a current remote folder (RemotePath, moved by ChDir), its listings
    /// (Dir: names, List: detail lines), MkDir, and the transfer of a folder's files (Put up, Get down), Get telling
    /// pcb the fraction of the bytes done.
    /// </summary>
    public class FTPClient
    {
        public delegate void ProcessCallBack(float process);

        public ProcessCallBack pcb;

        public string RemoteHost = "";
        public string RemoteUser = "";
        public string RemotePass = "";
        public int RemotePort = 21;
        public string RemotePath = "";

        private const int BlockSize = 8192;

        private string Url(string name)
        {
            string path = RemotePath.Trim('/');
            if (!string.IsNullOrEmpty(name))
            {
                path = path.Length == 0 ? name : path + "/" + name;
            }
            // A host given as "host:port" names its own port.
            return "ftp://" + (RemoteHost.Contains(":") ? RemoteHost : RemoteHost + ":" + RemotePort) + "/" + path;
        }

        private FtpWebRequest Request(string url, string method)
        {
            var request = (FtpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.Credentials = new NetworkCredential(RemoteUser, RemotePass);
            request.UseBinary = true;
            request.UsePassive = true;
            request.KeepAlive = false;
            return request;
        }

        private string[] Lines(string method)
        {
            var lines = new List<string>();
            using (var response = (FtpWebResponse)Request(Url("") + "/", method).GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Length > 0)
                    {
                        lines.Add(line);
                    }
                }
            }
            return lines.ToArray();
        }

        /// <summary>Logs in and lists the current folder: throws when the server refuses.</summary>
        public void Connect()
        {
            Lines(WebRequestMethods.Ftp.ListDirectory);
        }

        /// <summary>The names in the current folder matching the mask ("" or "*": all).</summary>
        public string[] Dir(string mask)
        {
            var names = new List<string>();
            foreach (string line in Lines(WebRequestMethods.Ftp.ListDirectory))
            {
                string name = line.Substring(line.LastIndexOf('/') + 1);
                if (Matches(name, mask))
                {
                    names.Add(name);
                }
            }
            return names.ToArray();
        }

        /// <summary>The detail lines (as `ls -l`) of the current folder.</summary>
        public string[] List(string mask)
        {
            return Lines(WebRequestMethods.Ftp.ListDirectoryDetails);
        }

        public void MkDir(string dirName)
        {
            Request(Url(dirName), WebRequestMethods.Ftp.MakeDirectory).GetResponse().Close();
        }

        /// <summary>Moves the current folder into dirName ("..": up one).</summary>
        public void ChDir(string dirName)
        {
            if (dirName == "..")
            {
                string path = RemotePath.TrimEnd('/');
                RemotePath = path.Contains("/") ? path.Substring(0, path.LastIndexOf('/')) : "";
                return;
            }
            RemotePath = RemotePath.TrimEnd('/') + (RemotePath.Length > 0 ? "/" : "") + dirName;
        }

        /// <summary>Uploads the files of the local folder that match the mask into the current folder.</summary>
        public void Put(string localFolder, string mask)
        {
            foreach (string file in Directory.GetFiles(localFolder))
            {
                string name = Path.GetFileName(file);
                if (!Matches(name, mask))
                {
                    continue;
                }
                var request = Request(Url(name), WebRequestMethods.Ftp.UploadFile);
                using (Stream target = request.GetRequestStream())
                using (Stream source = File.OpenRead(file))
                {
                    source.CopyTo(target);
                }
                request.GetResponse().Close();
            }
        }

        /// <summary>
        /// Downloads the files of the current folder that match the mask into the local folder, telling pcb the
        /// fraction of all their bytes done after each block.
        /// </summary>
        public void Get(string mask, string localFolder)
        {
            Directory.CreateDirectory(localFolder);
            string[] names = Dir(mask);
            var sizes = new long[names.Length];
            long total = 0;
            for (int i = 0; i < names.Length; i++)
            {
                using (var response = (FtpWebResponse)Request(Url(names[i]), WebRequestMethods.Ftp.GetFileSize).GetResponse())
                {
                    sizes[i] = Math.Max(0, response.ContentLength);
                }
                total += sizes[i];
            }

            long done = 0;
            byte[] buffer = new byte[BlockSize];
            for (int i = 0; i < names.Length; i++)
            {
                using (var response = (FtpWebResponse)Request(Url(names[i]), WebRequestMethods.Ftp.DownloadFile).GetResponse())
                using (Stream source = response.GetResponseStream())
                using (Stream target = File.Create(Path.Combine(localFolder, names[i])))
                {
                    int read;
                    while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        target.Write(buffer, 0, read);
                        done += read;
                        pcb?.Invoke(total > 0 ? (float)done / total : 1f);
                    }
                }
            }
            pcb?.Invoke(1f);
        }

        private static bool Matches(string name, string mask)
        {
            if (string.IsNullOrEmpty(mask) || mask == "*" || mask == "*.*")
            {
                return true;
            }
            if (mask.StartsWith("*"))
            {
                return name.EndsWith(mask.Substring(1), StringComparison.OrdinalIgnoreCase);
            }
            return string.Equals(name, mask, StringComparison.OrdinalIgnoreCase);
        }
    }
}
