namespace PriviZo.API.PlatformUpdate
{
    /// <summary>
    /// The updater's progress steps that the editor answers: a downloaded package waits for its cover
    /// (install) step, and the storage check ends by covering at once.
    /// </summary>
    public enum UpdateProcCallBackType
    {
        GET_UPDATE_PACKAGE_COPMPELE,
        CHECK_STORAGE_COMPELETE
    }
}
