/*
 * Defines a pass with two parameterless operations, Dispatch and Dispose.
 */
namespace GPUTools.Common.Scripts.PL.Abstract
{
    public interface IPass
    {
        void Dispatch();

        void Dispose();
    }
}
