namespace PriviZo.ActionComponent
{
    /// <summary>
    /// An entry of a list the editor shows in its bars; the default action table holds its entries as these.
    /// </summary>
    public class UIListBarItemInfo
    {
    }
}
