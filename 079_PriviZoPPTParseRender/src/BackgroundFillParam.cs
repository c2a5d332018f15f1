/*
 * Holds what is needed to build a background brush: the fill type, the background and fill
 * rectangles, and one parameter set per fill kind, of which only the one matching type is read.
 * ToString prints the rectangles only when a fill is set, and it appends only the parameter set
 * for the current type.
 */
namespace PriviZo.PPTParseRender
{
    public struct BackgroundFillParam
    {
        public FillType type;

        public PRect bgRect;

        public PRect fillRect;

        public TextureFillParam textureFillParam;

        public GradientFillParam gradientFillParam;

        public SolidFillParam solidFillParam;

        public HatchFillParam hatchFillParam;

        public override string ToString()
        {
            string info = "FillType:" + type;
            if (type != FillType.None)
            {
                info += $",BgRect:{bgRect},FillRect:{fillRect}";
            }
            if (type == FillType.Gradient)
            {
                info += ",Gradient:" + gradientFillParam;
            }
            else if (type == FillType.Solid)
            {
                info += ",Solid:" + solidFillParam;
            }
            else if (type == FillType.Hatch)
            {
                info += ",Hatch:" + hatchFillParam;
            }
            else if (type == FillType.Texture)
            {
                info += ",Texture:" + textureFillParam;
            }
            return info;
        }
    }
}
