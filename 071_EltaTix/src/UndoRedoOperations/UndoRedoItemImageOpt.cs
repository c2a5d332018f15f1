/*
 * Undo records for picture items. One record keeps each item's frame size before and after an
 * edit. The other keeps a converted copy of each item's frame data. Each record is built before
 * the edit, and EndRecord is called after it. Undo and Redo then replay the start or end values by
 * index against the same item list. Both records report that list as touched by undo and by redo,
 * and the frame record snapshots the current page after restoring.
 */
using System.Collections.Generic;
using _3DPPT_IMAGE;
using Autofac;
using SylaTec;
using SylaTec.UndoRedoOperations;
using PriviZo.DataProvider.BaseData;
using PriviZo.DataProvider.DataConvert;
using PriviZo.UndoRedo;

namespace EltaTix.UndoRedoOperations
{
    /// <summary>
    /// 照片粗细设置
    /// </summary>
    public class UndoRedoItemImageThick : UndoRedoOperation, IUndoRedoItemOperation
    {
        /// <summary>
        /// Items whose frame size is replayed. pThicks and nThicks are read by the same index, so
        /// each must be at least as long as this list, or Undo and Redo index out of range.
        /// </summary>
        List<ItemImageComp> _itemImageComps;
        List<float> pThicks;
        /// <summary>
        /// Sizes after the edit. The field stays null until EndRecord runs, so EndRecord must be
        /// called before Redo.
        /// </summary>
        List<float> nThicks;

        /// <summary>
        /// If thicks is given, it is copied as the old values. Without it, walls with no frame
        /// record their stored frame size, so the indexes stay in step with _itemImageComps.
        /// </summary>
        public UndoRedoItemImageThick(List<ItemImageComp> _itemImageComps, List<float> thicks = null)
        {
            this._itemImageComps = _itemImageComps;
            pThicks = new List<float>();
            // Without a supplied list, the before-sizes are read from the items at construction,
            // so the record must be built before the sizes change.
            if(thicks == null)
            {
                for (int i = 0; i < _itemImageComps.Count; i++)
                {
                    pThicks.Add(_itemImageComps[i].GetFrameSize());
                }
            }
            else
            {
                // A supplied list is copied element by element, so later changes to the caller's
                // list don't alter the undo state. Its count is not checked against the item
                // count.
                for (int i = 0; i < thicks.Count; i++)
                {
                    pThicks.Add(thicks[i]);
                }
            }
        }

        #region 撤销 - 重做

        /// <summary>
        /// 重做涉及修改的对象
        /// </summary>
        public List<BaseInstance> RedoEditItems
        {
            get
            {

                // A new list is built on each read and holds the same item references, so a caller
                // that changes the returned list doesn't change the stored one. The result is null
                // only when the constructor received null.
                if (_itemImageComps != null)
                {
                    List<BaseInstance> baseInstances = new List<BaseInstance>();
                    for (int i = 0; i < _itemImageComps.Count; i++)
                    {
                        baseInstances.Add(_itemImageComps[i]);
                    }
                    return baseInstances;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// 撤销涉及修改的对象
        /// </summary>
        public List<BaseInstance> UndoEditItems
        {
            get
            {
                if (_itemImageComps != null)
                {
                    List<BaseInstance> baseInstances = new List<BaseInstance>();
                    for (int i = 0; i < _itemImageComps.Count; i++)
                    {
                        baseInstances.Add(_itemImageComps[i]);
                    }
                    return baseInstances;
                }
                else
                {
                    return null;
                }
            }
        }
        #endregion
        /// <summary>
        /// Reads the new border factor from every item; an item without a frame records its stored frame size.
        /// </summary>
        public void EndRecord()
        {
            // A fresh list is made on each call, so a second EndRecord replaces the after-sizes
            // rather than appending to them.
            nThicks = new List<float>();
            for (int i = 0; i < _itemImageComps.Count; i++)
            {
                nThicks.Add(_itemImageComps[i].GetFrameSize());
            }
        }

        public override void Undo()
        {
            base.Undo();
            // Values are restored by position. For example, items A and B with before-sizes 2 and
            // 5 get SetFrameSize(2) and SetFrameSize(5).
            for (int i = 0; i < _itemImageComps.Count; i++)
            {
                _itemImageComps[i].SetFrameSize(pThicks[i]);
            }
        }

        public override void Redo()
        {
            base.Redo();
            for (int i = 0; i < _itemImageComps.Count; i++)
            {
                _itemImageComps[i].SetFrameSize(nThicks[i]);
            }
            
        }
    }

    /// <summary>
    /// 相框索引变化
    /// </summary>
    public class UndoRedoItemImageBorder : UndoRedoOperation, IUndoRedoItemOperation
    {
        private List<ItemImageComp> _itemImageComps;
        /// <summary>
        /// Snapshot taken in the constructor, before the edit, and replayed by Undo.
        /// </summary>
        private RecordInfo _startRecordInfo;            //变化前item的信息

        private RecordInfo _endRecordInfo;              //变化后item的信息

        private PhotoFrameCtrl _photoFrameCtrl;

        /// <summary>
        /// 变化前相片数据
        /// </summary>
        internal List<ItemDataImage> StartRecordInfo
        {
            get
            {
                return _startRecordInfo._itemDataImages;
            }
        }

        public UndoRedoItemImageBorder(List<ItemImageComp> itemImageComps)
        {
            _itemImageComps = itemImageComps;
            // The frame controller is resolved once from the Autofac container and reused by every
            // RevertRecord call.
            _photoFrameCtrl = DependencyInjection.Container.Resolve<PhotoFrameCtrl>();
            // Captured at construction, so the operation must be built before any frame changes.
            _startRecordInfo = new RecordInfo(_itemImageComps);
        }

        #region 撤销 - 重做

        /// <summary>
        /// 重做涉及修改的对象
        /// </summary>
        public List<BaseInstance> RedoEditItems
        {
            get
            {

                if (_itemImageComps != null)
                {
                    List<BaseInstance> baseInstances = new List<BaseInstance>();
                    for (int i = 0; i < _itemImageComps.Count; i++)
                    {
                        baseInstances.Add(_itemImageComps[i]);
                    }
                    return baseInstances;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// 撤销涉及修改的对象
        /// </summary>
        public List<BaseInstance> UndoEditItems
        {
            get
            {
                if (_itemImageComps != null)
                {
                    List<BaseInstance> baseInstances = new List<BaseInstance>();
                    for (int i = 0; i < _itemImageComps.Count; i++)
                    {
                        baseInstances.Add(_itemImageComps[i]);
                    }
                    return baseInstances;
                }
                else
                {
                    return null;
                }
            }
        }
        #endregion


        public void EndRecord()
        {
            // Captured after the edit. Redo replays this record, so EndRecord must run before
            // Redo.
            _endRecordInfo = new RecordInfo(_itemImageComps);
        }

        public override void Undo()
        {
            base.Undo();
            RevertRecord(_startRecordInfo);
        }

        public override void Redo()
        {
            base.Redo();
            RevertRecord(_endRecordInfo);
        }

        /// <summary>
        /// 还原
        /// </summary>
        /// <param name="recordInfo"></param>
        private void RevertRecord(RecordInfo recordInfo)
        {
            // The loop walks the record, not the live list, and pairs entry i with item i. It
            // relies on the item list holding the same items in the same order as when the record
            // was taken.
            for (int i = 0; i < recordInfo._itemDataImages.Count; i++)
            {
                ItemImageComp itemImageComp = _itemImageComps[i];
                ItemDataImage itemDataImage = recordInfo._itemDataImages[i];

                // An empty recorded frame id means the item had no frame: the current frame
                // component, if any, is deleted and the id is cleared. Otherwise the recorded id
                // and size are reapplied through the controller.
                if (itemDataImage.Frameid == "")
                {
                    itemImageComp.frame?.DeleteComponent();
                    itemImageComp.SetFrameID("");
                }
                else
                    _photoFrameCtrl.PerformPhotoFrame(itemImageComp, itemDataImage.Frameid, itemDataImage.Framesize, true);
            }

            // The page is snapshotted once, after all items are restored. With no current file,
            // the null-conditional passes null.
            SylaTec.SnapshotHelper.SnapshotPage(GalroRo.FileManager.Instance.CurrentFile?.CurrentPage);
        }


        /// <summary>
        /// 记录相框
        /// </summary>
        class RecordInfo
        {
            public List<ItemDataImage> _itemDataImages = new List<ItemDataImage>();
            public RecordInfo(List<ItemImageComp> itemImageComps)
            {
                for (int i = 0; i < itemImageComps.Count; i++)
                {
                    // The cast uses "as", so an entry becomes null if the conversion doesn't yield
                    // an ItemDataImage.
                    ItemDataImage itemDataImage = DataConvertUtility.ConvertToInstance(itemImageComps[i].itemDataImage) as ItemDataImage;
                    _itemDataImages.Add(itemDataImage);
                }
            }
        }
    }

}
