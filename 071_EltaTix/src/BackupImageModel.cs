/*
 * Plain record linking one page image path to a backup, plus its table name.
 */
namespace EltaTix
{
    public class BackupImageModel
    {
        public string pageId;

        public int pageNum;

        public string imagePath;

        public string backupId;

        public static string backupImageTable = "backup_image";
    }
}
