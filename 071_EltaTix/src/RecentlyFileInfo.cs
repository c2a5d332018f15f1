/*
 * Extends RecentFile with a serializable file id and icon path, where setting the icon path raises
 * a property-changed event.
 */
using ND3DPPTCommon.Extension;
using PriviZo.Components.RecentFileList;
using System;

namespace EltaTix
{
    [Serializable]
    public class RecentlyFileInfo : RecentFile
    {
        string fileId;
        string fileIconPath;


        public string FileId { get => fileId; set => fileId = value; }
        public string FileIconPath
        {
            get => fileIconPath; set
            {
                // Setting the same path again returns early, so no event is raised.
                if (fileIconPath == value)
                    return;
                fileIconPath = value;
                OnPropertyChangedEvent();
            }
        }

        public RecentlyFileInfo(string filePath) : base(filePath)
        {
        }
    }
}
