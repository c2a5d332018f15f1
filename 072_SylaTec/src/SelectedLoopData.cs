namespace SylaTec
{
    ///<summary>可选中的循环列表数据</summary>
    public class SelectedLoopData
    {
        ///<summary>是否选中</summary>
        public bool Selected { get; set; }
    }
}
