/*
 * Shows the common open dialog through P/Invoke and gives it a native UTF-16 buffer for the
 * result, which is freed on every path. The dialog writes either the chosen path or, for a
 * multiple selection, the folder followed by the file names. The method splits that buffer and
 * joins each name to the folder.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace DynamicDepend
{
    /// <summary>
    /// The Windows open-file dialog (comdlg32 GetOpenFileName). The filter is in its form, pairs of
    /// "description\0pattern\0".
    /// </summary>
    public static class OpenFileDialog
    {
        /// <summary>
        /// Flag bits for OpenFileName.Flags, combined with |.
        /// </summary>
        private const int OFN_ALLOWMULTISELECT = 0x00000200;
        private const int OFN_PATHMUSTEXIST = 0x00000800;
        private const int OFN_FILEMUSTEXIST = 0x00001000;
        private const int OFN_NOCHANGEDIR = 0x00000008;
        private const int OFN_EXPLORER = 0x00080000;
        private const int OFN_HIDEREADONLY = 0x00000004;
        private const int OFN_READONLY = 0x00000001;
        /// <summary>
        /// Capacity of the result buffer in UTF-16 characters; it must hold the folder and every
        /// selected name together.
        /// </summary>
        private const int BUFFER_CHARS = 32768;

        /// <summary>
        /// Unicode CharSet marshals the strings as UTF-16, matching the W form of GetOpenFileName
        /// that the call binds to.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct OpenFileName
        {
            public int lStructSize;
            public IntPtr hwndOwner;
            public IntPtr hInstance;
            public string lpstrFilter;
            public string lpstrCustomFilter;
            public int nMaxCustFilter;
            public int nFilterIndex;
            public IntPtr lpstrFile;
            public int nMaxFile;
            public string lpstrFileTitle;
            public int nMaxFileTitle;
            public string lpstrInitialDir;
            public string lpstrTitle;
            public int Flags;
            public short nFileOffset;
            public short nFileExtension;
            public string lpstrDefExt;
            public IntPtr lCustData;
            public IntPtr lpfnHook;
            public string lpTemplateName;
            public IntPtr pvReserved;
            public int dwReserved;
            public int FlagsEx;
        }

        [DllImport("comdlg32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool GetOpenFileName(ref OpenFileName ofn);

        /// <summary>
        /// The chosen files (full paths), or null when the user cancels.
        /// readOnly ticks the dialog's "open as read-only" box.
        /// </summary>
        public static string[] ShowOpenFileDialog(string title, string initialDir, string filter, bool readOnly, bool multiSelect)
        {
            OpenFileName ofn = new OpenFileName();
            // GetOpenFileName rejects the structure unless lStructSize holds its marshalled size.
            ofn.lStructSize = Marshal.SizeOf(typeof(OpenFileName));
            ofn.lpstrFilter = filter;
            // Two bytes per character, while nMaxFile is counted in characters, not bytes.
            ofn.lpstrFile = Marshal.AllocHGlobal(BUFFER_CHARS * 2);
            ofn.nMaxFile = BUFFER_CHARS;
            ofn.lpstrInitialDir = initialDir;
            ofn.lpstrTitle = title;
            ofn.Flags = OFN_EXPLORER | OFN_PATHMUSTEXIST | OFN_FILEMUSTEXIST | OFN_NOCHANGEDIR
                | (readOnly ? OFN_READONLY : OFN_HIDEREADONLY) | (multiSelect ? OFN_ALLOWMULTISELECT : 0);
            try
            {
                // An empty string makes the dialog open with no file name filled in.
                Marshal.WriteInt16(ofn.lpstrFile, 0);
                // False means the user cancelled or an error occurred, such as a buffer too small;
                // both give null.
                if (!GetOpenFileName(ref ofn))
                {
                    return null;
                }
                // One file: its full path. Several: the folder, then each name, each ending in \0.
                List<string> parts = new List<string>();
                IntPtr next = ofn.lpstrFile;
                string part;
                // The list ends at an empty string, that is, two terminators in a row.
                while ((part = Marshal.PtrToStringUni(next)).Length > 0)
                {
                    parts.Add(part);
                    // Skips the part and its terminator: for "a.txt", next moves by (5 + 1) * 2 =
                    // 12 bytes.
                    next = new IntPtr(next.ToInt64() + (part.Length + 1) * 2);
                }
                // A single selection is already a full path and is returned as one element.
                if (parts.Count <= 1)
                {
                    return parts.ToArray();
                }
                string[] files = new string[parts.Count - 1];
                for (int i = 1; i < parts.Count; i++)
                {
                    // For "C:\dir", "a.txt" and "b.txt" this gives C:\dir\a.txt and C:\dir\b.txt.
                    files[i - 1] = System.IO.Path.Combine(parts[0], parts[i]);
                }
                return files;
            }
            finally
            {
                Marshal.FreeHGlobal(ofn.lpstrFile);
            }
        }
    }
}
