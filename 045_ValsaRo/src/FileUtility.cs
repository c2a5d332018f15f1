using GalroRo;
using SylaTec;
using UIManager = ValsaRo.BaseUIManager;

namespace ValsaRo
{
    /// <summary>
    /// Remembers the last requested path, unless it failed to open, so that opening the same
    /// file again shows its page view without parsing it again.
    /// </summary>
    class FileUtility
    {
        static string OpenedPPTFilePath = string.Empty;

        public static void SetOpenedPPTPath(string path)
        {
            OpenedPPTFilePath = path;
        }

        public static void OpenPPTFile(string filePath)
        {
            // The page view is opened both for a new file and for a reopened one. Only a different
            // file causes the current file to be closed and a new one loaded.
            bool isOpened = OpenedPPTFilePath == filePath;

            if (!isOpened && FileManager.Instance.CurrentFile != null)
            {
                FileManager.Instance.CloseFile(FileManager.Instance.CurrentFile);
            }

            DlgFilePageView dlgFilePageView = UIManager.Instance.Open<DlgFilePageView>();

            DlgMain dlgMain = UIManager.Instance.GetExistDlg<DlgMain>();
            dlgMain?.AddDlgToMainContainer(dlgFilePageView);

            if (!isOpened)
            {
                SetOpenedPPTPath(filePath);
                string reason = OpenFile.Open(filePath);
                if (!string.IsNullOrEmpty(reason))
                {
                    // A file that did not open is not recorded, so opening it again tries again.
                    if (FileManager.Instance.GetFile(filePath) == null) SetOpenedPPTPath(string.Empty);
                    LogHelper.Log(reason, LogHelper.LogType.Info);
                }
            }
        }
    }
}
