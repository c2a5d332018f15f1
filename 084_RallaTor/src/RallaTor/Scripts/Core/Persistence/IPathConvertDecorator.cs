namespace RallaTor.Scripts.Core.Persistence
{
    /// <summary>
    /// A persistence whose relative paths are taken under the book directory.
    /// </summary>
    public interface IPathConvertDecorator : IPersistence
    {
    }
}
