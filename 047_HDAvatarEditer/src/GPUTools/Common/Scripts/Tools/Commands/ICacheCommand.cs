/*
 * Declares a command type exposing a single parameterless Cache operation.
 */
namespace GPUTools.Common.Scripts.Tools.Commands
{
    public interface ICacheCommand
    {
        void Cache();
    }
}
