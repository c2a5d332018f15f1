
/*
 * Contract for analyzing word size from the given word data.
 */
namespace PriviZo.FlyingText3D.Composition
{
    internal interface IAnalyzeWordSize
    {
        void AnalyzeWordSize(AnalyzeWordData data);
    }
}
