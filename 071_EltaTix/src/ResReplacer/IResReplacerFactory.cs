/*
 * Returns an IReplaceResExecuter chosen by the given ResReplacerTarget value.
 */
namespace EltaTix.ResReplacer
{
    public interface IResReplacerFactory
    {
        IReplaceResExecuter GetExecuter(ResReplacerTarget target);
    }
}
