/*
 * Packs a list of files and folders into one new zip archive with SharpZipLib, storing every entry
 * under its bare file name with no folder path.
 */
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;
using System.IO;

namespace EltaTix
{
    class CompressZip
    {
        /// <summary>
        /// 压缩成一个zip文件
        /// </summary>
        public static bool CompressMulti(List<string> list, string strZipName)
        {
            if (list == null)
            {
                throw new ArgumentNullException("list");
            }

            if (string.IsNullOrEmpty(strZipName))
            {
                throw new ArgumentNullException(strZipName);
            }

            try
            {
                using (ZipFile z = ZipFile.Create(strZipName))
                {
                    z.BeginUpdate();

                    foreach (var str in list)
                    {
                        string fileName = Path.GetFileName(str);
                        // For a folder, only its top-level files are added, each under its bare
                        // name, so entries from different folders can share a name.
                        if (Directory.Exists(str))
                        {
                            z.AddDirectory(str);
                            foreach (string file in Directory.GetFiles(str))
                            {
                                z.Add(file, Path.GetFileName(file));
                            }
                        }
                        // A path that is neither an existing folder nor an existing file is
                        // skipped silently.
                        if (File.Exists(str))
                        {
                            z.Add(str, Path.GetFileName(str));
                        }
                    } 
                    // Nothing reaches the archive until CommitUpdate runs, so an exception before
                    // this point leaves the update uncommitted.
                    z.CommitUpdate();
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

            // Returns true on every path that doesn't throw, so failure reaches the caller only as
            // an exception.
            return true;
        }
    }
}
