// Stands in for the Android app's activity, the host's Java side that com.unity3d.player.UnityPlayer's static currentActivity
// gives (reached through AndroidJavaClass/AndroidJavaObject and raw JNI): the methods the mobile editor (045) calls on this
// player, done on this machine. The APK's assets are the StreamingAssets folder; the device's file chooser is the open-file
// dialog of the Windows stand-in (stubs/Win32, comdlg32.c), answered by the Player's choose lines (none: cancelled).
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    internal class UnityPlayerActivity
    {
        /// <summary>The Java class whose static field currentActivity is this activity.</summary>
        internal const string PlayerClass = "com.unity3d.player.UnityPlayer";

        internal static readonly UnityPlayerActivity currentActivity = new UnityPlayerActivity();

        private const int OFN_FILEMUSTEXIST = 0x00001000;
        private const int MAX_PATH_CHARS = 4096;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct OpenFileName
        {
            public int lStructSize;
            public IntPtr hwndOwner;
            public IntPtr hInstance;
            public string lpstrFilter;
            public IntPtr lpstrCustomFilter;
            public int nMaxCustFilter;
            public int nFilterIndex;
            public IntPtr lpstrFile;
            public int nMaxFile;
            public IntPtr lpstrFileTitle;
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

        [DllImport("Win32", CharSet = CharSet.Unicode)]
        private static extern bool GetOpenFileNameW(ref OpenFileName ofn);

        /// <summary>The asset folder (or file) at path copied, with all it holds, to destinationPath.</summary>
        public void CopyAssetFile(string path, string destinationPath)
        {
            Copy(Path.Combine(Application.streamingAssetsPath, path), destinationPath);
        }

        private static void Copy(string from, string to)
        {
            if (File.Exists(from))
            {
                File.Copy(from, to, true);
                return;
            }
            Directory.CreateDirectory(to);
            foreach (string entry in Directory.GetFileSystemEntries(from))
            {
                Copy(entry, Path.Combine(to, Path.GetFileName(entry)));
            }
        }

        /// <summary>The file chooser for one existing file (the dialog here lists every type); the file chosen goes back to
        /// UnityExchange's ResponseBrowser as its path. A cancelled chooser sends nothing.</summary>
        public void ExchangeBrowserMulti(string[] mimeTypes)
        {
            OpenFileName ofn = new OpenFileName();
            ofn.lStructSize = Marshal.SizeOf(typeof(OpenFileName));
            ofn.lpstrFile = Marshal.AllocHGlobal(MAX_PATH_CHARS * 2);
            ofn.nMaxFile = MAX_PATH_CHARS;
            ofn.Flags = OFN_FILEMUSTEXIST;
            try
            {
                Marshal.WriteInt16(ofn.lpstrFile, 0);
                if (GetOpenFileNameW(ref ofn))
                {
                    UnitySendMessage("UnityExchange", "ResponseBrowser", Marshal.PtrToStringUni(ofn.lpstrFile));
                }
            }
            finally
            {
                Marshal.FreeHGlobal(ofn.lpstrFile);
            }
        }

        /// <summary>UnityPlayer.UnitySendMessage: the message to the scripts of the object so named.</summary>
        private static void UnitySendMessage(string objectName, string methodName, string message)
        {
            GameObject target = GameObject.Find(objectName);
            if (target == null)
            {
                Debug.LogError("SendMessage: object " + objectName + " not found!");
                return;
            }
            target.SendMessage(methodName, message, SendMessageOptions.RequireReceiver);
        }
    }
}
