/*
 * Lazily created singleton whose DestoryObject passes its m_curObj reference to
 * GameObject.Destroy, which removes the object at the end of the current frame.
 */
using UnityEngine;

namespace BasicOperation
{
    class TransformObjectMgr
    {
        #region Fields
        GameObject m_curObj;
        private static TransformObjectMgr _instance = null;
        #endregion
        public static TransformObjectMgr Instance
        {
            get
            {
                return _instance ?? (_instance = new TransformObjectMgr());
            }
        }

        public void DestoryObject()
        {
            GameObject.Destroy(m_curObj);
        }
    }
}
