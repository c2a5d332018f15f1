namespace PriviZo.PPTParseRender
{
    /// <summary>
    /// A fill: its kind and the parameters of each kind (only the one fillType names is read). An
    /// overlay kind, when set, is drawn first under the fill. A value type: a copy can be changed
    /// without touching the shape's own fill.
    /// </summary>
    public struct FillParam
    {
        public FillType fillType;
        public FillType overlay;
        public SolidFillParam solidFillParam;
        public GradientFillParam gradientFillParam;
        public TextureFillParam textureFillParam;
        public HatchFillParam hatchFillParam;
        public BackgroundFillParam backgroundFillParam;

        public bool IsValid
        {
            get { return fillType != FillType.None; }
        }

        public override string ToString()
        {
            string info = "FillType:" + fillType + ",Overlay:" + overlay;
            switch (fillType)
            {
                case FillType.Solid:
                    return info + ",Solid:" + solidFillParam;
                case FillType.Gradient:
                    return info + ",Gradient:" + gradientFillParam;
                case FillType.Texture:
                    return info + ",Texture:" + textureFillParam;
                case FillType.Hatch:
                    return info + ",Hatch:" + hatchFillParam;
                case FillType.Background:
                    return info + ",Background:" + backgroundFillParam;
            }
            return info;
        }
    }
}
