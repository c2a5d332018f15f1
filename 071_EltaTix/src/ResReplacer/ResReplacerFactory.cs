/*
 * Builds the executer for a replacement request over a fixed list of items given at construction.
 * GetExecuter picks the executer and its matching undo handler from the target kind. Then, only if
 * every item has exactly the same runtime type, it attaches a handler chosen by the first item's
 * type and hands over the list. Executers for mixed, empty or null-containing lists come back
 * without a handler or item list.
 */
using System;
using System.Collections.Generic;
using PriviZo.MediaComponent;
using PriviZo.DataProvider.BaseData;
using PriviZo.ActionComponent;
using PriviZo.FlyingText3D.ItemText;
using PriviZo.FlyingText3D;

namespace EltaTix.ResReplacer
{
    /// <summary>
    /// 工厂类
    /// </summary>
    public class ResReplacerFactory : IResReplacerFactory
    {
        private List<BaseInstance> _itemList;

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="itemList">被替换的元素集合</param>
        public ResReplacerFactory(List<BaseInstance> itemList)
        {
            _itemList = itemList;
        }

        /// <summary>
        /// 获取执行者
        /// </summary>
        /// <param name="target">替换资源类型</param>
        /// <returns>具体实现</returns>
        public IReplaceResExecuter GetExecuter(ResReplacerTarget target)
        {
            IReplaceResExecuter executer = null;

            // An unlisted target leaves executer null, and null is returned.
            switch (target)
            {
                case ResReplacerTarget.Image:
                    executer = new ReplaceToImageExecuter { UndoRedoHandler = new UndoRedoReplaceToImageHandler() };
                    break;
                case ResReplacerTarget.Video:
                    executer = new ReplaceToVideoExecuter { UndoRedoHandler = new UndoRedoReplaceToVideoHandler() };
                    break;
                case ResReplacerTarget.Audio:
                    executer = new ReplaceToAudioExecuter { UndoRedoHandler = new UndoRedoReplaceToAudioHandler() };
                    break;
                case ResReplacerTarget.Text:
                    executer = new ReplaceToTextExecuter
                    {
                        UndoRedoHandler = new UndoRedoReplaceToTextHandler(),
                        TextReplacerPresenter = new TextReplacerPresenter()
                    };
                    break;
            }

            if (executer != null)
            {
                // The handler is picked by the first item alone, which holds for all of them
                // because their types match exactly. A first item of none of the four kinds still
                // gets the item list but no handler.
                if (IsAllSameItem(_itemList))
                {
                    var item = _itemList[0];
                    if (item is _3DPPT_IMAGE.ItemImageComp)
                    {
                        executer.ReplaceResHandler = new ReplaceImageHandler();
                    }
                    else if (item is ItemVideo)
                    {
                        executer.ReplaceResHandler = new ReplaceVideoHandler();
                    }
                    else if (item is ItemAudio)
                    {
                        executer.ReplaceResHandler = new ReplaceAudioHandler();
                    }
                    else if (item is ItemText)
                    {
                        executer.ReplaceResHandler = new ReplaceTextHandler();
                    }

                    executer.ItemList = _itemList;
                }
            }

            return executer;
        }

        /// <summary>
        /// 判断所选择的元素是否为同一类型,若全是同一类型,返回True,否则返回False
        /// </summary>
        /// <param name="selectedItemList"></param>
        /// <returns></returns>
        private bool IsAllSameItem(List<BaseInstance> selectedItemList)
        {
            // Types are compared with GetType equality, so an item and an instance of a subclass
            // count as different. A null or empty list, or any null entry, gives false; a single
            // non-null item gives true.
            bool isAllSameItem = true;
            if (selectedItemList != null && selectedItemList.Count > 0)
            {
                var first = selectedItemList[0];
                if (first != null)
                {
                    Type firstType = first.GetType();
                    for (int i = 1; i < selectedItemList.Count; i++)
                    {
                        var item = selectedItemList[i];
                        if (item != null)
                        {
                            if (!firstType.Equals(item.GetType()))
                            {
                                isAllSameItem = false;
                                break;
                            }
                        }
                        else
                        {
                            isAllSameItem = false;
                            break;
                        }
                    }
                }
                else
                {
                    isAllSameItem = false;
                }
            }
            else
            {
                isAllSameItem = false;
            }
            return isAllSameItem;
        }
    }
}
