/*
 * Keeps a single lazily created service that, once Init has run, renames every newly created file
 * to a localized title bar string. Init subscribes to the FileManager creation event. Release
 * unsubscribes the same handler and drops the instance, so the next Instance call builds a fresh
 * object that must be initialised again.
 */
using Autofac;
using GalroRo;
using SylaTec;
using ND3DPPTCommon;
using BasicOperation;
using PriviZo.DataProvider.BaseData;
using EltaTix;

namespace EltaTix
{
    public class MultiLanguageService
    {
        private static MultiLanguageService _instance;
        private static object _lock = new object();

        public void Init()
        {
            FileManager.Instance.OnFileCreateCompeleted += Instance_OnFileCreateCompeleted;
        }

        public void Release()
        {
            FileManager.Instance.OnFileCreateCompeleted -= Instance_OnFileCreateCompeleted;
            _instance = null;
        }

        private MultiLanguageService() { }
        public static MultiLanguageService Instance
        {
            get
            {
                // Double-checked locking: the unlocked test skips the lock once an instance
                // exists, and the second test inside the lock stops two threads from each building
                // one.
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new MultiLanguageService();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Runs once for each file creation while subscribed. The file name is overwritten, not
        /// appended to, so whatever name the file had before is replaced.
        /// </summary>
        private void Instance_OnFileCreateCompeleted(object sender, FileCreateEventArgs e)
        {
            if (e != null)
                e.File.FileName = SylaTec.MultiLanguageDef.TitleBar_PPT;
        }
    }
}
