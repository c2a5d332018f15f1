/*
 * Contract for locking and unlocking a preview, exposing the lock state.
 */
namespace EltaTix
{
    internal interface ILockPreview
    {
        /// <summary>
        /// 是否锁定
        /// </summary>
        bool isLock { get; set; }

        void LockPreview();

        void UnlockPreview();
    }
}
