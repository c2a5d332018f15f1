/*
 * Plain data record for one backup entry, with the fields shown in the backup lists and a static
 * table name.
 */
namespace EltaTix
{
    public class BackupModel
    {
        public string backupId;

        public string fileName;

        public string backupTime;
        
        public string fileSize;

        public int pageCount;

        public string themeName;

        public string filePath;

        public int currentPageId;

        public int statusId;

        public string backupFilesId;

        public string fileId;

        public static string backupTable = "backup";

    }
}
