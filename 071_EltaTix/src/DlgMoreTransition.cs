/*
 * Shows a modal drop-down list of transition groups and passes the chosen group back to the linked
 * effect menu bar. A group gets a row only if its key appears as a tag on at least one current
 * transition. OnEnter looks up the view rects, resolves the transition manager and registers the
 * dialog as modal. The caller then uses InitMenuBar to build the rows and InitRect to place and
 * size the panel. InitRect adds up the heights of rows already built, so InitMenuBar has to run
 * first or the panel height is zero. Picking a row updates the menu bar, clears the highlight on
 * every other row and closes the dialog.
 */
using System.Linq;
using UnityEngine;
using SylaTec;
using LitJson;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgmoretransition.ab", ResName = "DlgMoreTransition.prefab")]
    public sealed class DlgMoreTransition : DlgFocusable, IModal
    {
        public RectTransform _moreView;
        public RectTransform _contentRt;

        public SwitchEffectMenuBar _switchEffectMenu = null;

        /// <summary>
        /// Holds the rows built by the latest InitMenu. InitRect reads them for the panel height,
        /// and the selection handler reads them to clear highlights.
        /// </summary>
        private System.Collections.Generic.List<TransitionListItem> transitionListItems = new System.Collections.Generic.List<TransitionListItem>();
        private CustomTransitionManager customTransitionManager;
        protected override void OnEnter()
        {
            base.OnEnter();

            // These lookups replace any references assigned to the public fields. A missing child
            // path makes GetComponent throw here.
            _moreView = transform.Find("MoreView").GetComponent<RectTransform>();
            _contentRt = transform.Find("MoreView/Scroll View/Viewport/Content").GetComponent<RectTransform>();

            IsAutoClose = true;

            // InitMenu reads the group config and the current transition data through this
            // manager, so InitMenu cannot run before OnEnter.
            customTransitionManager = Autofac.DependencyInjection.Container.Resolve<CustomTransitionManager>();

            // Paired with UnregisterModal in OnExit, so the registration lasts only while the
            // dialog is shown.
            RegisterModal();
        }


        public void InitRect(Transform trans)
        {
            RectTransform rectTransform = trans as RectTransform;
            Vector3[] fourCornersArray = new Vector3[4];
            rectTransform.GetWorldCorners(fourCornersArray);
            // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right in that order,
            // so index 1 is the reference transform's top-left corner.
            var screenPos = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, fourCornersArray[1]);
            // Screen y counts up from the bottom. Subtracting the screen height gives an offset
            // measured down from the top: a corner at y 900 on a 1080-pixel screen yields -180.
            screenPos.y -= Screen.height;
            _moreView.anchoredPosition = screenPos;
            float itemHeight = 0;
            foreach (var item in transitionListItems)
            {
                itemHeight += item.GetItemHeight();
            }
            // The width is the reference width plus 2. The height is the sum of all row heights,
            // so it is zero when no rows exist.
            _moreView.sizeDelta = new Vector2(rectTransform.rect.width + 2, itemHeight);
        }

        public void InitMenuBar(SwitchEffectMenuBar switchEffectMenu)
        {
            // The bar is stored before InitMenu, so each new row receives the bar's current
            // selection.
            _switchEffectMenu = switchEffectMenu;
            InitMenu();
        }

        protected override void OnExit()
        {
            base.OnExit();

            UnregisterModal();
        }

        protected override void SetLanguage()
        {
            base.SetLanguage();
        }

        protected override void CloseSelf()
        {
            base.CloseSelf();
            UIManager.Instance.Close(this);
        }

        public void RegisterModal()
        {
            ModalProxy.Instance.RegisterModal(this);
        }

        public void UnregisterModal()
        {
            ModalProxy.Instance.UnregisterModal(this);
        }

        public void InitMenu()
        {
            // Removes the previous rows so repeated calls do not stack duplicates.
            ClearTransitionGrops();
            // Reads a map from group key to group. A null result logs an error and leaves the list
            // empty.
            var transitionGroup = customTransitionManager.ReadConfig<System.Collections.Generic.Dictionary<string, TransitionGroup>>("TransitionGroup");
            if (transitionGroup == null)
            {
                LogHelper.Log("Can't get TransitionGroup file.", LogHelper.LogType.Error);
                return;
            }
            foreach (var transitionGroupItem in transitionGroup)
            {
                if (customTransitionManager.CurrTransitionDatas.Count((x) => x.Tags.Contains(transitionGroupItem.Key)) > 0)
                {
                    // The row prefab comes from the same bundle as this dialog. SetParent with
                    // false keeps the row's local layout values instead of its world position.
                    var mtlListItem = RCUtil.LoadAsset<GameObject>("/ThirdPlugins/3DPPTEditor/dlgmoretransition.ab", "TransitionListItem.prefab");
                    var mtlItem = GameObject.Instantiate(mtlListItem);
                    mtlItem.transform.SetParent(_contentRt.transform, false);
                    var item = mtlItem.AddComponent<TransitionListItem>();
                    item.Init();
                    if (_switchEffectMenu != null)
                    {
                        item.SetData(transitionGroupItem.Value, _switchEffectMenu.SelectItemData);
                    }
                    else
                    {
                        item.SetData(transitionGroupItem.Value, null);
                    }
                    // Each row reports its own selection back through this handler.
                    item.OnSelectedAction += OnSelectedTranstitionItem;
                    transitionListItems.Add(item);
                }
            }
        }
        private void OnSelectedTranstitionItem(TransitionListItem obj)
        {
            if (_switchEffectMenu != null)
            {
                // The selection and group are set and the items refreshed before the event fires,
                // so listeners see the new state. PreviewMenuBar subscribes its preview click to
                // this event, so choosing a group also starts a preview.
                _switchEffectMenu.SelectItemData = obj.SelectedItemData();
                _switchEffectMenu.SetTransitionGroup(obj._group);
                _switchEffectMenu.RefreshTransitionItems();
                _switchEffectMenu.OnSelectTransitionItemEvent.Invoke();
            }
            HideNoSelectedTranstitionItems(obj);
            UIManager.Instance.Close(this);
        }
        private void HideNoSelectedTranstitionItems(TransitionListItem obj)
        {
            foreach (var item in transitionListItems)
            {
                if (item != obj)
                {
                    item.HideHighlightItem();
                }
            }
        }
        private void ClearTransitionGrops()
        {
            // Children are destroyed from the last index down to the first.
            for (int index = _contentRt.childCount - 1; index >= 0; index--)
            {
                GameObject.Destroy(_contentRt.GetChild(index).gameObject);
            }
            transitionListItems.Clear();
        }
    }
}
