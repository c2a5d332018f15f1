/*
 * Builds and runs a photo wall: a prefab root with a "content" child that holds one
 * PhotoWallImageItem per image path. Create calls CreateModel, which instantiates the prefab from
 * the asset bundle and asks ImageLoader to load every path. OnLoadImageComplete then creates one
 * item per texture and, on the batch's last image, calls ReshImgListState and raises
 * EventOnPhotoWallFinish. Insert, delete and reorder keep _imageItemList and
 * itemDataPhotoWall.ImgPathList aligned index by index, set canTouch false and renumber through
 * ReshImgListState. Layout, pointer reactions and the re-enabling callback belong to the current
 * IPhotoWallAnimStyle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.IO;
using PriviZo.DataProvider.BaseData;
using UnityEngine.UI;
using PhotoWallAnimStyle;
using PriviZo.DataProvider.DataConvert;
namespace _3DPPT_IMAGE
{
    public class PhotoWallComp : BaseInstance
    {
        /// <summary>
        /// This is chosen from itemDataPhotoWall.ShowType by PWAnimCommon. While it is null,
        /// pointer events and state initialisation do nothing.
        /// </summary>
        [Regardless]
        public IPhotoWallAnimStyle currentPWAnimStyle;

        /// <summary>
        /// CreateModel subscribes OnInitTweensCompletedFunc here, and the delegate is handed to
        /// InitImgState so the style can signal the end of its setup.
        /// </summary>
        [Regardless]
        public DelegateVoid OnInitTweensCompleted;//动画初始化完成回调

        /// <summary>
        /// This is the task id passed with every ImageLoader.AddImage call from this class.
        /// </summary>
        [Regardless]
        public const string _taskId = "PhotoWallItem";

        /// <summary>
        /// The persisted data. ImgPathList[i] must describe _imageItemList[i] at all times, because
        /// item creation and deletion index both lists with the same number.
        /// </summary>
        public IItemDataPhotoWall itemDataPhotoWall;

        #region 初始化本地变量，防止Unity报错

        /// <summary>
        /// 照片墙内容层
        /// </summary>
        [Regardless]
        private List<PhotoWallImageItem> _imageItemList = new List<PhotoWallImageItem>();
        /// <summary>
        /// 照片墙内容层
        /// </summary>
        [Regardless]
        public List<PhotoWallImageItem> imageItemList
        {
            get { return _imageItemList; }
            set { _imageItemList = value; }
        }

        [Regardless]
        private Transform _trs = null;
        /// <summary>
        /// 照片墙内容层
        /// </summary>
        [Regardless]
        public Transform trsContent
        {
            get { return _trs; }
            set { _trs = value; }
        }

        /// <summary>
        /// 出错显示图片
        /// </summary>
        [Regardless]
        private Texture2D _errorTex = null;
        /// <summary>
        /// 出错显示图片
        /// </summary>
        [Regardless]
        public Texture2D errorTex
        {
            get { return _errorTex; }
            set { _errorTex = value; }
        }
        #endregion

        /// <summary>
        /// 更新本地图片结构列表
        /// </summary>
        /// <param name="cansnapot">是否需要快照，初始化时不需要快照</param>
        public void ReshImgListState(bool cansnapot = true)
        {

            // Renumbering keeps each ItemID equal to its list position, which is what items report
            // on pointer events. For example, deleting index 1 of four items turns the former IDs
            // 2 and 3 into 1 and 2.
            for (int i = 0; i < _imageItemList.Count; i++)//赋值ID
            {
                _imageItemList[i].ItemID = i;
            }

            if (currentPWAnimStyle != null)
            {
                currentPWAnimStyle.InitImgState(this,OnInitTweensCompleted, cansnapot);
            }
        }

        #region 初始化
        /// <summary>
        /// False while images load or the style re-initialises. Only OnInitTweensCompletedFunc sets
        /// it back to true.
        /// </summary>
        [Regardless]
        public bool canTouch = false;

        GameObject CreateModel(IItemDataPhotoWall data, GameObject parentobj)
        {

            canTouch = false;
            OnInitTweensCompleted += OnInitTweensCompletedFunc;
            // The `as` cast leaves Data null unless data is an ItemDataPhotoWall, and Root.name
            // below reads Data.Id.
            base.Data = data as ItemDataPhotoWall;
            itemDataPhotoWall = data;

            // The style must exist before the images load, because the last load callback passes
            // the wall to it.
            currentPWAnimStyle = PWAnimCommon.Instance.GetPhotoWallAnimStyle(itemDataPhotoWall.ShowType);//创建照片墙播放方式
            string abPath = ImageCompInitialize.Instance.abPath;
            // Each call reopens the bundle, and the prefab path must match an asset name inside
            // it.
            GameObject photowallobj = LoadAB.GetPrefabFromAB(abPath, "Assets/Resources/Prefab/PhotoWall/ItemPhotoWall.prefab");
            Root = GameObject.Instantiate(photowallobj);
            Root.name = "PhotoWall" + Data.Id;

            // One AutoPlayManager is made per wall, as a child of Root, and it is reused if one is
            // already assigned.
            if (autoPlayManager == null)
            {
                GameObject autoPlayMamager = new GameObject("AutoPlayManager");
                autoPlayManager = autoPlayMamager.AddComponent<AutoPlayManager>();
                autoPlayMamager.transform.SetParent(Root.transform);
            }
            TransRect = Root.transform.GetComponent<RectTransform>();
            bordler = Root.transform.GetComponent<BoxCollider>();
            // The wall always starts at 1000 x 500, and the collider matches that size with depth
            // 1 about the centre.
            TransRect.sizeDelta = new Vector2(1000, 500);
            bordler.size = new Vector3(1000, 500, 1);
            bordler.center = Vector3.zero;
            TransRect.anchoredPosition3D = data.LocalPosition;
            TransRect.transform.localScale = data.LocalScale;
            // This sets a world rotation, but SetToParent below overwrites position, rotation and
            // scale as local values after parenting.
            TransRect.transform.rotation = Quaternion.Euler(data.LocalRotation);

            if (Root != null)
            {
                Root.transform.tag = ImageCompInitialize.Instance.photoWallTagName;
                // "content" is the parent of every image item created in OnLoadImageComplete.
                _trs = Root.transform.FindChild("content");
                ImageCompInitialize.SetLayer(_trs.gameObject, LayerID.LayerPhotoWallItem, ImageCompInitialize.Instance.photoWallTagName, true);
                _imageItemList.Clear();
                canTouch = false;
                // The whole path list is loaded as one batch with start index 0, giving one
                // OnLoadImageComplete call per image.
                ImageLoader.AddImage(data.ImgPathList, _taskId, false, null, OnLoadImageComplete, 0);
                // _transform must be set before SetToParent, which reads it.
                _transform = Root.transform;
                SetToParent(parentobj);
            }
            return _transform.gameObject;
        }

        #region 设置父物体
        /// <summary>
        /// Reparents with worldPositionStays false and then reapplies the saved local pose. With a
        /// null parent, the pose is still applied in place.
        /// </summary>
        public GameObject SetToParent(GameObject parentGameObj)
        {
            if (parentGameObj != null && _transform != null)
            {
                _transform.SetParent(parentGameObj.transform, false);
            }
            if (itemDataPhotoWall != null)
            {
                _transform.localPosition = itemDataPhotoWall.LocalPosition;
                _transform.localRotation = Quaternion.Euler(itemDataPhotoWall.LocalRotation);
                _transform.localScale = itemDataPhotoWall.LocalScale;
            }
            return _transform.gameObject;
        }
        #endregion
        #endregion

        #region 照片墙图片事件

        [HideInInspector]
        public AutoPlayManager autoPlayManager;//自动播放管理器
        /// <summary>
        /// 按下
        /// </summary>
        public void ItemOnpressClick(int index)
        {
            // index is the ItemID the item sent, which is its list position after the last
            // ReshImgListState.
            if (currentPWAnimStyle != null)
            {
                currentPWAnimStyle.ItemOnpressClick(this, index);
            }
        }
        /// <summary>
        /// 单击图片
        /// </summary>
        public void ItemOnPointerClick(int index)
        {
            if (currentPWAnimStyle != null)
            {
                currentPWAnimStyle.ItemOnPointerClick(this, index);
            }
        }
        /// <summary>
        /// 鼠标移入
        /// </summary>
        public void ItemOnPointerEnter(int index)
        {
            if (currentPWAnimStyle != null)
            {
                currentPWAnimStyle.ItemOnPointerEnter(this, index);
            }
        }
        /// <summary>
        /// 鼠标移出
        /// </summary>
        public void ItemOnPointerExit(int index)
        {
            if (currentPWAnimStyle != null)
            {
                currentPWAnimStyle.ItemOnPointerExit(this, index);
            }
        }
        #endregion

        #region 插入一组图片

        /// <summary>
        /// Paths are inserted into the data before loading, so the callback can read
        /// ImgPathList[startid + n]. For example, inserting two paths at 3 into a five-path list
        /// moves the old paths 3 and 4 to 5 and 6. The new items then land at 3 and 4.
        /// </summary>
        public void InsertImage(int startid, List<string> AddImgPathList)
        {
            canTouch = false;
            itemDataPhotoWall.ImgPathList.InsertRange(startid, AddImgPathList);
            ImageLoader.AddImage(AddImgPathList, _taskId, false, null, OnLoadImageComplete,startid);
        }

        #region 加载图片完成回调
        /// <summary>
        /// 加载图片完成回调
        /// </summary>
        /// <param name="tex2D">成功加载到的图片</param>

        public void OnLoadImageComplete(int curTexIndex, int ListCount, Texture2D tex2D, int index)
        {
            Texture2D tex = tex2D;
            // A failed load shows errorTex instead, so the wall keeps one item per path.
            if (tex == null)
            {
                tex = _errorTex;
            }
            string abPath = ImageCompInitialize.Instance.abPath;
            GameObject photowallImagobj = LoadAB.GetPrefabFromAB(abPath, "Assets/Resources/Prefab/PhotoWall/PhotoWallRawImage.prefab");
            GameObject photoWallImage = GameObject.Instantiate(photowallImagobj);
            if (photoWallImage != null)
            {
                photoWallImage.transform.SetParent(_trs, false);
                PhotoWallImageItem item = photoWallImage.GetComponent<PhotoWallImageItem>();
                if (item == null)
                {
                    // The tag is set only when the component had to be added here.
                    item = photoWallImage.AddComponent<PhotoWallImageItem>();
                    item.transform.tag = ImageCompInitialize.Instance.photoWallTagName;
                }
                item.itemImg.texture = tex;
                // The same position indexes both lists. This keeps them aligned when callbacks
                // arrive in batch order, 0, 1, 2 and so on.
                item.SetItemData(index + curTexIndex, itemDataPhotoWall.ImgPathList[index + curTexIndex]);
                item.currentPhotoWallComp = this;
                _imageItemList.Insert(index + curTexIndex, item);
            }

            // Only the callback whose batch position is ListCount - 1 refreshes the layout and
            // raises EventOnPhotoWallFinish.
            if (curTexIndex == ListCount - 1)//判断是否为最后一张图片
            {
                ReshImgListState(true);
                OnFinish();
            }
        }

        /// <summary>
        /// Runs when the style reports its setup is done. It re-enables touch and raises
        /// EventOnLoadAllImageComplete.
        /// </summary>
        void OnInitTweensCompletedFunc()
        {
           canTouch=true;
            if(EventOnLoadAllImageComplete!=null)
            {
                PhotoWallEventArgs evt = new PhotoWallEventArgs();
                evt.PhotoWall = this;
                EventOnLoadAllImageComplete(this, evt);
            }
        }
        #endregion
        #endregion

        #region 添加一张图片至照片墙

        /// <summary>
        /// Raised right after ReshImgListState at the end of a load batch.
        /// </summary>
        void OnFinish()
        {
            if (EventOnPhotoWallFinish != null)
            {
                PhotoWallEventArgs evt = new PhotoWallEventArgs();
                evt.PhotoWall = this;
                EventOnPhotoWallFinish(this, evt);
            }

        }
        public void AddImageList(List<string> imageList)
        {
            // Appends by inserting at the current path count.
            InsertImage(itemDataPhotoWall.ImgPathList.Count, imageList);
        }
        #endregion

        #region 删除一张图片
        public void DeleteItemByID(int id)
        {
            canTouch = false;
            // The same index is removed from both lists to keep them aligned, and ReshImgListState
            // then renumbers the items that follow.
            GameObject.Destroy(_imageItemList[id].transform.gameObject);
            _imageItemList.RemoveAt(id);
            itemDataPhotoWall.ImgPathList.RemoveAt(id);
            ReshImgListState(true);
        }

        /// <summary>
        /// 删除图片list
        /// </summary>
        public void DeleteItemList(List<int> deletlist)
        {
            canTouch = false;
            List<PhotoWallImageItem> delimagelist = new List<PhotoWallImageItem>();
            // All targets are gathered before any removal, because removing shifts indices. For
            // example, deleting [1, 3] from five items picks the original 1 and 3. Removing 1
            // first would put the old 3 at position 2.
            for (int i = 0; i < deletlist.Count; i++)
            {
                delimagelist.Add(_imageItemList[deletlist[i]]);
            }
            for (int j = 0; j < delimagelist.Count; j++)
            {
                PhotoWallImageItem item = delimagelist[j];
                _imageItemList.Remove(item);
                // The path is removed by value, so the first equal string in ImgPathList goes.
                itemDataPhotoWall.ImgPathList.Remove(item.ImagePath);
                GameObject.Destroy(item.transform.gameObject);
            }

            ReshImgListState(true);
        }
        #endregion

        #region 排序
        /// <summary>
        /// 排序改变结束
        /// </summary>
        public void OnOrderChangeEnd(List<int> orderListx)
        {

            List<PhotoWallImageItem> _newimageItemList = new List<PhotoWallImageItem>();
            List<string> _newimageList = new List<string>();
            List<string> _newresList = new List<string>();
            // The `as` cast means the data must be an ItemDataPhotoWall, since ResFiles is read
            // through photodata.
            ItemDataPhotoWall photodata = itemDataPhotoWall as ItemDataPhotoWall;
            // orderListx[i] is the old index of the item that moves to position i. For example,
            // [2, 0, 1] gives the order old2, old0, old1. The item, path and resource lists are
            // rebuilt together.
            for (int i = 0; i < orderListx.Count; i++)
            {
                _newimageItemList.Add(_imageItemList[orderListx[i]]);
                _newimageList.Add(itemDataPhotoWall.ImgPathList[orderListx[i]]);
                _newresList.Add(photodata.ResFiles[orderListx[i]]);
            }
            photodata.ResFiles = _newresList;
            itemDataPhotoWall.ImgPathList = _newimageList;
            _imageItemList = _newimageItemList;

            ReshImgListState(true);
        }
        #endregion


        #region 外部调用

        #region 设置图片墙显示方式

        /// <summary>
        /// 设置图片墙显示方式
        /// </summary>
        
        public void SwitchShowType(PhotoWallShowType type)
        {
            // Choosing the current type again does nothing, so no re-initialisation happens.
            if (type == itemDataPhotoWall.ShowType)
                return;
            canTouch = false;
            itemDataPhotoWall.ShowType = type;
            if (currentPWAnimStyle != null)
            {
                // The old style is torn down before the new one takes over the same items.
                currentPWAnimStyle.Destroy(this);
            }
            currentPWAnimStyle = PWAnimCommon.Instance.GetPhotoWallAnimStyle(itemDataPhotoWall.ShowType);
            ReshImgListState(true);
        }
        #endregion

        #region 设置显示图片大小样式

        /// <summary>
        /// 设置图片区域
        /// </summary>
        public void SetAllImageSize(ItemImageShowType type)
        {
            for (int i = 0; i < _imageItemList.Count; i++)
            {
                RectTransform rt = _imageItemList[i].transform.GetComponent<RectTransform>();
                Texture2D tex = _imageItemList[i].transform.GetComponent<RawImage>().texture as Texture2D;
            }
            // Only the chosen type is stored here, and the wall collider is then refitted to the
            // bounds of the root and its children.
            itemDataPhotoWall.ImageShowType = type;
            _transform.SetBoxCollider();
        }
        #endregion

        #region 设置播放模式

        /// <summary>
        /// 设置播放模式
        /// </summary>
        public void SetPhotoWallPlayMode(PhotoWallPlayMode type)
        {
            if (itemDataPhotoWall.PlayMode == type)
                return;
            // Only changes are applied. Auto play stops before the style re-initialises for the
            // new mode.
            itemDataPhotoWall.PlayMode = type;
            if (currentPWAnimStyle != null)
            {
                currentPWAnimStyle.StopAutoPlay(this);
                currentPWAnimStyle.InitImgState(this,OnInitTweensCompleted);
            }
        }
        #endregion

        #region 设置交互组件开关
        /// <summary>
        /// The collider on the wall root, set to 1000 x 500 in CreateModel.
        /// </summary>
        [HideInInspector]
        public BoxCollider bordler;//照片墙边框区域
        /// <summary>
        ///  设置交互组件开关
        /// </summary>
        public void SetItemPhotoWallColliderActive(bool isActive)
        {
            // Does nothing when the wall has no collider.
            if (bordler != null)
            {
                if (bordler != null)
                {
                    bordler.enabled = isActive;
                }
            }
        }
        #endregion

        /// <summary>
        /// 回滚
        /// </summary>
        public void Revert()
        {
            canTouch = false;
            // Re-initialises item states from the current lists without changing them.
            ReshImgListState(true);
        }
        #endregion

        #region 创建基类

        public EventHandler<PhotoWallEventArgs> EventOnPhotoWallFinish;

        public EventHandler<PhotoWallEventArgs> EventOnLoadAllImageComplete;

        [Regardless]
        private Transform _transform;

        [Regardless]
        public RectTransform TransRect;
        /// <summary>
        /// Builds the wall only while Root is null, so later calls do nothing, not even the
        /// callback. itemDataPhotoWall must be set beforehand.
        /// </summary>
        public override void Create(GameObject parent, Action callback)
        {
            if (Root == null)
            {
                CreateModel(itemDataPhotoWall, parent);
                base.Create(parent, callback);
                if (callback != null)
                {
                    callback();
                }
            }
        }

        /// <summary>
        /// Copies the current local position, Euler rotation and scale back into the data after the
        /// base sync.
        /// </summary>
        public override void SyncData()
        {
            base.SyncData();
            if (_transform != null)
            {
                itemDataPhotoWall.LocalPosition = _transform.localPosition;
                itemDataPhotoWall.LocalRotation = _transform.localEulerAngles;
                itemDataPhotoWall.LocalScale = _transform.localScale;
            }

        }

        public override void Destroy()
        {

            base.Destroy();
        }

        #endregion

    }

    public class PhotoWallEventArgs : EventArgs
    {
        #region 属性
        /// <summary>
        /// 所操作的 照片墙对象
        /// </summary>
        private PhotoWallComp photoWall = null;
        /// <summary>
        /// 所操作的 照片墙对象
        /// </summary>
        public PhotoWallComp PhotoWall
        {
            get { return photoWall; }
            // The setter is internal, so only this assembly fills in the wall.
            internal set { photoWall = value; }
        }
        #endregion
    }
}
