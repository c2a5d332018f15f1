/*
 * Lists resource lifecycle states as implicit values from 0 (CREATING) to 17 (REMOVED); inserting
 * a member shifts the numbers of all later ones.
 */
namespace ResTransfer
{
    /// <summary>资源生命周期状态</summary>
    public enum ResLifeCycleStatus
    {
        CREATING,
        CREATED,
        EDITING,
        EDITED,
        TRANSCODE_WAITING,
        TRANSCODING,
        TRANSCODED,
        TRANSCODE_ERROR,
        AUDIT_WAITING,
        AUDITING,
        AUDITED,
        PUBLISH_WAITING,
        PUBLISHING,
        PUBLISHED,
        ONLINE,
        OFFLINE,
        AUDIT_REJECT,
        REMOVED,
    }
}
