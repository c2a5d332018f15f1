/*
 * Scroll-list row data holding an animation name, an action type ID and the action data added to
 * it one by one.
 */
using System.Collections.Generic;

namespace EltaTix
{
    internal class ParseResultAnimItemData : UI.IScrollItemData
    {
        public string oldAnimName;
        public List<PriviZo.ActionComponent.ActionData> animList;
        public PriviZo.ActionComponent.ActionTypeID newActionID;

        public void AddActionInfo(PriviZo.ActionComponent.ActionData data)
        {
            // The list is created on the first add, so animList is null until then.
            if (animList == null) animList = new List<PriviZo.ActionComponent.ActionData>();
            animList.Add(data);
        }
    }
}
