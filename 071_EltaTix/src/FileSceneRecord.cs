/*
 * Stores a scene guid string for each FileInstance and later compares it with the default scene
 * guid from PPTSceneController, to decide whether the file's scene differs from the default. The
 * singleton locks its dictionary on each access. Add must have stored a guid for a file before
 * IsDirty can return true for it.
 */
using SylaTec;

namespace EltaTix
{
    /// <summary>
    /// 记录每个文件的默认的元数据，用于判断是否场景发生过编辑
    /// </summary>
    public class FileSceneRecord 
    {

        private static FileSceneRecord _instance;
        private static readonly object Locker = new object();
        public static FileSceneRecord Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (Locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new FileSceneRecord();
                        }
                    }
                }
                return _instance;
            }
        }

        //使用字符串而不是SceneData，以区分0=null和非null的区别
        readonly System.Collections.Generic.Dictionary<PriviZo.PPTFile.FileInstance, string> _sceneDict = new System.Collections.Generic.Dictionary<PriviZo.PPTFile.FileInstance, string>();

        private FileSceneRecord()
        {
        }

        /// <summary>
        /// Nothing is written for a null file or a null or empty guid. An existing entry for the
        /// file is overwritten.
        /// </summary>
        public void Add(PriviZo.PPTFile.FileInstance file, string sceneGuid)
        {
            if (file != null && !string.IsNullOrEmpty(sceneGuid))
            {
                lock (_sceneDict)
                {
                    _sceneDict[file] = sceneGuid;
                }
            }
        }

        public void Remove(PriviZo.PPTFile.FileInstance file)
        {
            if (file != null)
            {
                lock (_sceneDict)
                {
                    if (_sceneDict.ContainsKey(file))
                    {
                        _sceneDict.Remove(file);
                    }
                }
            }
        }

        public bool Contains(PriviZo.PPTFile.FileInstance file)
        {
            var re = false;
            if (file != null)
            {
                lock (_sceneDict)
                {
                    re = _sceneDict.ContainsKey(file);
                }
            }
            return re;
        }

        /// <summary>
        /// The default guid is fetched when this is called, not when Add ran. Example: after
        /// Add(file, "g1"), the result is false while the default guid is "g1" and true once it is
        /// anything else. A null or untracked file always gives false.
        /// </summary>
        public bool IsDirty(PriviZo.PPTFile.FileInstance file)
        {
            var ret = false;
            if (file != null)
            {
                lock (_sceneDict)
                {
                    if (_sceneDict.ContainsKey(file))
                    {
                        ret = _sceneDict[file] != PPTSceneController.Instance.GetDefaultSceneDataGuid();
                    }
                }
            }

            return ret;
        }

        public void Clear()
        {
            lock (_sceneDict)
            {
                _sceneDict.Clear();
            }
        }
    }
}
