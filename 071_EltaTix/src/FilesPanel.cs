/*
 * Lays out the file tab strip next to an add-file button and turns that button on only while fewer
 * than three files are open or opening. Awake subscribes to the file manager and language events,
 * adds a FileTabList to the "FileTabList" child and looks up the add button. Start, Update and
 * OnRectTransformDimensionsChange each give the tab list the panel width minus the button width.
 * Four file-event handlers run one counting routine: open files plus files still opening, minus
 * each open file whose path is also among those opening. The language handler registers the
 * button's hover tip again.
 */
using UnityEngine;
using UnityEngine.UI;
using GalroRo;
using SylaTec;
using PriviZo.Statistic;

namespace EltaTix
{
    /// <summary>
    /// Expects children named "FileTabList" and "BtnAddPanel/BtnAddFile".
    /// </summary>
    class FilesPanel : MonoBehaviour
    {
        /// <summary>
        /// Added at runtime in Awake, not found as an existing component.
        /// </summary>
        FileTabList fileTabList = null;
        Button btnAddFile = null;
        RectTransform rectTransAddFile = null;
        /// <summary>
        /// The panel's own RectTransform, whose width bounds the tab list.
        /// </summary>
        RectTransform rectTrans = null;
        void Awake()
        {
            FileManager.Instance.OnFileOpenStart += Instance_OnFileOpenStart;
            FileManager.Instance.OnFileOpenCancel += Instance_OnFileOpenCancel;
            FileManager.Instance.OnFileCreateCompeleted += OnFileCreateCompeleted;
            FileManager.Instance.OnFileCloseCompeleted += OnFileCloseCompeleted;
            MultiLanguage.MultiLanguageManager.Instance.OnLanguageChanged += OnLanguageChanged;

            rectTrans = transform as RectTransform;

            var rectTf = transform.Find("FileTabList");
            // A FileTabList is added to the child on every Awake, so the child's prefab needs no
            // such component.
            fileTabList = rectTf.gameObject.AddComponent<FileTabList>();

            // If the lookup or the Button component fails, a log line is written and btnAddFile
            // stays null, so the click listener and hover tip are not attached.
            rectTransAddFile = transform.Find("BtnAddPanel/BtnAddFile") as RectTransform;
            if (rectTransAddFile != null)
            {
                btnAddFile = rectTransAddFile.GetComponent<Button>();
                if (btnAddFile != null)
                {
                    btnAddFile.onClick.AddListener(OnBtnAddFileClick);
                }
                else
                {
                    UnityEngine.Debug.Log(" ## Uni Output ## cls:FilesPanel func:Awake info: Button add file not found !! ");
                }
            }
              else
            {
                UnityEngine.Debug.Log(" ## Uni Output ## cls:FilesPanel func:Awake info: Recttransform add file not found !! ");
            }
            SetLanguage();
            if (btnAddFile != null) MouseHoverTip.AddMouseHoverTip(btnAddFile.gameObject, MultiLanguageDef.TIP_BtnAddFile, TextAnchor.MiddleCenter, true);
        }

        void OnDestroy()
        {
            FileManager.Instance.OnFileOpenStart -= Instance_OnFileOpenStart;
            FileManager.Instance.OnFileOpenCancel -= Instance_OnFileOpenCancel;
            FileManager.Instance.OnFileCreateCompeleted -= OnFileCreateCompeleted;
            FileManager.Instance.OnFileCloseCompeleted -= OnFileCloseCompeleted;
            MultiLanguage.MultiLanguageManager.Instance.OnLanguageChanged -= OnLanguageChanged;
        }

        void Start()
        {
            // The tabs get whatever width the add button leaves. For example, an 800-wide panel
            // and a 40-wide button give the tab list 760.
            float width = rectTrans.rect.width - rectTransAddFile.rect.width;
            fileTabList.AdaptSize(width);
        }

        void Update()
        {
            // Recomputed every frame, so the tab list follows layout changes that raise no event.
            float width = rectTrans.rect.width - rectTransAddFile.rect.width;
            fileTabList.AdaptSize(width);
        }

        /// <summary>
        /// Unity calls this when the panel's size changes, and it applies the same width rule at
        /// once.
        /// </summary>
        void OnRectTransformDimensionsChange()
        {
            float width = rectTrans.rect.width - rectTransAddFile.rect.width;
            fileTabList.AdaptSize(width);
        }

        void OnBtnAddFileClick()
        {
            // Creating a file is refused once three are open. The flag is raised only around
            // Create, so statistic code reading it during creation sees true.
            if (FileManager.Instance.FileCount < 3)
            {
                StatisticEventImpl.Instance.isCreateFile = true;

                FileManager.Instance.Create(true);

            }
            // The statistic event is sent on every click, even when the three-file cap blocks
            // creation, and the flag is reset afterwards.
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.
    Instance.statisticData[StatisticEventType.
    SoftwareTitle_CreatePPT]);
            StatisticEventImpl.Instance.isCreateFile = false;
        }

        void Instance_OnFileOpenStart(object sender, FileOpenStartEventArgs e)
        {
            // A file that is open and also still listed in the opening cache would be counted
            // twice, so each match takes one off. For example, 2 open plus 2 opening with one
            // shared path gives 2 + 2 - 1 = 3, which disables the button.
            int fileCount = FileManager.Instance.FileCount + FileOpeningCache.Instance.GetOpeningFileCount();
            if (FileManager.Instance.FileCount > 0)
            {
                for (int i = 0; i < FileManager.Instance.FileCount; ++i)
                {
                    PriviZo.PPTFile.FileInstance file = FileManager.Instance.GetFile(i);
                    if (file != null)
                    {
                        string path = string.Empty;
                        if (!string.IsNullOrEmpty(file.FilePath))
                        {
                            path = file.FilePath;
                        }
                        else
                        {
                            // A file with no FilePath of its own is looked up in PPTFileRecord. If
                            // both paths are empty, the file is never matched and keeps its place
                            // in the count.
                            path = PPTFileRecord.Instance.GetFilePath(file);
                        }
                        if (!string.IsNullOrEmpty(path))
                        {
                            if (FileOpeningCache.Instance.Contains(path))
                            {
                                --fileCount;
                            }
                        }
                    }
                }
            }
            // Enabled only below three, counting files still opening, so the user cannot start a
            // new file that would go over the cap.
            btnAddFile.interactable = fileCount < 3;
        }

        void Instance_OnFileOpenCancel(object sender, FileOpenCancelEventArgs e)
        {
            // Same count as when an open starts, so the button comes back once a cancelled open
            // leaves the cache.
            int fileCount = FileManager.Instance.FileCount + FileOpeningCache.Instance.GetOpeningFileCount();
            if (FileManager.Instance.FileCount > 0)
            {
                for (int i = 0; i < FileManager.Instance.FileCount; ++i)
                {
                    PriviZo.PPTFile.FileInstance file = FileManager.Instance.GetFile(i);
                    if (file != null)
                    {
                        string path = string.Empty;
                        if (!string.IsNullOrEmpty(file.FilePath))
                        {
                            path = file.FilePath;
                        }
                        else
                        {
                            path = PPTFileRecord.Instance.GetFilePath(file);
                        }
                        if (!string.IsNullOrEmpty(path))
                        {
                            if (FileOpeningCache.Instance.Contains(path))
                            {
                                --fileCount;
                            }
                        }
                    }
                }
            }
            btnAddFile.interactable = fileCount < 3;
        }

        void OnFileCreateCompeleted(object sender, FileCreateEventArgs arg)
        {
            // Same count, taken again after creation so that the new file is included.
            int fileCount = FileManager.Instance.FileCount + FileOpeningCache.Instance.GetOpeningFileCount();
            if (FileManager.Instance.FileCount > 0)
            {
                for (int i = 0; i < FileManager.Instance.FileCount; ++i)
                {
                    PriviZo.PPTFile.FileInstance file = FileManager.Instance.GetFile(i);
                    if (file != null)
                    {
                        string path = string.Empty;
                        if (!string.IsNullOrEmpty(file.FilePath))
                        {
                            path = file.FilePath;
                        }
                        else
                        {
                            path = PPTFileRecord.Instance.GetFilePath(file);
                        }
                        if (!string.IsNullOrEmpty(path))
                        {
                            if (FileOpeningCache.Instance.Contains(path))
                            {
                                --fileCount;
                            }
                        }
                    }
                }
            }
            btnAddFile.interactable = fileCount < 3;
        }

        void OnFileCloseCompeleted(object sender, FileCloseEventArgs arg)
        {
            // Same count after a close, which can enable the button again.
            int fileCount = FileManager.Instance.FileCount + FileOpeningCache.Instance.GetOpeningFileCount();
            if (FileManager.Instance.FileCount > 0)
            {
                for (int i = 0; i < FileManager.Instance.FileCount; ++i)
                {
                    PriviZo.PPTFile.FileInstance file = FileManager.Instance.GetFile(i);
                    if (file != null)
                    {
                        string path = string.Empty;
                        if (!string.IsNullOrEmpty(file.FilePath))
                        {
                            path = file.FilePath;
                        }
                        else
                        {
                            path = PPTFileRecord.Instance.GetFilePath(file);
                        }
                        if (!string.IsNullOrEmpty(path))
                        {
                            if (FileOpeningCache.Instance.Contains(path))
                            {
                                --fileCount;
                            }
                        }
                    }
                }
            }
            btnAddFile.interactable = fileCount < 3;
        }
        void OnLanguageChanged(object sender, System.EventArgs e)
        {
            SetLanguage();
        }

        /// <summary>
        /// Registers the add-button hover tip again under the same key. It runs from Awake and on
        /// every language change. It uses btnAddFile directly, so it needs the button lookup in
        /// Awake to have succeeded.
        /// </summary>
        void SetLanguage()
        {
            MouseHoverTip.AddMouseHoverTip(btnAddFile.gameObject, MultiLanguageDef.TIP_BtnAddFile, TextAnchor.MiddleCenter, true);
        }
    }
}
