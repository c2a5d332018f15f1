namespace PriviZo.ShapeComponent
{
    /// <summary>
    /// 图形分类
    /// </summary>
    public class ShapeGroup
    {
        /// <summary>
        /// 图形分组ID
        /// </summary>
        public int id;

        /// <summary>
        /// 图形分组名称
        /// </summary>
        public string name;
    }
}
