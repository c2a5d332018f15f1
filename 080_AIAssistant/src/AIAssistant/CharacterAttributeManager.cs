/*
 * Holds a lazily created singleton whose only query classifies a numeric character ID against a
 * fixed threshold.
 */
using System;
using CharacterComponent;

namespace AIAssistant
{
    /// <summary>
    /// 过滤角色参数
    /// </summary>
    public class CharacterAttributeManager
    {
        #region Singleton
        private static CharacterAttributeManager _instance;
        private static System.Object _locker = new System.Object();
        public static CharacterAttributeManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new CharacterAttributeManager();
                        }
                    }
                }
                return _instance;
            }
        }
        #endregion Singleton

        private CharacterAttributeManager()
        {           
        }

        /// <summary>
        /// 是否是 3DPPT需要的角色ID
        /// </summary>
        public bool IsUsedId(int nId)
        {
            // Every ID below 2000 counts as used, including zero and negative values; 2000 and
            // above do not.
            if (nId < 2000) return true;

            return false;
        }
    }
}
