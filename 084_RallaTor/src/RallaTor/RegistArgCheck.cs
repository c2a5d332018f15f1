/*
 * Holds the caller-supplied checks for mobile and email registration in one lazily created
 * singleton. Each check pairs a language key with a predicate. The static methods append checks or
 * discard a whole list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace RallaTor
{
    /// <summary>
    /// 注册参数校验类组件
    /// 
    /// 接入方自定义校验方式
    /// 例如：
    /// RegistArgCheck.AddMobileRegistCheck("enter_password", () => {
    ///    return true; 
    /// }); 
    /// </summary>
    public class RegistArgCheck
    {
        /// <summary>
        /// Lock object for the double-checked creation in Instance.
        /// </summary>
        private static readonly object _locker = new object();
        private static RegistArgCheck _inst;

        internal static RegistArgCheck Instance
        {
            get
            {
                if (_inst == null)
                {
                    lock (_locker)
                    {
                        // Checked again inside the lock so that two threads racing past the first
                        // test create only one instance.
                        if (_inst == null)
                            _inst = new RegistArgCheck();
                    }
                }
                return _inst;
            }
        }
        internal class Check
        {
            public string languageKey;
            /// <summary>
            /// The predicate supplied by the caller; languageKey is stored alongside it.
            /// </summary>
            public Func<bool> customCheckFunc;
        }

        private List<Check> _mobileCustomCheckList;
        private List<Check> _emailCustomCheckList;

        internal List<Check> mobileCustomCheckList
        {
            // Created on first read, so setting the list to null clears it and the next Add starts
            // a fresh list.
            get { if (_mobileCustomCheckList == null)_mobileCustomCheckList = new List<Check>(); return _mobileCustomCheckList; }
            set { _mobileCustomCheckList = value; }
        }

        internal List<Check> emailCustomCheckList
        {
            get { if (_emailCustomCheckList == null)_emailCustomCheckList = new List<Check>(); return _emailCustomCheckList; }
            set { _emailCustomCheckList = value; }
        }

        public static void AddMobileRegistCheck(string languageKey, Func<bool> customCheckFunc)
        {
            // Duplicates are allowed, and checks stay in the order they were added.
            Instance.mobileCustomCheckList.Add(new Check() { languageKey = languageKey, customCheckFunc = customCheckFunc });
        }

        public static void RemoveAllMobileRegistCheck()
        {
            Instance.mobileCustomCheckList = null;
        }

        public static void AddEmailRegistCheck(string languageKey, Func<bool> customCheckFunc)
        {
            Instance.emailCustomCheckList.Add(new Check() { languageKey = languageKey, customCheckFunc = customCheckFunc });
        }

        public static void RemoveAllEmailRegistCheck()
        {
            Instance.emailCustomCheckList = null;
        }
    }
}
