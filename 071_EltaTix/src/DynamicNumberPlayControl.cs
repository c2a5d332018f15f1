/*
 * Runs playback of a dynamic number item placed on a slide. It finds its ItemDynamicNumber lazily
 * from its own game object. Page events (show, hide, create, entering play, page switch, tail
 * page) and left mouse down/click pairs in play mode start, stop, pause or resume the animation.
 * Every Play subscribes OnPlayOver, which removes itself and then applies the item's end action:
 * next page, hide, stay, or go back to the start text. Leaving play state stops the animation and
 * restores the start text and visibility.
 */
using Autofac;
using ND3DPPTCommon;
using GalroRo;
using EltaTix.UI;
using SylaTec;
using PriviZo.DataProvider.BaseData;
using PriviZo.DynamicNumber;
using PriviZo.InputEvent;
using PriviZo.PPTPage;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static PriviZo.InputEvent.MouseManager;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;
using AnimationState = PriviZo.DynamicNumber.AnimationState;

namespace EltaTix
{
    [RequireComponent(typeof(BoxCollider))]
    public class DynamicNumberPlayControl : MonoBehaviour, IShowItemHandler, IHideItemHandler, IStartSwitchPageHandler, IEndSwitchPageHandler, IEnterPlayStateHandler, ICreatedHandler, ISwitchTailPageHandler, ILeaveTailPageHandler
    {
        /// <summary>
        /// Lazy lookup. If FileManager returns no ItemDynamicNumber, the field stays null and the
        /// lookup runs again on the next access.
        /// </summary>
        private ItemDynamicNumber ItemNumber
        {
            get
            {
                if (_itemNumber == null)
                {
                    _itemNumber = GetItemDynamicNumber();
                }
                return _itemNumber;
            }
        }
        private ItemDynamicNumber _itemNumber = null;
        private Vector2 _mouseDownPosition;

        private void Awake()
        {
            // The state transition handler lives from Awake to OnDestroy. The mouse listeners are
            // only attached while the component is enabled.
            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransition;
        }

        private void OnDestroy()
        {
            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransition;
        }

        private void OnEnable()
        {
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Down, EMouseKey.Left, OnMouseDownListener);
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Click, EMouseKey.Left, OnMouseClickListener);
        }

        private void OnDisable()
        {
            // Disabling only pauses the animation rather than stopping it, and then detaches the
            // mouse listeners.
            PausePlayAnimation();
            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Down, EMouseKey.Left, OnMouseDownListener);
            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Click, EMouseKey.Left, OnMouseClickListener);
        }

        private void OnMouseClickListener(MouseManager.ResonseInfo eventinfo)
        {
            // A click counts only if its position exactly equals the one stored on mouse down, so
            // a press that moves before release does not start playback.
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play && eventinfo.objTarget == gameObject && _mouseDownPosition == eventinfo.curPostion)
            {
                var itemDN = ItemNumber;
                // An item that is already playing is ignored, so a second click neither restarts
                // it nor subscribes OnPlayOver twice.
                if (itemDN != null && itemDN.AniState != AnimationState.Play && itemDN.ItemData.startPlayType == DynamicNumberPlayType.ClickPlay)
                {
                    itemDN.onPlayOver += OnPlayOver;
                    itemDN.Play();
                }
            }
        }

        private void OnMouseDownListener(MouseManager.ResonseInfo eventinfo)
        {
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
            {
                _mouseDownPosition = eventinfo.curPostion;
            }
        }

        #region IShowItemHandler

        public void OnShow(EventDataBase data)
        {
            // Only an item on the page currently shown, and active in the hierarchy, autoplays
            // when shown during play.
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play && gameObject.activeInHierarchy && GetPageIndex() == FileManager.Instance.CurrentFile.CurrentPageIndex)
            {
                AutoPlayAnimation();
            }
        }
        #endregion
        #region IHideItemHandler

        public void OnHide(EventDataBase data)
        {
            StopPlayAnimation();
        }
        #endregion

        #region IStartSwitchPageHandler

        // 播放动画过程中开始跳转页面 将所有效果重置
        public void OnStartSwitchPage(SwitchPageData data)
        {
            // Only the item on the page being left is reset. A hidden item is reactivated and its
            // start text restored, so the page shows its initial state when it is revisited.
            if (GetPageIndex() == data.switchFromPage)
            {
                if (ItemNumber.ItemData.endPlayDo == DynamicNumberPlayOver.Hide)
                {
                    ItemNumber.Root.gameObject.SetActive(true);
                }
                ItemNumber.ShowStartText();
            }
        }
        #endregion


        #region IEndSwitchPageHandler

        public void OnEndSwitchPage(SwitchPageData data)
        {
            // After a switch, only items on the destination page autoplay.
            if (gameObject.activeInHierarchy && GetPageIndex() == data.switchToPage)
            {
                AutoPlayAnimation();
            }
        }
        #endregion

        #region IEnterPlayStateHandler

        public void OnEnterPlayState(EventDataBase data)
        {
            if (this.gameObject.activeInHierarchy)
            {
                AutoPlayAnimation();
            }
        }

        #endregion

        #region ISwitchTailPage

        public void OnSwitchTailPage(EventDataBase data)
        {
            PausePlayAnimation();
        }

        #endregion

        #region ILeaveTailPage

        public void OnLevelTailPage(EventDataBase data)
        {
            ResumePlayAnimation();
        }

        #endregion

        #region ICreateHandler

        public void OnCreated(EventDataBase data)
        {
            if (this.gameObject.activeInHierarchy && GetPageIndex() == FileManager.Instance.CurrentFile.CurrentPageIndex)
            {
                AutoPlayAnimation();
            }
        }

        #endregion
        /// <summary>
        /// PPT状态转换
        /// </summary>
        private void OnStateTransition(object sender, StateTransitionEventArgs e)
        {
            // 退出播放状态时处理
            if (e.PreState == FSMStateEnum.Play && e.CurState != FSMStateEnum.Play)
            {
                // Stopping first removes OnPlayOver, so no end action runs for this play.
                StopPlayAnimation();
                if (e.PreState == FSMStateEnum.Play)
                {
                    // StopEnd keeps the final number on screen; every other end action goes back
                    // to the start text.
                    if (ItemNumber.ItemData.endPlayDo != DynamicNumberPlayOver.StopEnd)
                    {
                        ItemNumber.ShowStartText();
                    }
                    if (ItemNumber.ItemData.endPlayDo == DynamicNumberPlayOver.Hide)
                    {
                        // Items that Hide deactivated at the end of play are shown again for
                        // editing.
                        ItemNumber.Root.gameObject.SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// "播放开始时"在播放页面时自动播放动画
        /// </summary>
        private void AutoPlayAnimation()
        {
            var itemDN = ItemNumber;
            // Only AutoPlay items start here; ClickPlay items wait for OnMouseClickListener.
            if (itemDN != null && itemDN.ItemData.startPlayType == DynamicNumberPlayType.AutoPlay)
            {
                itemDN.onPlayOver += OnPlayOver;
                itemDN.Play();
            }
        }

        /// <summary>
        /// 退出播放页面时停止动画
        /// </summary>
        private void StopPlayAnimation()
        {
            var itemDN = ItemNumber;
            if (itemDN != null)
            {
                // Unsubscribing before Stop means no end action runs for this play afterwards.
                itemDN.onPlayOver -= OnPlayOver;
                itemDN.Stop();
            }
        }

        /// <summary>
        /// 暂停播放动画
        /// </summary>
        private void PausePlayAnimation()
        {
            var itemDN = ItemNumber;
            if (itemDN != null)
            {
                itemDN.Pause();
            }
        }

        /// <summary>
        /// 恢复播放动画
        /// </summary>
        private void ResumePlayAnimation()
        {
            var itemDN = ItemNumber;
            if (itemDN != null)
            {
                itemDN.Resume();
            }
        }

        private void OnPlayOver(ItemDynamicNumber itemDN)
        {
            // A one-shot handler: it is removed first, and every Play call attaches it again.
            itemDN.onPlayOver -= OnPlayOver;
            switch (itemDN.ItemData.endPlayDo)
            {
                case DynamicNumberPlayOver.JumpToNextPage: // 回到下一页
                    PlayControl.Instance.SwitchNextPage();
                    break;
                case DynamicNumberPlayOver.Hide: //消失  
                    itemDN.Root.gameObject.SetActive(false);
                    // A hidden item is taken out of the current selection, and the remaining list
                    // is selected again.
                    var list = DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
                    if (list != null && list.Contains(itemDN))
                    {
                        list.Remove(itemDN);
                        DependencyInjection.Container.Resolve<ItemSelection>().Select(list);
                    }
                    break;
                case DynamicNumberPlayOver.StopEnd: //停留在当前页

                    break;
                case DynamicNumberPlayOver.ReturnStart: //回到开始样式
                    itemDN.ShowStartText();
                    break;
            }
        }

        #region Util
        /// <summary>
        /// 获取当前item的页面index
        /// </summary>
        /// <returns></returns>
        private int GetPageIndex()
        {
            // Returns -1 when no page holds the item; callers compare the result with page
            // indices.
            var page = FileManager.Instance.GetPage(ItemNumber);
            if (page == null)
            {
                return -1;
            }
            return FileManager.Instance.GetPageIndex(FileManager.Instance.CurrentFile, page);
        }

        /// <summary>
        /// 获取当前节点使用动态数字组件
        /// </summary>
        /// <returns></returns>
        private ItemDynamicNumber GetItemDynamicNumber()
        {
            // Null when the item mapped to this game object is not an ItemDynamicNumber.
            return FileManager.Instance.GetItem(this.gameObject) as ItemDynamicNumber;
        }
        #endregion
    }
}
