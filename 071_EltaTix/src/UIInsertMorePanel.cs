/*
 * A popup panel that gathers insert buttons the toolbar hides at narrow resolutions and shows them
 * in a grid. On enable, it registers as modal, listens for the answer event and dispatches a
 * request for the hidden items. The answer supplies the container list and, on first use, the
 * buttons' original parent. OnResolutionChanged then sends shown buttons back to that parent,
 * moves hidden ones into the panel and sizes the panel by rows of three. On disable, moved buttons
 * are put back at their original sibling index and deactivated.
 */
using System;
using System.Collections.Generic;
using EltaTix.UI;
using EltaTix.UI.ScreenAdapt;
using SylaTec;
using UnityEngine;
using UnityEngine.UI;
using static EltaTix.UI.ScreenAdapt.HoriAdaptShortcutInsert;
using EventBus = ND3DPPTEventBus.EventBus;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlginsertmore.ab")]
    public class UIInsertMorePanel : DlgModelBase, IModal
    {
        private List<GameObjectContainer> _templateItemsList;
        private GameObject _insertTemplateContent;
        private float _defaultHeight;
        
        private Transform _oriTransform;
        private List<GameObjectContainer> _list;

        protected override void OnEnter()
        {
            base.OnEnter();
            Init();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            RegisterModal();
            EventBus.Instance.AddListener<GetAdaptItemEvent>(GetAdaptItemEvent.AnswerHideItem, OnGetAnswer);
            EventBus.Instance.DispatchEvent(new GetAdaptItemEvent(GetAdaptItemEvent.RequestHideItem));
            UIResolutionViewer.Instance.OnResolutionChanged += OnResolutionChanged;
        }

        protected override void OnDisable()
        {
            UnregisterModal();
            EventBus.Instance.RemoveListener<GetAdaptItemEvent>(GetAdaptItemEvent.AnswerHideItem, OnGetAnswer);
            UIResolutionViewer.Instance.OnResolutionChanged -= OnResolutionChanged;
            Return();
        }

        public void Return()
        {
            // Returns early if no answer has arrived yet or the original parent is inactive; any
            // moved buttons then stay in the panel.
            if (_oriTransform == null || !_oriTransform.gameObject.activeInHierarchy)
                return;
            for (int i = 0; i < _templateItemsList.Count; i++)
            {
                var g = _templateItemsList[i];
                //放置到原来父物体
                var index = _list.IndexOf(g);
                _templateItemsList[i].gameObject.transform.SetParent(_oriTransform);
                _templateItemsList[i].gameObject.transform.SetSiblingIndex(index);
                // Returned buttons are deactivated because they are the ones the toolbar hides.
                _templateItemsList[i].gameObject.SetActive(false);

            }
            _templateItemsList.Clear();
        }

        private void OnResolutionChanged(object sender, ResolutionArgs e)
        {
            // The panel's list is rebuilt from scratch on every call.
            _templateItemsList.Clear();
            var hiddenCount = 0;
            //倒序，优先排在后面的
            for (var i = _list.Count - 1; i >= 0; i--)
            {
                var g = _list[i];
                if (g.state == GameObjectContainer.ObjState.Show)
                {
                    g.gameObject.transform.SetParent(_oriTransform);
                    g.gameObject.transform.SetAsFirstSibling();
                }
                if (g.state == GameObjectContainer.ObjState.Hide)
                {
                    hiddenCount++;
                    g.gameObject.SetActive(true);
                    g.gameObject.transform.SetParent(_insertTemplateContent.transform);
                    g.gameObject.transform.SetAsFirstSibling();
                    _templateItemsList.Insert(0,g);
                }
            }
            //3排
            var line = (int)Math.Ceiling(hiddenCount / 3.0);
            var size = (_insertTemplateContent.transform as RectTransform).sizeDelta;
            size.y = _defaultHeight* line; 
            (_insertTemplateContent.transform as RectTransform).sizeDelta = size;

        }

        private void OnGetAnswer(GetAdaptItemEvent e)
        {
            if (e.GameObjects == null|| _insertTemplateContent == null)
                return;
            _list = e.GameObjects;
            if (_oriTransform == null)
            {
                // Only the first answer sets the original parent; later answers keep it.
                _oriTransform = _list[0].gameObject.transform.parent;
            }
            OnResolutionChanged(null, null);
        }

        public bool Init()
        {
            _templateItemsList = new List<GameObjectContainer>();
            _insertTemplateContent = transform.Find("Panel").gameObject;
            // The panel's height as authored is taken as the height of one row.
            _defaultHeight = (_insertTemplateContent.transform as RectTransform).sizeDelta.y;
            IsAutoClose = true;
            return true;
        }

        public void SetPosByRect(RectTransform rect)
        {
            Vector3[] corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            // Corners 0 and 3 are the bottom-left and bottom-right of the anchor rect. Their
            // midpoint centres the panel; for example, x of 100 and 300 with a panel width of 120
            // give x = 140.
            Vector3 p = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, corners[0]);
            Vector3 p3 = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, corners[3]);
            Vector3 total = p + p3;

            total /= 2;
            total.x = Mathf.RoundToInt(total.x - (transform as RectTransform).sizeDelta.x / 2.0f);
            // The vertical position is the negative height of the parent rect, not derived from
            // the anchor rect.
            total.y = -(transform.parent as RectTransform).rect.height;

            (transform as RectTransform).anchoredPosition = total;
        }

        /// <summary>
        /// Builds a transparent full-screen button on the main canvas, at the sibling index the
        /// panel has in its own parent. Clicking it deactivates the panel.
        /// </summary>
        private GameObject CreateBlocker()
        {
            var blocker = new GameObject("Blocker");

            var blockerRect = blocker.AddComponent<RectTransform>();
            var mainUI = GameObject.FindWithTag("MainCanvas").transform;
            blockerRect.SetParent(mainUI, false);
            blockerRect.anchorMin = Vector3.zero;
            blockerRect.anchorMax = Vector3.one;
            blockerRect.sizeDelta = Vector2.zero;

            blocker.transform.SetSiblingIndex(transform.GetSiblingIndex());

            var image = blocker.AddComponent<Image>();
            image.color = Color.clear;

            var bt = blocker.AddComponent<Button>();
            bt.onClick.AddListener(() =>
            {
                gameObject.SetActive(false);
            });

            return blocker;
        }

        public void RegisterModal()
        {
            ModalProxy.Instance.RegisterModal(this);
        }

        public void UnregisterModal()
        {
            ModalProxy.Instance.UnregisterModal(this);
        }

        protected override void SetLanguage()
        {
            base.SetLanguage();
        }
        public void CloseSelf()
        {
            UIManager.Instance.Close(this);
        }
    }
}
