/*
 * Keeps a process-wide list of modal windows in registration order, with the single instance
 * created lazily behind a lock. RegisterModal appends a window and moves a repeat to the end, and
 * UnregisterModal removes one. GetModal and Count read the list.
 */
using System;
using System.Collections.Generic;
using SylaTec;
using UnityEngine;

namespace EltaTix
{
	/// <summary>
	/// 模态窗口代理类，用于管理各个窗口对返回按键的处理，后注册的窗口优先级高，模态窗口在关闭的时候需要反注册
	/// </summary>
	internal class ModalProxy
	{
        private static ModalProxy _instance;

        static object locker = new object();
        public static ModalProxy Instance
        {
            get
            {
                // The check is repeated inside the lock so that two threads passing the first
                // check still create only one instance.
                if (_instance == null)
                {
                    lock (locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new ModalProxy();
                        }
                    }
                }
                return _instance;
            }
        }

        private List<IModal> _modals = new List<IModal>();

		private ModalProxy()
		{
		}

		/// <summary>
		/// 已经注册的模态窗口数量
		/// </summary>
		public int Count
		{
			get
			{
                // Each read drops at most the first entry whose Equals(null) is true, logging its
                // type, before returning the count.
                int i = 0;
                while(i< _modals.Count)
                {
                    if(_modals[i].Equals(null))
                    {
                             LogHelper.Log("Has modal is null. Type is "+ _modals[i].GetType(), LogHelper.LogType.Error);
                        _modals.RemoveAt(i);
                        break;
                    }
                    i++;
                }
                return _modals.Count;
            } 
        }

		/// <summary>
		/// 获得特定索引的模态窗口
		/// </summary>
		/// <param name="index"></param>
		/// <returns>null：该索引处不存在模态窗口</returns>
		public IModal GetModal(int index)
		{
			// Out-of-range indexes, negative ones included, give null instead of throwing.
			if (index >= 0 && index < _modals.Count)
				return _modals[index];
			return null;
		}

		/// <summary>
		/// 向代理注册模态窗口，该类内不保证所有窗口的模态关系，后注册的窗口模态关系不一定优先与之前注册的窗口，可用于浮层
		/// </summary>
		/// <param name="modal"></param>
		public void RegisterModal(IModal modal)
		{
			// Null is ignored; a modal already in the list is removed first so it is not held
			// twice.
			if (modal != null)
			{
				if (_modals.Contains(modal))
				{
					// 再次注册该模态窗口会将之前注册的相关信息删除
					_modals.Remove(modal);
				}
				_modals.Add(modal);
			}
		}

        /// <summary>
        /// 在模态窗口将要被销毁时需要执行反注册
        /// </summary>
        /// <param name="modal"></param>
        public void UnregisterModal(IModal modal)
		{
			if (modal != null)
			{
				if (_modals.Contains(modal))
				{
					_modals.Remove(modal);
				}
			}
		}
	}
}
