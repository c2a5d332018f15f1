/*
 * Shows a pop-up list of dynamic-number styles that belong to one group and reports the user's
 * pick. OnEnter finds the title, the item template and the item root inside the container, then
 * hides the template. SetData places the container and clones one DynamicNumberItem for each
 * config entry whose group matches. It then highlights the current type, sizes the container to
 * fit the list and starts the show animation. Clicking an item re-highlights the list and passes
 * the entry to the stored callback without closing the dialog; a click outside the dialog closes
 * it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;
using System;
using SylaTec;
using PriviZo;
using DynamicNumber = PriviZo.DynamicNumber;
using DG.Tweening;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgdynamicnumber.ab")]
    internal sealed class DlgDynamicNumber : DlgOpenAnimaiton
    {
        const float MOVE_SPEED = 500f;

        RectTransform _titleRT = null;
        GameObject _itemPrefab = null;
        RectTransform _itemRootRT = null;

        Action<DynamicNumberItemJson> _callback = null;

        List<DynamicNumberItem> _items = new List<DynamicNumberItem>();

        Tweener _playShowTweener = null;
        Tweener _playHideTweener = null;

        protected override void OnEnter()
        {
            base.OnEnter();

            IsAutoClose = true;

            // The title is optional here and stays hidden when present, which is why SetData sizes
            // the container from the item list alone.
            _titleRT = _containerRT.Find("Content/Title") as RectTransform;
            if(_titleRT != null)
            {
                _titleRT.gameObject.SetActive(false);
            }

            _itemPrefab = _containerRT.Find("Content/Items/Prefab").gameObject;
            _itemRootRT = _containerRT.Find("Content/Items") as RectTransform;
            // The template stays inactive so it never shows as an item; each clone is activated
            // explicitly in SetData.
            _itemPrefab.SetActive(false);
        }

        protected override void OnExit()
        {
            base.OnExit();

            // Kill(false) stops a tween without running it to its end state, and clearing the
            // field afterwards means a later exit will not touch it again.
            if (_playShowTweener != null)
            {
                _playShowTweener.Pause();
                _playShowTweener.Kill(false);
                _playShowTweener = null;
            }

            if(_playHideTweener != null)
            {
                _playHideTweener.Pause();
                _playHideTweener.Kill(false);
                _playHideTweener = null;
            }
        }

        public void SetData(Vector2 anchorPosition, string groupId, DynamicNumber.DynamicNumberType numberType, Action<DynamicNumberItemJson> callback)
        {
            // A call that arrives while the dialog is closing is ignored, leaving the callback and
            // the items unchanged.
            if (IsPlayingHideAnimation())
                return;

            _callback = callback;

            // Rounding keeps the container on whole pixels, e.g. (12.6, -3.4) becomes (13, -3).
            anchorPosition.x = Mathf.RoundToInt(anchorPosition.x);
            anchorPosition.y = Mathf.RoundToInt(anchorPosition.y);
            _containerRT.anchoredPosition = anchorPosition;

            var json = DynamicNumberUtility.GetJson();
            if (json == null || json.datas == null)
            {
                LogHelper.Log("Dynamic number config data error.", LogHelper.LogType.Info);
            }
            else
            {
                for (int i = 0; i < json.datas.Count; i++)
                {
                    if (json.datas[i].group == groupId)
                    {
                        var itemGo = UnityEngine.Object.Instantiate(_itemPrefab);
                        itemGo.SetActive(true);
                        itemGo.transform.SetParent(_itemRootRT, false);
                        DynamicNumberItem item = itemGo.AddComponent<DynamicNumberItem>();
                        item.SetData(json.datas[i]);
                        item.onSelect.AddListener(OnSelectItem);

                        _items.Add(item);
                    }
                }
            }
            // Only the items whose type equals numberType are highlighted; if none match, every
            // item shows as unselected.
            _items.ForEach(x => x.Highlight(x.numberType == numberType));

            // The layout is rebuilt first so the item root's rect reflects the new children. The
            // container then gets 2 extra units on each axis, e.g. a 300×80 list gives a 302×82
            // container.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_itemRootRT);
            var rectSize = _itemRootRT.rect.size;
            _containerRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rectSize.x + 2f);
            _containerRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rectSize.y + 2f);

            PlayShowAnimation();
        }

        void OnSelectItem(DynamicNumberItemBaseJson data)
        {
            _items.ForEach(x => x.Highlight(x.numberType == data.numberType));

            // The as-cast yields null when the selected entry is only a base entry, so the
            // callback can receive null.
            _callback?.Invoke(data as DynamicNumberItemJson);
        }

        protected override void AutoCloseSelf(PriviZo.InputEvent.MouseManager.ResonseInfo eventinfo)
        {
            bool bHideSelf = false;
            if (eventinfo.objTarget == null)
            {
                bHideSelf = true;
            }
            else
            {
                // A click on this dialog or any of its children keeps it open; a click elsewhere,
                // or on no object, closes it.
                bHideSelf = !eventinfo.objTarget.transform.IsChildOf(transform);
            }
            if (bHideSelf)
            {
                UIManager.Instance.Close(this);
            }
        }
    }
}
