
/*
 * Contract for analyzing one line of text into a LineInfo.
 */
namespace PriviZo.FlyingText3D.Composition
{
    internal interface IAnalyzeLine
    {
        LineInfo Analyze(AnalyzeLineData data);
    }
}
