/*
 * Runtime handle for one foreground, holding its data, whether it was loaded from a supplied
 * object, its instantiated root and a cached download time. Show acts on the root, and Destroy
 * releases the foreground through ForegroundManager.
 */
using PriviZo.DataProvider.DataConvert;
using System.IO;
using UnityEngine;
using Autofac;

namespace ForegroundComponent
{
    public class ForegroundDecoration
    {
        public ForegroundDecorationData Data;
        public bool Local;
        internal ForegroundDecoration() { }
        public ForegroundDecoration(ForegroundDecorationData data, bool local)
        {
            this.Data = data;
            this.Local = local;
        }
        public long DownloadTime
        {
            get
            {
                // long.MaxValue means the time has not been read yet. The creation time of the
                // saved ForegroundInfo.json is cached in ticks, and while the file is missing the
                // check repeats on every read.
                if (_downloadTime == long.MaxValue)
                    if (File.Exists(ForegroundManager.GetForegroundPath(Data.id + "/ForegroundInfo.json")))
                        _downloadTime = File.GetCreationTime(ForegroundManager.GetForegroundPath(Data.id + "/ForegroundInfo.json")).Ticks;
                return _downloadTime;
            }
        }
        [Regardless]
        public GameObject Root { get; set; }
        private long _downloadTime = long.MaxValue;
        public double DownloadProgress = -1;

        public void Show(bool show)
        {
            if (Root != null)
            {
                Root.SetActive(show);
            }
        }
        public void Destroy()
        {
            DependencyInjection.Container.Resolve<ForegroundManager>().DeleteForeground(Data.id);
        }
    }
}
