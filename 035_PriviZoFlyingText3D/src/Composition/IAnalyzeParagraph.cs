
/*
 * Contract for analyzing a paragraph, updating the given attribute by reference.
 */
namespace PriviZo.FlyingText3D.Composition
{
    internal interface IAnalyzeParagraph
    {
        void Analyze(ref Attribute attribute);
    }
}
