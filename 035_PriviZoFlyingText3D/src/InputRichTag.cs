namespace PriviZo.FlyingText3D
{
    /// <summary>
    /// 富文本标签的自定义结构
    /// 自己创建一个包含富文本标签类型以及标签参数的结构，以标签为单位分割
    /// </summary>
    public struct InputRichTag
    {
        /// <summary>
        /// 富文本标签类型
        /// </summary>
        public RichTextTagType richTagType;

        /// <summary>
        /// 富文本标签的参数
        /// </summary>
        public string richTagValue;
    }
}
