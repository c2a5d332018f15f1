/*
 * Base class for data objects that register with the DataMgr singleton when constructed and queue
 * their own removal from its finalizer. DataMgr calls the virtual Update, FixedUpdate and
 * LateUpdate hooks on each live instance.
 */
using System;
using UnityEngine;

namespace Localization
{
    public class DataBase
    {
        public DataBase()
        {
            DataMgr objDataMgr = DataMgr.GetInstance();
            if (objDataMgr != null)
            {
                objDataMgr.AddDataInstance(this);
            }
        }

        ~DataBase()
        {
            DataMgr objDataMgr = DataMgr.GetInstance();
            if (objDataMgr != null)
            {
                objDataMgr.DelDataInstance(this);
            }
        }

        static int s_nCounter = 0;

        protected string MakeId()
        {
            // s_nCounter is static and shared by all subclasses, so two ids made within the same
            // timestamp still differ by their counter.
            return string.Format("Type={0}, Counter={1}, Time={2}", GetType().FullName, s_nCounter++, System.DateTime.Now.ToString("yyyyMMddHHmmssms"));
        }

        private string m_strId;

        /// <summary>
        /// The id is made once, lazily, and then cached; DataMgr uses it as the identity of each
        /// registration.
        /// </summary>
        public string GetId()
        {
            if (string.IsNullOrEmpty(m_strId))
            {
                m_strId = MakeId();
            }
            return m_strId;
        }

        public virtual void Update()
        {
        }

        public virtual void FixedUpdate()
        {
        }

        public virtual void LateUpdate()
        {
        }
    }
}
