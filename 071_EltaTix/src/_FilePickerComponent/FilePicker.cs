/*
 * Wraps the common file dialogs: the two open pickers hand the work to
 * DynamicDepend.OpenFileDialog.ShowOpenFileDialog and only normalise its result, while the save
 * picker fills an OpenFileName itself and owns its unmanaged name buffer until the dialog returns.
 */
using System;
using System.Runtime.InteropServices;

namespace _FilePickerComponent
{
    /// <summary>
    /// The Windows file dialogs (comdlg32) owned by a window, for FilePickerUtility. Filters are in
    /// the dialogs' form, pairs of "description\0pattern\0". A cancelled dialog gives an empty path
    /// (an empty list for several files).
    /// </summary>
    public class FilePicker
    {
        private const int OFN_OVERWRITEPROMPT = 0x00000002;
        private const int OFN_HIDEREADONLY = 0x00000004;
        private const int OFN_NOCHANGEDIR = 0x00000008;
        private const int OFN_PATHMUSTEXIST = 0x00000800;
        private const int OFN_EXPLORER = 0x00080000;
        /// <summary>
        /// Size of the save dialog's file-name buffer in UTF-16 characters; the allocation below
        /// doubles it to get bytes.
        /// </summary>
        private const int BUFFER_CHARS = 32768;

        [DllImport("comdlg32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool GetSaveFileName(ref DynamicDepend.OpenFileDialog.OpenFileName ofn);

        private readonly IntPtr _owner;

        public FilePicker(IntPtr owner)
        {
            _owner = owner;
        }

        public string OpenFilePicker(string filter, string defaultPath, string title)
        {
            string[] files = DynamicDepend.OpenFileDialog.ShowOpenFileDialog(title, defaultPath, filter, false, false);
            // Only the first path is returned; a null or empty result becomes an empty string.
            return files != null && files.Length > 0 ? files[0] : string.Empty;
        }

        public string[] OpenMultiFilesPicker(string filter, string defaultPath, string title)
        {
            return DynamicDepend.OpenFileDialog.ShowOpenFileDialog(title, defaultPath, filter, false, true) ?? new string[0];
        }

        /// <summary>
        /// The path to save to, fileName proposed; defaultExtension is added to a name without one.
        /// </summary>
        public string SaveFilePicker(string filter, string fileName, string defaultExtension, string defaultPath, string title)
        {
            var ofn = new DynamicDepend.OpenFileDialog.OpenFileName();
            ofn.lStructSize = Marshal.SizeOf(typeof(DynamicDepend.OpenFileDialog.OpenFileName));
            ofn.hwndOwner = _owner;
            ofn.lpstrFilter = filter;
            ofn.lpstrFile = Marshal.AllocHGlobal(BUFFER_CHARS * 2);
            ofn.nMaxFile = BUFFER_CHARS;
            ofn.lpstrInitialDir = defaultPath;
            ofn.lpstrTitle = title;
            // A leading dot is removed from the extension, and an empty or null one leaves the
            // default extension unset.
            ofn.lpstrDefExt = string.IsNullOrEmpty(defaultExtension) ? null : defaultExtension.TrimStart('.');
            // The dialog asks before overwriting, needs an existing folder, hides the read-only
            // box and leaves the process's current directory as it was.
            ofn.Flags = OFN_EXPLORER | OFN_PATHMUSTEXIST | OFN_OVERWRITEPROMPT | OFN_HIDEREADONLY | OFN_NOCHANGEDIR;
            try
            {
                // The proposed name is written into the buffer with its terminator so the dialog
                // opens with it filled in.
                char[] name = ((fileName ?? string.Empty) + "\0").ToCharArray();
                Marshal.Copy(name, 0, ofn.lpstrFile, Math.Min(name.Length, BUFFER_CHARS));
                // On success the buffer holds the chosen path, read up to its terminator; a
                // cancelled dialog returns an empty string.
                return GetSaveFileName(ref ofn) ? Marshal.PtrToStringUni(ofn.lpstrFile) : string.Empty;
            }
            finally
            {
                Marshal.FreeHGlobal(ofn.lpstrFile);
            }
        }
    }
}
