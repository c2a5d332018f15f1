namespace BasicOperation
{
    /// <summary>
    /// Names of the scale controller's assets in the BasicOperation bundle (see Configuration).
    /// </summary>
    public static class ResDefine
    {
        public static class GameObjectRes
        {
            public static readonly string SCALEHANDLEPREFAB = Configuration.PFB_ScaleCtrl;
        }

        public static class TextureRes
        {
            public static readonly string DOTTEDLINETEXTURE = Configuration.TEX2D_Dash;
            public static readonly string LINETEXTURE = Configuration.TEX2D_Line;
        }

        public static class MaterialRes
        {
            public static readonly string LINEMATERIAL = Configuration.MAT_ScaleLine3D;
        }
    }
}
