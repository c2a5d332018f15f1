/*
 * Drives the word-cloud animation of the item on this GameObject. Entering play state, showing the
 * item, creating it on the current page or ending a switch to its page start an Auto cloud.
 * Leaving play state, hiding, an edit-time page switch or a window change stop it, and the tail
 * page pauses and resumes it. In play state a left click on the object plays a Click cloud. The
 * item is looked up from FileManager on every call.
 */
using Common;
using PriviZo.InputEvent;
using PriviZo.WordCloud;
using GalroRo;
using SylaTec;
using UnityEngine;

namespace EltaTix {
    [RequireComponent(typeof(BoxCollider))]
    public class WordCloudPlayControl : MonoBehaviour,
        IShowItemHandler, IEventInterfaces, IHideItemHandler, IStartSwitchPageHandler, IEndSwitchPageHandler, IEnterPlayStateHandler, ICreatedHandler, ISwitchTailPageHandler, ILeaveTailPageHandler {

        #region Member Variables
        /// <summary>
        /// Taken from the left-button Up event in play state; a click plays only when its position
        /// equals this exactly.
        /// </summary>
        private Vector2 _mouseDownPosition;
        #endregion

        #region Mono Functions
        /// <summary>
        /// Held from Awake to OnDestroy, so these events still arrive while the object is disabled;
        /// OnSwitchPage checks activeInHierarchy itself.
        /// </summary>
        private void Awake() {
            FileManager.Instance.OnSwitchPage += OnSwitchPage;
            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransition;
        }

        private void OnEnable() {
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Up, EMouseKey.Left, OnMouseDownListener);
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Click, EMouseKey.Left, OnMouseClickListener);
            WindowController.Instance.OnWindowStyleChanged += OnWindowStyleChanged;
        }

        private void OnDisable() {
            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Up, EMouseKey.Left, OnMouseDownListener);
            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Click, EMouseKey.Left, OnMouseClickListener);
            WindowController.Instance.OnWindowStyleChanged -= OnWindowStyleChanged;
        }

        private void OnDestroy() {
            FileManager.Instance.OnSwitchPage -= OnSwitchPage;
            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransition;
        }
        #endregion

        #region Interface
        /// <summary>
        /// Outside play state, showing the item does nothing.
        /// </summary>
        public void OnShow(SylaTec.EventDataBase data) {
            if (PPTStateManager.Instance.CurState == SylaTec.FSMStateEnum.Play) {
                AutoPlayAnimation();
            }
        }

        public void OnHide(SylaTec.EventDataBase data) {
            StopPlayAnimation();
        }

        public void OnStartSwitchPage(SwitchPageData data) {
        }

        /// <summary>
        /// Only the cloud on the target page reacts, refreshing its transform before playing; an
        /// item on no page gives index -1.
        /// </summary>
        public void OnEndSwitchPage(SwitchPageData data) {
            if(GetPageIndex() == data.switchToPage) {
                var itemWordCloud = GetItemWordCloud();
                if(itemWordCloud != null) {
                    itemWordCloud.RefreshTransfrom();
                }
                AutoPlayAnimation();
            }
        }

        public void OnEnterPlayState(SylaTec.EventDataBase data) {
            AutoPlayAnimation();
        }

        public void OnSwitchTailPage(SylaTec.EventDataBase data) {
            PausePlayAnimation();
        }

        /// <summary>
        /// Resumes what OnSwitchTailPage paused.
        /// </summary>
        public void OnLevelTailPage(SylaTec.EventDataBase data) {
            ResumePlayAnimation();
        }

        /// <summary>
        /// Only a cloud created on the current page starts playing.
        /// </summary>
        public void OnCreated(SylaTec.EventDataBase data) {
            if (GetPageIndex() == FileManager.Instance.CurrentFile.CurrentPageIndex) {
                AutoPlayAnimation();
            }
        }
        #endregion

        #region Event
        /// <summary>
        /// Any state other than Play stops the cloud.
        /// </summary>
        private void OnStateTransition(object sender, StateTransitionEventArgs e) {
            if (e.CurState == SylaTec.FSMStateEnum.Play) {
                AutoPlayAnimation();
            } else {
                StopPlayAnimation();
            }
        }

        /// <summary>
        /// Plays only in play state, on this object, at the stored position, for a Click cloud, and
        /// when the sphere has no WordCloudSphereMouse or its isMouseEnterText is false.
        /// </summary>
        private void OnMouseClickListener(MouseManager.ResonseInfo eventinfo) {
            if (PPTStateManager.Instance.CurState == SylaTec.FSMStateEnum.Play) {
                if (eventinfo.objTarget == this.gameObject && _mouseDownPosition == eventinfo.curPostion) {
                    ItemWordCloud itemWordCloud = GetItemWordCloud();
                    if (itemWordCloud!=null&&itemWordCloud.ItemData.PlayType == WordCloudPlayType.Click) {
                        var mouse = itemWordCloud.Root.GetComponent<WordCloudSphereMouse>();
                        if (mouse == null || !mouse.isMouseEnterText) {
                            itemWordCloud.Play();
                        }
                    }
                }
            }
        }

        private void OnMouseDownListener(MouseManager.ResonseInfo eventinfo) {
            if (PPTStateManager.Instance.CurState == SylaTec.FSMStateEnum.Play) {
                _mouseDownPosition = eventinfo.curPostion;
            }
        }

        /// <summary>
        /// Play-state switches are left to OnEndSwitchPage; only edit-time switches stop a visible
        /// cloud.
        /// </summary>
        private void OnSwitchPage(object sender, GalroRo.PageSwitchEventArgs e) {
            if (PPTStateManager.Instance.CurState == SylaTec.FSMStateEnum.Edit && gameObject.activeInHierarchy) {
                StopPlayAnimation();
            }
        }
        /// <summary>
        /// In play mode a window change leaves the cloud running.
        /// </summary>
        private void OnWindowStyleChanged(object sender, WindowStyleEventArgs e) {
            if (PPTStateManager.Instance.CurState == SylaTec.FSMStateEnum.Edit) {
                StopPlayAnimation();
            }
        }
        #endregion

        #region Helper
        /// <summary>
        /// Only Auto clouds play on their own; Click clouds wait for a click.
        /// </summary>
        private void AutoPlayAnimation() {
            // An inactive object never starts; StopPlayAnimation has no such check.
            if (gameObject.activeInHierarchy) {
                ItemWordCloud itemWordCloud = GetItemWordCloud();
                if (itemWordCloud!=null && itemWordCloud.ItemData.PlayType == WordCloudPlayType.Auto) {
                    itemWordCloud.Play();
                }
            }
        }

        private void StopPlayAnimation() {
            ItemWordCloud itemWordCloud = GetItemWordCloud();
            if (itemWordCloud != null) {
                itemWordCloud.Stop();
            }
        }

        private void PausePlayAnimation() {
            ItemWordCloud itemWordCloud = GetItemWordCloud();
            if(itemWordCloud != null) {
                itemWordCloud.Pause();
            }
        }

        private void ResumePlayAnimation() {
            ItemWordCloud itemWordCloud = GetItemWordCloud();
            if (itemWordCloud != null) {
                itemWordCloud.Resume();
            }
        }

        private ItemWordCloud GetItemWordCloud() {
            return FileManager.Instance.GetItem(gameObject) as ItemWordCloud;
        }

        /// <summary>
        /// Index of the item's page within the current file, or -1 when the item is on no page.
        /// </summary>
        private int GetPageIndex() {
            var page = FileManager.Instance.GetPage(GetItemWordCloud());
            if(page == null) {
                return -1;
            }

            return FileManager.Instance.GetPageIndex(FileManager.Instance.CurrentFile, page);
        }
        #endregion
    }
}
