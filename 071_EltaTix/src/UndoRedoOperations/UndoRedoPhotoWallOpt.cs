/*
 * Undo records for photo wall edits: deleting images, appending images, reordering them, and
 * changing display and play settings. The delete, insert and reorder records act only on the first
 * wall in their list. The settings record restores every wall by index. Each record reports the
 * whole wall list as touched. Delete captures image paths at construction, insert and reorder
 * receive their data through EndRecord, and the settings record captures state both at
 * construction and in EndRecord.
 */
using System.Collections.Generic;
using Autofac;
using SylaTec.UndoRedoOperations;
using PriviZo.PPTFile;
using PriviZo.UndoRedo;
using GalroRo;
using PriviZo.DataProvider.BaseData;

namespace EltaTix.UndoRedoOperations
{
    /// <summary>
    /// 图片墙删除图片
    /// </summary>
    public class UndoRedoPhotoWallDeleteImage : UndoRedoOperation, IUndoRedoItemOperation
    {
        private List<_3DPPT_IMAGE.PhotoWallComp> _photoWallComps;
        /// <summary>
        /// Positions of the deleted images in the first wall's imageItemList, as passed by the
        /// caller. _resPaths[i] holds the path of the image at _ids[i].
        /// </summary>
        private int[] _ids;
        private string[] _resPaths;

        public List<BaseInstance> UndoEditItems
        {
            get
            {
                List<BaseInstance> baseInstances = new List<BaseInstance>();
                for (int i = 0; i < _photoWallComps.Count; i++)
                {
                    baseInstances.Add(_photoWallComps[i]);
                }
                return baseInstances;
            }
        }

        public List<BaseInstance> RedoEditItems
        {
            get
            {
                List<BaseInstance> baseInstances = new List<BaseInstance>();
                for (int i = 0; i < _photoWallComps.Count; i++)
                {
                    baseInstances.Add(_photoWallComps[i]);
                }
                return baseInstances;
            }
        }

        public UndoRedoPhotoWallDeleteImage(List<_3DPPT_IMAGE.PhotoWallComp> photoWallComps, int[] ids)
        {
            this._photoWallComps = photoWallComps;
            _ids = ids;
            this._resPaths = new string[ids.Length];

            for (int i = 0; i < ids.Length; i++)
            {
                // Paths are read from the first wall at construction, so the record must be built
                // while those images still exist.
                _resPaths[i] = _photoWallComps[0].imageItemList[ids[i]].ImagePath;
            }
        }

        /// <summary>
        /// Nothing is captured after the edit, because the ids and paths already hold everything
        /// Undo and Redo need.
        /// </summary>
        public void EndRecord()
        {

        }

        public override void Undo()
        {
            if (_photoWallComps != null && _photoWallComps.Count > 0)
            {
                // Images are reinserted in stored order, each at its own id. With ascending ids
                // such as [1,3], the image for 1 goes back before index 3 is used, so the later
                // index lines up again.
                for (int i = 0; i < _ids.Length; i++)
                {
                    _photoWallComps[0].InsertImage(_ids[i], new List<string>() { _resPaths[i] });
                }
            }
        }

        public override void Redo()
        {
            if (_photoWallComps != null && _photoWallComps.Count > 0)
            {
                // Deletes by id from the last stored id to the first, so the ids not yet deleted
                // keep their positions, then refreshes the list state once for all of them.
                for (int i = _ids.Length - 1; i >= 0; i--)
                    _photoWallComps[0].DeleteItemByID(_ids[i]);
                _photoWallComps[0].ReshImgListState(true);
            }
        }
    }

    /// <summary>
    /// 图片墙插入图片
    /// </summary>
    public class UndoRedoPhotoWallInsertImage : UndoRedoOperation, IUndoRedoItemOperation
    {
        private List<_3DPPT_IMAGE.PhotoWallComp> _photoWallComps;
        /// <summary>
        /// Paths appended by the edit, set by EndRecord. Undo and Redo both read this list, so
        /// EndRecord must run first.
        /// </summary>
        private List<string> _insertList;

        public List<BaseInstance> UndoEditItems
        {
            get
            {
                List<BaseInstance> baseInstances = new List<BaseInstance>();
                for (int i = 0; i < _photoWallComps.Count; i++)
                {
                    baseInstances.Add(_photoWallComps[i]);
                }
                return baseInstances;
            }
        }

        public List<BaseInstance> RedoEditItems
        {
            get
            {
                List<BaseInstance> baseInstances = new List<BaseInstance>();
                for (int i = 0; i < _photoWallComps.Count; i++)
                {
                    baseInstances.Add(_photoWallComps[i]);
                }
                return baseInstances;
            }
        }

        public UndoRedoPhotoWallInsertImage(List<_3DPPT_IMAGE.PhotoWallComp> photoWallComps)
        {
            this._photoWallComps = photoWallComps;
        }

        public void EndRecord(List<string> resPaths)
        {
            _insertList = resPaths;
        }

        public override void Undo()
        {
            if (_photoWallComps != null && _photoWallComps.Count > 0)
            {
                for (int i = 0; i < _insertList.Count; i++)
                {
                    // The count is read again on each pass. With 10 items and 3 inserted, if each
                    // delete takes effect at once, the index is 7 every time (10−3+0, 9−3+1,
                    // 8−3+2), which removes the last three items.
                    _photoWallComps[0].DeleteItemByID(_photoWallComps[0].imageItemList.Count - _insertList.Count + i);
                }
                _photoWallComps[0].ReshImgListState(true);
            }
        }

        public override void Redo()
        {
            if (_photoWallComps != null && _photoWallComps.Count > 0)
            {
                // The same paths are appended again at the end, matching what Undo removes from
                // the end.
                _photoWallComps[0].AddImageList(_insertList);
            }
        }
    }

    /// <summary>
    /// 图片墙图片顺序修改
    /// </summary>
    public class UndoRedoPhotoWallOrderChange : UndoRedoOperation, IUndoRedoItemOperation
    {
        private List<_3DPPT_IMAGE.PhotoWallComp> _photoWallComps;
        /// <summary>
        /// The new order, set by EndRecord. Entry i is the old index of the image now at position
        /// i, as Redo reads the on-state of item nOrder[i] for position i.
        /// </summary>
        List<int> nOrder;
        public List<BaseInstance> UndoEditItems
        {
            get
            {
                List<BaseInstance> baseInstances = new List<BaseInstance>();
                for (int i = 0; i < _photoWallComps.Count; i++)
                {
                    baseInstances.Add(_photoWallComps[i]);
                }
                return baseInstances;
            }
        }

        public List<BaseInstance> RedoEditItems
        {
            get
            {
                List<BaseInstance> baseInstances = new List<BaseInstance>();
                for (int i = 0; i < _photoWallComps.Count; i++)
                {
                    baseInstances.Add(_photoWallComps[i]);
                }
                return baseInstances;
            }
        }


        public UndoRedoPhotoWallOrderChange(List<_3DPPT_IMAGE.PhotoWallComp> photoWallComps)
        {
            this._photoWallComps = photoWallComps;
        }

        public void EndRecord(List<int> orderList)
        {
            this.nOrder = orderList;
        }

        public override void Undo()
        {
            if (_photoWallComps != null && _photoWallComps.Count > 0)
            {
                // pOrder is the inverse permutation. With nOrder=[2,0,1], pOrder[2]=0, pOrder[0]=1
                // and pOrder[1]=2, giving [1,2,0]. The UI on-states move the same way, with
                // position i handing its state to position nOrder[i]. nOrder must be a permutation
                // of 0..Count−1, or an index falls out of range.
                int[] pOrder = new int[nOrder.Count];
                bool[] ison = new bool[nOrder.Count];
                for (int i = 0; i < nOrder.Count; i++)
                {
                    pOrder[nOrder[i]] = i;
                    ison[nOrder[i]] = EltaTix.UI.MenuBar.Format.ImageWall.UIItemImageManager.Instance.GetUIItemImage(i).IsOn;
                }
                for (int i = 0; i < ison.Length; i++)
                {
                    EltaTix.UI.MenuBar.Format.ImageWall.UIItemImageManager.Instance.GetUIItemImage(i).Turn(ison[i]);
                }
                // Here the wall is reordered after the UI states are set, whereas Redo reorders
                // first and then sets them.
                _photoWallComps[0].OnOrderChangeEnd(new List<int>(pOrder));
            }
        }

        public override void Redo()
        {
            if (_photoWallComps != null && _photoWallComps.Count > 0)
            {
                _photoWallComps[0].OnOrderChangeEnd(nOrder);
                // Position i takes the on-state of the UI item at old index nOrder[i]. For
                // example, nOrder=[2,0,1] gives position 0 the state of item 2.
                bool[] ison = new bool[nOrder.Count];
                for (int i = 0; i < nOrder.Count; i++)
                {
                    ison[i] = EltaTix.UI.MenuBar.Format.ImageWall.UIItemImageManager.Instance.GetUIItemImage(nOrder[i]).IsOn;
                }
                for (int i = 0; i < ison.Length; i++)
                {
                    EltaTix.UI.MenuBar.Format.ImageWall.UIItemImageManager.Instance.GetUIItemImage(i).Turn(ison[i]);
                }
            }
        }
    }

    /// <summary>
    /// Value snapshot of a wall's show type, image show type and play mode. SetTo applies them
    /// through the wall's setters in that order.
    /// </summary>
    struct PhotoWallActionData
    {
        private PhotoWallShowType photoWallShowType;
        private ItemImageShowType itemImageShowType;
        private PhotoWallPlayMode photoWallPlayMode;

        public PhotoWallActionData(_3DPPT_IMAGE.IItemDataPhotoWall itemDataPhotoWall)
        {
            photoWallShowType = itemDataPhotoWall.ShowType;
            itemImageShowType = itemDataPhotoWall.ImageShowType;
            photoWallPlayMode = itemDataPhotoWall.PlayMode;
        }

        public void SetTo(_3DPPT_IMAGE.PhotoWallComp photoWallComp)
        {
            photoWallComp.SwitchShowType(photoWallShowType);
            photoWallComp.SetAllImageSize(itemImageShowType);
            photoWallComp.SetPhotoWallPlayMode(photoWallPlayMode);
        }
    }

    /// <summary>
    /// 设置图片动作
    /// </summary>
    public class UndoRedoPhotoWallActionChange : UndoRedoOperation, IUndoRedoItemOperation
    {
        private List<_3DPPT_IMAGE.PhotoWallComp> _photoWallComps;
        /// <summary>
        /// Before-settings, one per wall in list order, taken in the constructor.
        /// _nPhotoWallActionData receives the after-settings from EndRecord.
        /// </summary>
        private List<PhotoWallActionData> _pPhotoWallActionData = new List<PhotoWallActionData>();
        private List<PhotoWallActionData> _nPhotoWallActionData = new List<PhotoWallActionData>();

        public List<BaseInstance> UndoEditItems
        {
            get
            {
                List<BaseInstance> baseInstances = new List<BaseInstance>();
                for (int i = 0; i < _photoWallComps.Count; i++)
                {
                    baseInstances.Add(_photoWallComps[i]);
                }
                return baseInstances;
            }
        }

        public List<BaseInstance> RedoEditItems
        {
            get
            {
                List<BaseInstance> baseInstances = new List<BaseInstance>();
                for (int i = 0; i < _photoWallComps.Count; i++)
                {
                    baseInstances.Add(_photoWallComps[i]);
                }
                return baseInstances;
            }
        }

        public UndoRedoPhotoWallActionChange(List<_3DPPT_IMAGE.PhotoWallComp> photoWallComps)
        {
            this._photoWallComps = photoWallComps;
            foreach (var photoWallComp in _photoWallComps)
            {
                _pPhotoWallActionData.Add(new PhotoWallActionData(photoWallComp.itemDataPhotoWall));
            }
        }

        public void EndRecord()
        {
            foreach (var photoWallComp in _photoWallComps)
            {
                // Entries are appended rather than replaced, so a second EndRecord adds another
                // set after the first, and Redo still reads the first set.
                _nPhotoWallActionData.Add(new PhotoWallActionData(photoWallComp.itemDataPhotoWall));
            }
        }

        public override void Undo()
        {
            if (_photoWallComps != null && _photoWallComps.Count > 0)
            {
                // Entry i belongs to wall i, so the wall list must keep its order between
                // recording and replay.
                for (int i = 0; i < _photoWallComps.Count; i++)
                {
                    _pPhotoWallActionData[i].SetTo(_photoWallComps[i]);
                }
            }
        }

        public override void Redo()
        {
            if (_photoWallComps != null && _photoWallComps.Count > 0)
            {
                for (int i = 0; i < _photoWallComps.Count; i++)
                {
                    _nPhotoWallActionData[i].SetTo(_photoWallComps[i]);
                }
            }
        }
    }
}
