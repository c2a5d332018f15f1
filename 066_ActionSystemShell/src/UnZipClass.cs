using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;
using System;

namespace ActionSystemShell
{
    public class UnZipClass
    {
        /// <summary>
        /// args[0] is the zip path and args[1] the destination folder. Entries whose name has no
        /// file part are directory entries and are skipped. Folders are created from each file's
        /// path instead.
        /// </summary>
        public void UnZip(string[] args)
        {
            ZipInputStream s = new ZipInputStream(File.OpenRead(args[0]));
            ZipEntry theEntry;
            while ((theEntry = s.GetNextEntry()) != null)
            {
                string directoryName = Path.GetDirectoryName(args[1]);
                string fileName = Path.GetFileName(theEntry.Name);
                // create directory
                if (fileName != String.Empty)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(args[1] + "/" + theEntry.Name));
                    FileStream streamWriter = File.Create(args[1] + "/" + theEntry.Name);
                    int size = 2048;
                    byte[] data = new byte[2048];

                    while (true)
                    {
                        // Read returns 0 at the end of the current entry, which ends this file.
                        size = s.Read(data, 0, data.Length);
                        if (size > 0)
                        {
                            streamWriter.Write(data, 0, size);
                        }
                        else
                        {
                            break;
                        }
                    }
                    streamWriter.Close();
                }
            }
            s.Close();
        }
    }
}
