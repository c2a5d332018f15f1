/*
 * Keeps ResetItemManager's per-state snapshots in step with the document by listening to item
 * creation, item modification, state transitions and image-cut events. New items get an Edit
 * snapshot at once, and a Play snapshot as well if they are created during play. Entering play
 * copies fresh snapshots of every Edit item into Play. Image edits and cuts update the
 * image-specific positions one frame later through coroutine tasks. Init must run before any of
 * this, and Release removes exactly the handlers Init added.
 */
using Autofac;
using PriviZo.DataProvider.BaseData;
using PriviZo.Form;
using PriviZo.PPTPage;
using PriviZo.FlyingText3D.ItemText;
using PriviZo.WordCloud;
using GalroRo;
using ND3DPPTCommon;
using SylaTec;
using System.Collections;
using System.Collections.Generic;
using _3DPPT_IMAGE;
using UnityEngine;

namespace EltaTix
{
    class ResetItemHelper
    {
        static ResetItemHelper _instance = null;
        static object _locker = new object();
        public static ResetItemHelper Instance
        {
            get
            {
                if (_instance == null )
                {
                    lock (_locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new ResetItemHelper();
                        }
                    }          
                }
                return _instance;
            }
        }

        private ResetItemHelper()
        { }

        ~ResetItemHelper()
        { }

        public void Init()
        {
            FileManager.Instance.OnItemCreated += Instance_OnItemCreated;
            FileManager.Instance.OnItemModify += Instance_OnItemModify;
            PPTStateManager.Instance.OnStateTransitionChanged += Instance_OnStateTransitionChanged;

            //图片剪裁
            DependencyInjection.Container.Resolve<ImageCutEditController>().OnImageCutCompleted += ResetItemOriginInfoByImageCut;
            DependencyInjection.Container.Resolve<ImageCutEditController>().OnImageCutUndo += ResetItemOriginInfoByImageCut;
        }

        public void Release()
        {
            FileManager.Instance.OnItemCreated -= Instance_OnItemCreated;
            FileManager.Instance.OnItemModify -= Instance_OnItemModify;
            PPTStateManager.Instance.OnStateTransitionChanged -= Instance_OnStateTransitionChanged;

            //图片剪裁
            DependencyInjection.Container.Resolve<ImageCutEditController>().OnImageCutCompleted -= ResetItemOriginInfoByImageCut;
            DependencyInjection.Container.Resolve<ImageCutEditController>().OnImageCutUndo -= ResetItemOriginInfoByImageCut;
        }

        void Instance_OnItemCreated(object sender, ItemCreatedEventArgs e)
        {
            if (e.Items != null && e.Items.Count > 0)
            {
                foreach (var item in e.Items)
                {
                    if (item == null) continue;

                    // An item that already has an Edit snapshot is skipped, so a repeated creation
                    // event never replaces its original state.
                    if (ResetItemManager.Instance.GetResetItemInfo(FSMStateEnum.Edit, item) == null)
                    {
                        ResetItemInfo info = CreateNewInfoByItem(item);
                        ResetItemManager.Instance.AddInfos(FSMStateEnum.Edit, info);

                        //更新结束状态数据，因为这是新创建的对象，并且没有修改过
                        if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
                        {
                            // The same info object is registered for both Edit and Play, so both
                            // states share one snapshot of this item.
                            ResetItemManager.Instance.AddInfos(FSMStateEnum.Play, info);
                        }
                    }
                }
            }
        }

        void Instance_OnItemModify(object sender, ItemModifyEventArgs e)
        {
            if (e != null && e.Items != null && e.Items.Count > 0)
            {
                foreach (var item in e.Items)
                {
                    //获取最新的位置信息
                    ND3DPPTCommon.Task.CreateTask(GetLastModifyPosition(item), true);
                }

                // This refresh runs right away, before the queued coroutines have yielded their
                // frame and updated LastModifyPosition.
                ResetItemManager.Instance.RefreshCanResetItemState(PPTStateManager.Instance.CurState, e.Items);
            }
        }

        IEnumerator GetLastModifyPosition(BaseInstance item)
        {
            // Waiting one frame lets the modification settle before the cut-origin position is
            // read.
            yield return null;
            ResetItemInfo Info = ResetItemManager.Instance.GetResetItemInfo(PPTStateManager.Instance.CurState, item);
            if(Info != null)
            {
                // Only image snapshots track LastModifyPosition. Other info types are looked up
                // but left alone.
                if (Info is ResetImageItemInfo)
                {
                    (Info as ResetImageItemInfo).LastModifyPosition = Autofac.DependencyInjection.Container.Resolve<ImageCutEditController>().GetCutImageOriLocalPos(Info.Item as ItemImageComp);
                }
            }
        }

        void Instance_OnStateTransitionChanged(object sender, StateTransitionEventArgs e)
        {
            // Only the Edit→Play transition is handled. Play snapshots are rebuilt from each
            // item's current transform, not copied from the Edit snapshot.
            if (e.PreState == FSMStateEnum.Edit && e.CurState == FSMStateEnum.Play)
            {
                List<ResetItemInfo> infos = ResetItemManager.Instance.GetAllEditInfos();
                if (infos != null && infos.Count > 0)
                {
                    foreach (var info in infos)
                    {
                        ResetItemInfo pInfo = null;
                        if (info.Item != null)
                            pInfo = CreateNewInfoByItem(info.Item);

                        // Items whose Root is null produce no snapshot and are left out of Play.
                        if (pInfo != null)
                            ResetItemManager.Instance.AddInfos(FSMStateEnum.Play, pInfo);
                    }
                }
            }
        }

        public void ResetItemOriginInfoByImageCut(BaseInstance item, bool isOriginImage)
        {
            if( item != null )
            {
                ND3DPPTCommon.Task.CreateTask(ComputeOriginInfoByImageCut(item, isOriginImage), true);
            }
        }

        IEnumerator ComputeOriginInfoByImageCut(BaseInstance item, bool isOriginImage)
        {
            yield return null;
            //当在进入播放状态时，原有的教育资源已经被释放，这时候pptState == FSMStateEnum.Play
            switch (PPTStateManager.Instance.CurState)
            {
                case FSMStateEnum.Edit:
                    ResetItemInfo Info = ResetItemManager.Instance.GetResetItemInfo(FSMStateEnum.Edit, item);   //剪裁时进入播放状态直接提交的信息，之前Info成为null了
                    if (Info != null && Info is ResetImageItemInfo)
                    {
                        ResetImageItemInfo ImageInfo = Info as ResetImageItemInfo;
                        // The stored size always follows the post-cut sizeDelta, while the origin
                        // position moves only in the two cases below.
                        Info.Size = (item.Root.transform as RectTransform).sizeDelta;
                        // The origin moves by how far the item is from its last edit. For example,
                        // with BeforeCut (10,0,0), LastModify (10,0,0) and a current position of
                        // (10.5,0,0), the distance 0.5 is above 0.3, so the origin becomes
                        // (10.5,0,0). At 0.3 or less, the origin moves only when isOriginImage is
                        // true.
                        if ((item.Root.transform.localPosition - ImageInfo.LastModifyPosition).magnitude > 0.3f)
                        {
                            //如果最后一次编辑的位置发生了改变，那么将该位置记录为剪裁前的图片的位置
                            ImageInfo.OriginLocalPosition = ImageInfo.BeforeCutOriginLocalPOsition + item.Root.transform.localPosition - ImageInfo.LastModifyPosition;
                        }
                        else if (isOriginImage)
                        {
                            ImageInfo.OriginLocalPosition = ImageInfo.BeforeCutOriginLocalPOsition + item.Root.transform.localPosition - ImageInfo.LastModifyPosition;
                        }
                        Debug.Log(ImageInfo.BeforeCutOriginLocalPOsition + "|" + ImageInfo.OriginLocalPosition + " | " + item.Root.transform.localPosition + " | " + ImageInfo.LastModifyPosition);
                    }
                    break;
                case FSMStateEnum.Play:
                    break;
            }

            // Runs whatever the state is, so the Edit reset state is refreshed even when the
            // switch above did nothing.
            ResetItemManager.Instance.RefreshCanResetItemState(FSMStateEnum.Edit, new List<BaseInstance>() { item });
        }

        /// <summary>
        /// Returns null when Root is null. Otherwise it picks the snapshot type by the item's
        /// runtime type, in order. A form item that is not a real item falls through to the image,
        /// word-cloud and base checks. ResetInfo captures the item's current state as the origin.
        /// </summary>
        private ResetItemInfo CreateNewInfoByItem(BaseInstance item)
        {
            if (item.Root == null)
                return null;

            ResetItemInfo info = null;
            //样式需要反回当前编辑的样式作为参考
            if (item is ItemText)
            {
                info = new ResetTextItemInfo();
            }
            else if (item is ItemFormComp && (item as ItemFormComp).itemDataForm.IsRealItem)
            {
                info = new ResetFormItemInfo();
            }
            else if (item is ItemImageComp)
            {
                info = new ResetImageItemInfo();
            }
            else if (item is ItemWordCloud)
            {
                info = new ResetWordCloudItemInfo();
            }
            else
            {
                info = new ResetItemInfo();
            }
            info.Item = item;
            info.ResetInfo();
            return info;
        }
    }
}
