/*
 * Contract with two parameterless operations, Write and Read, that implementing types supply.
 */
namespace PriviZo.PPTSceneModule
{
    public interface IMemento
    {
        void Write();
        void Read();
    }
}
