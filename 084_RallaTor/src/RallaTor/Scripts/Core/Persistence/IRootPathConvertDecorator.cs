namespace RallaTor.Scripts.Core.Persistence
{
    /// <summary>
    /// A persistence whose paths are used as they are given.
    /// </summary>
    public interface IRootPathConvertDecorator : IPersistence
    {
    }
}
