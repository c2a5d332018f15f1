/*
 * Contract for writing and reading a whole text file by its full path.
 */
namespace RallaTor.Scripts.Core.Persistence
{
    public interface IFileManager
    {
        string Reader(string fullPath);
        void Writer(string fullPath, string data);
    }
}
