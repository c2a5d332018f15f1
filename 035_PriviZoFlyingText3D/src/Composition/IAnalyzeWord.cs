/*
 * Contract for word analysis, returning a flag, and for computing line height.
 */
namespace PriviZo.FlyingText3D.Composition
{
    internal interface IAnalyzeWord
    {
        bool Analyze(AnalyzeWordData data);
        float CalcLineHeight(AnalyzeWordData data);
    }
}
