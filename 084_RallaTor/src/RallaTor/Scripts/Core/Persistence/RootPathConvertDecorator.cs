/*
 * The same decorator with book-folder conversion turned off: relative paths pass through
 * unchanged, so they resolve directly against the store's root.
 */
namespace RallaTor.Scripts.Core.Persistence
{
    public class RootPathConvertDecorator : PathConvertDecorator, IRootPathConvertDecorator
    {
        public RootPathConvertDecorator(IPersistence persistence, IPersistenceDirectory persistenceDirectory)
            : base(persistence, persistenceDirectory)
        {
        }
        protected override string ConvertRelativePath(string relativePath)
        {
            return relativePath;
        }
    }
}
