/*
 * Shows a positioned list of shape styles cloned from a hidden template, lets the user preview a
 * style and pick one by click. OnEnter looks up the container, item parent and template and
 * registers the dialog as modal; OnExit unregisters it. ShowShapeList must run after OnEnter,
 * since it uses the references OnEnter stores. Item preview and cancel events pass straight
 * through to onPreview and onCancelPreview, and a click hands the style to onSetShape and closes
 * the dialog.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using SylaTec;
using PriviZo.ShapeComponent;
using NSVGImporter.Data;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgshapelist.ab")]
    public class DlgShapeList : DlgModelBase, IModal
    {
        private UnityAction<ShapeItemDataBase> _onPreview = null;
        private UnityAction<ShapeItemDataBase> _onCancelPreview = null;
        private UnityAction<ShapeStylePropertyData> _onSetShape = null;

		private GameObject _itemPrefab;
		private Transform _itemParent;
        private RectTransform _containerRT;

        public UnityAction<ShapeItemDataBase> onPreview
        {
            get
            {
                return _onPreview;
            }
            set
            {
                _onPreview = value;
            }
        }

        public UnityAction<ShapeItemDataBase> onCancelPreview
        {
            get
            {
                return _onCancelPreview;
            }
            set
            {
                _onCancelPreview = value;
            }
        }

        /// <summary>
        /// Receives the chosen style; it is called before the dialog closes, and with no value set
        /// the call is skipped.
        /// </summary>
        public UnityAction<ShapeStylePropertyData> onSetShape
        {
            get
            {
                return _onSetShape;
            }
            set
            {
                _onSetShape = value;
            }
        }

		protected override void OnEnter()
		{
			base.OnEnter();
			IsAutoClose = true;

            _containerRT = transform.FindDeepChildComponent<RectTransform>("Container", true);
			_itemParent = transform.Find("Container/Group");
			_itemPrefab = transform.Find("Container/Group/StyleItem").gameObject;
			// The template stays inactive; each clone is activated on its own in ShowShapeList.
			_itemPrefab.SetActive(false);

            RegisterModal();
		}

		protected override void OnExit()
		{
			base.OnExit();

            UnregisterModal();
		}

        public void ShowShapeList(Vector2 anchorPosition, List<ShapeStylePropertyData> shapeDatas, int selectShapeId)
        {
            _containerRT.anchoredPosition = anchorPosition;

            // Clears the previous list from the end back to index 1, so the child at index 0
            // survives. The template lives under the same parent, so it must be that first child
            // or it would be destroyed too.
            int childCount = _itemParent.childCount;

            for (int i = childCount - 1; i >= 1; i--)
            {
                Destroy(_itemParent.GetChild(i).gameObject);
            }

            // With null data the old items are still cleared, leaving an empty list.
            if (shapeDatas == null)
            {
                LogHelper.Log("Shape data is null.", LogHelper.LogType.Info);
                return;
            }

            for (int i = 0; i < shapeDatas.Count; i++)
            {
                GameObject shapeGO = Instantiate(_itemPrefab) as GameObject;
                shapeGO.SetActive(true);
                shapeGO.transform.SetParent(_itemParent, false);

                UIShapeStyleItem uiShapeStyleItem = shapeGO.AddComponent<UIShapeStyleItem>();
                uiShapeStyleItem.OnClickItem.AddListener(OnClickStyleItem);
                uiShapeStyleItem.onPreview = OnPreview;
                uiShapeStyleItem.onCancelPreview = OnCancelPreview;

                uiShapeStyleItem.Init(shapeDatas[i]);

                // Every item whose id equals selectShapeId is marked: with ids 3, 5 and 7 and
                // selectShapeId 5, only the middle one is marked; with no match all items stay
                // normal.
                if (shapeDatas[i].id == selectShapeId)
                {
                    uiShapeStyleItem.MarkItemSelected();
                }
                else
                {
                    uiShapeStyleItem.SetItemNormal();
                }
            }
        }

        private void OnClickStyleItem(ShapeStylePropertyData style)
        {
            if (onSetShape != null)
            {
                onSetShape.Invoke(style);
            }

            // Closes after forwarding the choice, so one click both applies the style and
            // dismisses the list.
            UIManager.Instance.Close(this);
        }

        private void OnPreview(ShapeItemDataBase itemData)
        {
            if (onPreview != null)
            {
                onPreview.Invoke(itemData);
            }
        }

        private void OnCancelPreview(ShapeItemDataBase itemData)
        {
            if (onCancelPreview != null)
            {
                onCancelPreview.Invoke(itemData);
            }
        }

        public void RegisterModal()
        {
            ModalProxy.Instance.RegisterModal(this);
        }

        public void UnregisterModal()
        {
            ModalProxy.Instance.UnregisterModal(this);
        }
    }
}
