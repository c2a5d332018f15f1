/*
 * Creates one shared instance of the cut module on first use of Instance, using a double-checked
 * lock so that concurrent first calls build only one. Initialize just marks the module as set up,
 * and Release passes clean-up on to ImageCutManager.
 */
using PriviZo.CutModuleLog;

namespace PriviZo.ItemCut
{
    public class ItemCutModule
    {
        private static ItemCutModule _instance;
        public static ItemCutModule Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new ItemCutModule();
                        }
                    }
                }
                return _instance;
            }
        }
        private static object _locker = new object();
        private bool _initDone = false;

        private ItemCutModule()
        {
        }
        /// <summary>
        /// 切割模块初始化，外部使用前需要初始化
        /// </summary>
        public void Initialize()
        {
            // Repeat calls do nothing. Release does not clear this flag.
            if (!_initDone)
            {
                _initDone = true;
            }
        }
        public void Release()
        {
            ImageCutManager.Instance.Release();
        }
    }
}
