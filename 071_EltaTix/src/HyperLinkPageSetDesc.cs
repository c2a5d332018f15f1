using PriviZo.Hyperlink;

/// <summary>
/// Pairs a display name with link data. The name defaults to empty and the data to null.
/// </summary>
public class HyperLinkPageSetDesc
{
    /// <summary>
    /// 该点在显示时的名称
    /// </summary>
    public string DisplayName { get { return displayName; } set { displayName = value; } }
    /// <summary>
    /// 挂载的链接数据
    /// </summary>
    public IHyperlinkData LinkData{get{return linkData;}set{linkData=value;}}

    /// <summary>
    /// 挂载的数据 
    /// </summary>
    private string displayName = string.Empty;
    private IHyperlinkData linkData = null;
}
