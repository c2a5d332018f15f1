/*
 * Supplies the storage root, plus the current book folder name once Initialize has run.
 */
namespace RallaTor.Scripts.Core.Persistence
{
    public interface IPersistenceDirectory
    {
        void Initialize(string bookName);
        string GetDirectory();
        string GetBookDirectory();
    }
}
