namespace EltaTix
{
    /// <summary>
    /// PPT related ratios
    /// </summary>
    public class PPTRatioData
    {
        /// <summary>
        /// Left 菜单比例
        /// </summary>
        public float LeftMenuRatio;

        /// <summary>
        /// PPT页面比例
        /// </summary>
        public float PPTPageRatio;

        /// <summary>
        /// screen resolution width
        /// </summary>
        public int ScreenResWidth;

        /// <summary>
        /// screen resolution height
        /// </summary>
        public int ScreenResHeight;

        /// <summary>
        /// thumb image width
        /// </summary>
        public float PgViewListWidth;

        /// <summary>
        /// thumb image height
        /// </summary>
        public float PgViewListHeight;

        /// <summary>
        /// Ratios start at 1, so multiplying by them changes nothing. A size of -1 means not set.
        /// Resolution stays 0 until it is parsed or set.
        /// </summary>
        public PPTRatioData()
        {
            LeftMenuRatio = 1f;
            PPTPageRatio = 1f;
            PgViewListWidth = -1;
            PgViewListHeight = -1;
        }
    }
}
