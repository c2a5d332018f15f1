/*
 * Numbers the root rows of an action list tree and selects several rows at once from a list of
 * action data. RefreshNumber walks the rows in order. It numbers the first row and every
 * single-click row, and hides the number on the rest. MultiSelect clears any earlier
 * multi-selection, then records and highlights each row whose data is in the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using GalroRo;
using SylaTec;
using PriviZo.ActionComponent;
using PriviZo.DataProvider.BaseData;
using ActionData = PriviZo.ActionComponent.ActionData;
using PriviZo.Statistic;

namespace EltaTix
{
    public class ActionWindowTree : UIListTreeCtrl
    {

        public void RefreshNumber()
        {

            int nextRevealNumber = 0;
            for (int i = 0; i < TreeRootList.Count; i++)
            {
                // Example: rows [first, other, single-click, other] get 1, hidden, 2, hidden,
                // because -1 makes SetNumber show an empty label.
                if(i==0 || ((TreeRootList[i].data as ActionData).startType== ActionStartType.SingleClick))
                {
                    (TreeRootList[i].treeItem as ActionWindowTreeItem).SetNumber(++nextRevealNumber);
                }
                else
                {
                    (TreeRootList[i].treeItem as ActionWindowTreeItem).SetNumber(-1);
                }
            }
        }

        public void MultiSelect(List<ActionData> datas)
        {
            // Clearing first means a null or empty list leaves nothing multi-selected.
            DeselectMultiSelectItem();
            if (datas != null && datas.Count>0)
            {
                foreach (var item in TreeRootList)
                {
                    if(datas.Contains(item.data as ActionData))
                    {
                        multiselectItemIdList.Add(item.id);
                        (item.treeItem as ActionWindowTreeItem)?.Select();
                    }
                }         
            }               
        }
    }
}
