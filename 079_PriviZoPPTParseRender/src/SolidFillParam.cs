/*
 * A single fill colour, printed by ToString for logging.
 */
namespace PriviZo.PPTParseRender
{
    public struct SolidFillParam
    {
        public PColor solidColor;
        
        public override string ToString()
        {
            return "SolidColor:"+solidColor;
        }
    }
}
