/*
 * Contract for inter-process copy-data handling: a user id, an id-and-object callback set or
 * registered, execution by id and value, and release.
 */
using System;

namespace EltaTix
{
    /// <summary>
    /// 进程间通讯，无具体实现，为主框架WndCopyDataForm准备
    /// </summary>
    public interface IWndCopyDataHandler
    {
        int ExUserID { get; set; }
        Action<int, object> WndCopyDataCallback { get; set; }
        void Excute(int id, object val);
        void Release();
        /// <summary>
        /// 外部回调
        /// </summary>
        void RegisterCopyDataEvent(Action<int, object> callback);
    }
}
