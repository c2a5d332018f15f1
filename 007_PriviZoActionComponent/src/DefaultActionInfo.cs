namespace PriviZo.ActionComponent
{
    /// <summary>
    /// One row of the default action table: the action's number (an ActionTypeID value), its group (ActionGroup) and
    /// the template it plays.
    /// </summary>
    public class DefaultActionInfo : UIListBarItemInfo
    {
        public int actionNumId;
        public int groupId;
        public string actionTemplateId;
    }
}
