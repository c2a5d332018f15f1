// Stands in for the zip plug-in's lzip class (a C# face over a native zip library): decompress_File unpacks a
// zip archive, from a file or from bytes, into a folder, counting the files written in progress[0].
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

public class lzip
{
    // Returns 1 when the archive was unpacked, -1 when it could not be read.
    public static int decompress_File(string zipArchive, string exdir, int[] progress, byte[] FileBuffer)
    {
        try
        {
            Stream source = FileBuffer != null ? new MemoryStream(FileBuffer) : File.OpenRead(zipArchive);
            using (var zip = new ZipFile(source))
            {
                string root = Path.GetFullPath(exdir) + Path.DirectorySeparatorChar;
                foreach (ZipEntry entry in zip)
                {
                    string target = Path.GetFullPath(Path.Combine(root, entry.Name));
                    if (!target.StartsWith(root))
                    {
                        continue;
                    }
                    if (entry.IsDirectory)
                    {
                        Directory.CreateDirectory(target);
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    using (var input = zip.GetInputStream(entry))
                    using (var output = File.Create(target))
                    {
                        input.CopyTo(output);
                    }
                    if (progress != null && progress.Length > 0)
                    {
                        progress[0]++;
                    }
                }
            }
            return 1;
        }
        catch (IOException)
        {
            return -1;
        }
        catch (ZipException)
        {
            return -1;
        }
    }
}
