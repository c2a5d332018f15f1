using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using SylaTec;

namespace EltaTix
{
    /// <summary>
    /// Native file and folder pickers, owned by the main window. Every picker first runs
    /// onPrevFilePicker.
    /// </summary>
    internal class FilePickerUtility
    {
        internal class BrowseFlags
        {
            public const int BIF_DEFAULT = 0x00000000;

            public const int BIF_BROWSEFORCOMPUTER = 0x00001000;
            /// <summary>
            /// Browsing for printers. The pszDisplayName member is not valid
            /// </summary>
            public const int BIF_BROWSEFORPRINTER = 0x00002000;
            /// <summary>
            /// Browsing for Everything. The browse dialog box displays files as well as folders
            /// </summary>
            public const int BIF_BROWSEINCLUDEFILES = 0x00004000;
            public const int BIF_BROWSEINCLUDEURLS = 0x00000080;
            /// <summary>
            /// Does not include network folders below domain level in the tree view control.
            /// </summary>
            public const int BIF_DONTGOBELOWDOMAIN = 0x00000002;
            /// <summary>
            /// Includes an edit control in the browse dialog box that allows the user to type the name of an item.
            /// </summary>
            public const int BIF_EDITBOX = 0x00000010;
            public const int BIF_NEWDIALOGSTYLE = 0x00000040;
            /// <summary>
            /// Hides the "New Folder" button in the browse dialog box.
            /// </summary>
            public const int BIF_NONEWFOLDERBUTTON = 0x00000200;
            public const int BIF_RETURNFSANCESTORS = 0x00000008;
            /// <summary>
            /// Only returns file system directores. If the user selects folders that are not part of the file system, 
            /// the OK button he greyed
            /// </summary>
            public const int BIF_RETURNONLYFSDIRS = 0x00000001;
            /// <summary>
            /// Adds a sharable resource to be displayed by the dialog
            /// </summary>
            public const int BIF_SHAREABLE = 0x00008000;
            /// <summary>
            /// Causes the dialog box to have a status area at the bottom under the tree view. Applications must call
            /// SetStatusText from the BrowseCallbackProc in order to set the status text to a particular value.
            /// </summary>
            public const int BIF_STATUSTEXT = 0x00000004;
            /// <summary>
            /// Include a UA (User Assistance) text label at the top saying one of following: For a single select
            /// "Browse for folder" For a multi-select "Browse for folder. To select multiple folders, hold down the CTRL key while selecting items."
            /// </summary>
            public const int BIF_UAHINT = 0x00000100;
            public const int BIF_VALIDATE = 0x00000020;
            /// <summary>Won't do any mapping of link targets.</summary>
            public const int BIF_NOTRANSLATETARGETS = 0x00000400;
        }

        /// <summary>
        /// 文件选择器选择文件前操作
        /// </summary>
        public static Action onPrevFilePicker;

        public static string OpenFilePicker(string fileFilter, string defaultPath = "", string title = "选择文件")
        {
            OnPrevFilePicker();
            _FilePickerComponent.FilePicker filePicker = new _FilePickerComponent.FilePicker(AppManager.MainWindowHandle);
            // Only the untranslated default title is swapped for the localized string; any other
            // title passes through unchanged.
            if (title.Equals("选择文件"))
            {
                title = MultiLanguageDef.Common_ChooseFile;
            }
            string filePath = filePicker.OpenFilePicker(fileFilter, defaultPath, title);
            // A chosen file whose extension is not in the filter is returned as an empty string,
            // meaning no selection.
            List<string> allowExtensions = CheckFileExtension(filePath, fileFilter);
            if (allowExtensions != null && allowExtensions.Count > 0)
            {
                filePath = string.Empty;
            }
            return filePath;
        }
        public static string[] OpenMultiFilesPicker(string fileFilter, string defaultPath = "", string title = "选择文件")
        {
            OnPrevFilePicker();
            _FilePickerComponent.FilePicker filePicker = new _FilePickerComponent.FilePicker(AppManager.MainWindowHandle);
            if (title.Equals("选择文件"))
            {
                title = MultiLanguageDef.Common_ChooseFile;
            }
            string[] filePaths = filePicker.OpenMultiFilesPicker(fileFilter, defaultPath, title);
            // Paths whose extension fails the filter are removed; the order of the rest is kept.
            List<string> allowExtensions = CheckFileExtension(filePaths, fileFilter);

            if (allowExtensions != null && allowExtensions.Count > 0)
            {
                List<string> listFilePaths = new List<string>();
                for (int i = 0; i < filePaths.Length; i++)
                {
                    if (!allowExtensions.Contains(filePaths[i]))
                    {
                        listFilePaths.Add(filePaths[i]);
                    }
                }

                filePaths = listFilePaths.ToArray();
            }
            return filePaths;
        }

        public static string SaveFilePicker(string fileFilter, string fileName, string defaultExtension, string defaultPath = "", string title = "保存文件")
        {
            OnPrevFilePicker();
            _FilePickerComponent.FilePicker filePicker = new _FilePickerComponent.FilePicker(AppManager.MainWindowHandle);
            if(title.Equals("保存文件"))
            {
                title = MultiLanguageDef.FilePickerTitle_SaveFile;
            }
            string filePath = filePicker.SaveFilePicker(fileFilter, fileName, defaultExtension, defaultPath, title);
            return filePath;
        }

        private static void OnPrevFilePicker()
        {
            if (onPrevFilePicker != null)
            {
                onPrevFilePicker();
            }
        }

        /// <summary>
        /// Returns the paths that fail the filter, or null if none fail. The filter uses the Win32
        /// style of pairs separated by null characters: "Desc\0*.a;*.b\0". Each pattern part
        /// beginning with "*." gives an extension, so "*.pptx" becomes ".pptx", and ".*" allows any
        /// extension. A path without an extension always passes.
        /// </summary>
        private static List<string> CheckFileExtension(string filePath, string fileFilter)
        {
            // A filter that is exactly "*.*" with no description disables checking.
            if (fileFilter.Equals("*.*"))
                return null;

            List<string> listFilePaths = null;

            if (!string.IsNullOrEmpty(filePath) && !string.IsNullOrEmpty(fileFilter))
            {
                string[] filters = fileFilter.Split(new string[] { "\0" }, StringSplitOptions.None);

                if (filters != null && filters.Length > 0)
                {
                    List<string> allowExtensions = new List<string>();

                    for (int i = 0; i < filters.Length; i++)
                    {
                        if (filters[i].StartsWith("*."))
                        {
                            string[] exts = filters[i].Split(new string[] { ";" }, StringSplitOptions.None);
                            if (exts != null && exts.Length > 0)
                            {
                                for (int j = 0; j < exts.Length; j++)
                                {
                                    // Substring(1) turns "*.pptx" into ".pptx". Comparison is made
                                    // case-insensitive by lowering.
                                    allowExtensions.Add(exts[j].Substring(1).ToLower());
                                }
                            }
                        }
                    }

                    string ext = Path.GetExtension(filePath).ToLower();
                    if (!string.IsNullOrEmpty(ext))
                    {
                        if (!allowExtensions.Contains(".*"))
                        {
                            if (!allowExtensions.Contains(ext))
                            {
                                if (listFilePaths == null)
                                {
                                    listFilePaths = new List<string>();
                                }

                                listFilePaths.Add(filePath);
                            }
                        }
                    }
                }
            }
            return listFilePaths;
        }

        /// <summary>
        /// Array version of the same check, with the same rules applied to each path.
        /// </summary>
        private static List<string> CheckFileExtension(string[] filePaths, string fileFilter)
        {
            if (fileFilter.Equals("*.*"))
                return null;

            List<string> listFilePaths = null;

            if (filePaths != null && filePaths.Length > 0 && !string.IsNullOrEmpty(fileFilter))
            {
                string[] filters = fileFilter.Split(new string[] { "\0" }, StringSplitOptions.None);

                if (filters != null && filters.Length > 0)
                {
                    List<string> allowExtensions = new List<string>();

                    for (int i = 0; i < filters.Length; i++)
                    {
                        if (filters[i].StartsWith("*."))
                        {
                            string[] exts = filters[i].Split(new string[] { ";" }, StringSplitOptions.None);
                            if (exts != null && exts.Length > 0)
                            {
                                for (int j = 0; j < exts.Length; j++)
                                {
                                    allowExtensions.Add(exts[j].Substring(1).ToLower());
                                }
                            }
                        }
                    }

                    for (int i = 0; i < filePaths.Length; i++)
                    {
                        var filePath = filePaths[i];
                        string ext = Path.GetExtension(filePath).ToLower();
                        if (!string.IsNullOrEmpty(ext))
                        {
                            if (!allowExtensions.Contains(".*"))
                            {
                                if (!allowExtensions.Contains(ext))
                                {
                                    if (listFilePaths == null)
                                    {
                                        listFilePaths = new List<string>();
                                    }

                                    listFilePaths.Add(filePath);
                                }
                            }
                        }
                    }
                }
            }
            return listFilePaths;
        }

        /// <summary>
        /// Shell folder browser. It returns an empty string on cancel or when the selection has no
        /// file-system path.
        /// </summary>
        public static string OpenBrowseForFolder(string defaultPath, string title = "")
        {
            OnPrevFilePicker();
            string path = string.Empty;

            // Size in bytes of the display-name buffer, and the capacity of the StringBuilder
            // passed to SHGetPathFromIDList.
            int bufferLen = 40000;
            global::BrowseInfo bi = new global::BrowseInfo();
            bi.pszDisplayName = Marshal.AllocHGlobal(bufferLen);
            // Restricts the selection to file-system folders and shows an edit box in the
            // new-style dialog.
            bi.ulFlags = (BrowseFlags.BIF_RETURNONLYFSDIRS | BrowseFlags.BIF_EDITBOX | BrowseFlags.BIF_NEWDIALOGSTYLE);
            string tempTitle = title;
            bi.lpszTitle = Marshal.StringToHGlobalAuto(tempTitle);
            bi.hWndOwner = AppManager.MainWindowHandle;

            IntPtr pInfo = global::WindowsAPI.SHBrowseForFolder(ref bi);
            if (pInfo != IntPtr.Zero)
            {
                var szPath = new System.Text.StringBuilder(bufferLen);
                if (global::WindowsAPI.SHGetPathFromIDList(pInfo, szPath) != 0)
                {
                    path = szPath.ToString();
                }
                // The returned item ID list is allocated by the shell and freed with the COM task allocator.
                Marshal.FreeCoTaskMem(pInfo);
            }

            if (bi.pszDisplayName != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(bi.pszDisplayName);
            }

            if (bi.lpszTitle != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(bi.lpszTitle);
            }

            // lParam is never set in this method, so it stays zero and this branch is not taken.
            if (bi.lParam != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(bi.lParam);
            }

            return path;
        }
    }
}
