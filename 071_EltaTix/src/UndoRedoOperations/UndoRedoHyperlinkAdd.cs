/*
 * Keeps a per-item history of hyperlink data in two dictionaries taken from
 * HyperLinkRule.Instance: one holds a list of data states and the other the index of the current
 * state. Creating the operation appends the new data and points the index at it. Undo steps the
 * index back one and Redo steps it forward one, and each applies the entry at the new index to the
 * item. Because the history is per item rather than per operation, undo and redo calls have to
 * arrive in stack order to keep the index inside the list.
 */
using PriviZo.Hyperlink;
using PriviZo.UndoRedo;
using System.Collections.Generic;

namespace EltaTix.UndoRedoOperations
{
    public class UndoRedoHyperlinkAdd : PriviZo.UndoRedo.UndoRedoOperation
    {
        private Dictionary<IHyperlinkInstance, List<IHyperlinkData>> dicHyperlinkData;
        private Dictionary<IHyperlinkInstance, int> dicHyperlinkDataIndex;

        private IHyperlinkData hyperlinkData;
        private IHyperlinkInstance item;

        private int index;

        public UndoRedoHyperlinkAdd(IHyperlinkInstance item, IHyperlinkData data)
        {
            this.item = item;
            hyperlinkData = data;
            // The history is read and updated through these two dictionaries from
            // HyperLinkRule.Instance.
            dicHyperlinkData = HyperLinkRule.Instance.DicItemHyperlinkData;
            dicHyperlinkDataIndex = HyperLinkRule.Instance.DicItemHyperlinkDataIndex;
            ListDataAdd();
        }

        public override void Undo()
        {
            if (item != null)
            {
                // If the item is a 3D text whose input component currently has focus, the input is
                // deactivated before the hyperlink changes.
                if(item is PriviZo.FlyingText3D.ItemText.ItemText)
                {
                    PriviZo.FlyingText3D.FlyingText3DInput input = (item as PriviZo.FlyingText3D.ItemText.ItemText).Root?.GetComponent<PriviZo.FlyingText3D.FlyingText3DInput>();
                    if (input != null && input.IsFocus)
                    {
                        Text3DInputUtility.Instance.DeactivateInput();
                    }
                }
                // The index steps before the lookup. With history [original, A] and index 1, Undo
                // moves to 0 and re-applies the original data.
                dicHyperlinkDataIndex[item]--;
                item.SetHyperlinkData(dicHyperlinkData[item][dicHyperlinkDataIndex[item]]);
            }
        }

        public override void Redo()
        {
            if (item != null)
            {
                if(item is PriviZo.FlyingText3D.ItemText.ItemText)
                {
                    PriviZo.FlyingText3D.FlyingText3DInput input = (item as PriviZo.FlyingText3D.ItemText.ItemText).Root?.GetComponent<PriviZo.FlyingText3D.FlyingText3DInput>();
                    if (input != null && input.IsFocus)
                    {
                        Text3DInputUtility.Instance.DeactivateInput();
                    }
                }
                // With history [original, A] and index 0 after an Undo, Redo moves to 1 and
                // applies A again.
                dicHyperlinkDataIndex[item]++;
                item.SetHyperlinkData(dicHyperlinkData[item][dicHyperlinkDataIndex[item]]);
            }
        }

        private void ListDataAdd()
        {
            if (item != null)
            {
                List<IHyperlinkData> tempData = new List<IHyperlinkData>();
                if (dicHyperlinkData == null)
                {
                    tempData.Add(item.GetHyperlinkData());
                    tempData.Add(hyperlinkData);
                    dicHyperlinkData.Add(item, tempData);
                    dicHyperlinkDataIndex.Add(item, tempData.Count - 1);
                }
                else
                {
                    if (dicHyperlinkData.TryGetValue(item, out tempData))
                    {
                        // The new data is appended in place when the index is at the last entry,
                        // or when the entry right after it is null. For example, a list of 3 with
                        // index 2 becomes a list of 4 with index 3.
                        if (tempData.Count == dicHyperlinkDataIndex[item] + 1 ||
                            (tempData.Count > dicHyperlinkDataIndex[item] + 1 && tempData[dicHyperlinkDataIndex[item] + 1] == null))
                        {
                            tempData.Add(hyperlinkData);
                            dicHyperlinkData[item] = tempData;
                            dicHyperlinkDataIndex[item] = tempData.Count - 1;
                        }
                        else
                        {
                            // Otherwise, entries after the current index are dropped. For example,
                            // [o, A, B] with index 0 becomes [o, New] with index 1.
                            List<IHyperlinkData> tempList = new List<IHyperlinkData>();
                            for (int i = 0; i <= dicHyperlinkDataIndex[item]; i++)
                            {
                                tempList.Add(tempData[i]);
                            }

                            tempList.Add(hyperlinkData);
                            dicHyperlinkData[item] = tempList;
                            dicHyperlinkDataIndex[item] = tempList.Count - 1;
                        }

                    }
                    else
                    {
                        // The first add for an item starts its history with the item's current
                        // hyperlink data followed by the new data, leaving the index at 1.
                        tempData = new List<IHyperlinkData>();
                        tempData.Add(item.GetHyperlinkData());
                        tempData.Add(hyperlinkData);
                        dicHyperlinkData.Add(item, tempData);
                        dicHyperlinkDataIndex.Add(item, tempData.Count - 1);
                    }
                }
            }
        }
    }
}
