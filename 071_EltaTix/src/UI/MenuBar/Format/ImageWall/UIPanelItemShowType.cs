/*
 * Builds the image wall's show-type picker from PWAnimStyleData.PWAnimDatas, with one toggle per
 * style cloned from a hidden template under the scroll content and a thumbnail loaded from
 * StreamingAssets. The up and down buttons page the list one grid row at a time by tweening the
 * content to the first item of the row. The more button unmasks the content to show all rows until
 * the next mouse press outside the panel. Choosing a toggle the pointer is over applies that style
 * to every photo wall component of the bar as one undoable operation.
 */
using _3DPPT_IMAGE;
using DG.Tweening;
using EltaTix.UI.PhotoWallEditor;
using EltaTix.UndoRedoOperations;
using SylaTec;
using PriviZo.InputEvent;
using PriviZo.UndoRedo;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace EltaTix.UI.MenuBar.Format.ImageWall
{
    using SylaTec;
    /// <summary>
    /// 图片墙图片显示区
    /// </summary>
    class UIPanelItemShowType : MonoBehaviour
    {
        [HideInInspector]
        public Button _btnUp;
        [HideInInspector]
        public Button _btnDown;
        [HideInInspector]
        public Button _btnMore;

        RectTransform contentRect;
        ToggleGroup _toggleGroup;
        GridLayoutGroup _gridLayoutGroup;
        GameObject itemPrefab;
        Tween moveTween;
        [HideInInspector]
        public PhotoWallBar _photoWallBar;
        [HideInInspector]
        public List<PhotoWallTogEvent> photoWallTogEvents = new List<PhotoWallTogEvent>();
        [HideInInspector]
        public List<PhotoWallShowType> photoWallShowTypes = new List<PhotoWallShowType>();
        private int currentV = 0;
        private int Vcount = 0;
        private int currenttogid = 0;
        private bool isopen = false;
        private Mask _showMask;
        private UnityEngine.UI.Image _showImg;
        private GameObject BtnGroup;
        public static UIPanelItemShowType AddComponentIn(Transform target, PhotoWallBar photoWallBar)
        {
            UIPanelItemShowType uIPanelItemImage = ExtensionMethod.AddComponent<UIPanelItemShowType>(target);
            uIPanelItemImage._photoWallBar = photoWallBar;
            uIPanelItemImage.Init();
            return uIPanelItemImage;
        }

        private void Init()
        {
            Transform trans = transform.FindDeepChild("GroupItemShowType", true);
            _btnUp = transform.FindDeepChildComponent<Button>("BtnUp", true);
            _btnDown = transform.FindDeepChildComponent<Button>("BtnDown", true);
            _btnMore = transform.FindDeepChildComponent<Button>("BtnMore", true);
            _btnMore.onClick.AddListener(ShowMorePanel);
            contentRect = transform.Find("Left/Viewport/Content").GetComponent<RectTransform>();
            _toggleGroup = contentRect.GetComponent<ToggleGroup>();
            _gridLayoutGroup = contentRect.GetComponent<GridLayoutGroup>();
            itemPrefab = contentRect.transform.Find("ItemShowType").gameObject;
            // The template is hidden before ReshLeftTogDatas clones it, and each clone is
            // activated on its own, so the template itself never shows.
            itemPrefab.SetActive(false);
            _showMask = transform.Find("Left/Viewport").GetComponent<Mask>();
            _showImg = contentRect.GetComponent<UnityEngine.UI.Image>();
            BtnGroup = transform.Find("TurnPage").gameObject;
            _showImg.enabled = false;
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Down, EMouseKey.Left, OnMouseEvent);
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Down, EMouseKey.Right, OnMouseEvent);
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Down, EMouseKey.Middle, OnMouseEvent);
            currentV = 0;
            ReshLeftTogDatas();
            InitState();
        }
        private void OnDestroy()
        {
            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Down, EMouseKey.Left, OnMouseEvent);
            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Down, EMouseKey.Right, OnMouseEvent);
            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Down, EMouseKey.Middle, OnMouseEvent);
        }
        public void InitState()
        {
            _btnUp.interactable = false;
            currentV = 0;
            contentRect.anchoredPosition = Vector2.zero;
            // Vcount is the index of the last row. Seven styles with a constraint count of 3 give
            // ceil(7/3) - 1 = 2, so rows 0 to 2. When all styles fit in one row it is 0, and the
            // down button starts disabled.
            Vcount = Mathf.CeilToInt((float)PWAnimStyleData.PWAnimDatas.Count / (float)_gridLayoutGroup.constraintCount) - 1;
            if (currentV == Vcount)
            {
                _btnDown.interactable = false;
            }
            _btnUp.onClick.AddListener(TurnUp);
            _btnDown.onClick.AddListener(TurnDown);
        }
        /// <summary>
        /// Recomputes both buttons from currentV alone: up is enabled above row 0, and down is
        /// enabled below row Vcount.
        /// </summary>
        public void ReshBtnState()
        {
            if (currentV > 0)
            {
                _btnUp.interactable = true;
            }
            else
            {
                _btnUp.interactable = false;
            }
            if (currentV < Vcount)
            {
                _btnDown.interactable = true;
            }
            else
            {
                _btnDown.interactable = false;
            }
        }
        /// <summary>
        /// TurnUp and TurnDown move one row within 0..Vcount, enable the opposite button, disable
        /// the pressed one at the boundary, then animate.
        /// </summary>
        private void TurnUp()
        {
            if (currentV > 0)
            {
                currentV--;
                _btnDown.interactable = true;
                if (currentV <= 0)
                {
                    _btnUp.interactable = false;
                }
                MoveAnim();
            }
        }
        private void TurnDown()
        {
            if (currentV < Vcount)
            {
                currentV++;
                _btnUp.interactable = true;
                if (currentV >= Vcount)
                {
                    _btnDown.interactable = false;
                }
                MoveAnim();
            }
        }
        private void MoveAnim()
        {
            // The first toggle of the current row is the scroll target; with a constraint count of
            // 3, row 2 uses toggle index 6.
            PhotoWallTogEvent photoWallTogEvent = photoWallTogEvents[currentV * _gridLayoutGroup.constraintCount];
            // The target y is the item's y plus top padding, negated: an item at y -120 with top
            // padding 10 gives toY = 110.
            float toY = -(photoWallTogEvent.rect.anchoredPosition.y + _gridLayoutGroup.padding.top);
            // A running tween is killed first so rapid page clicks don't leave two tweens writing
            // the position. The new one runs 0.5 seconds from the current y and keeps x at 0.
            if (moveTween != null)
            {
                moveTween.Kill();
            }
            float fromY = contentRect.anchoredPosition.y;
            moveTween = DOVirtual.Float(fromY, toY, 0.5f, (value) =>
            {
                contentRect.anchoredPosition = new Vector2(0, value);
            });
        }
        private void ReshLeftTogDatas()
        {
            // Existing toggle entries are reused by index, and only missing ones are cloned, so
            // repeated calls don't duplicate GameObjects. Each entry's calldata holds its index,
            // which TogClick uses to find both the toggle and its style in photoWallShowTypes.
            int i = 0;
            foreach (var item in PWAnimStyleData.PWAnimDatas)
            {
                PhotoWallTogEvent photoWallTogEvent = null;
                if (i < photoWallTogEvents.Count)
                {
                    photoWallTogEvent = photoWallTogEvents[i];
                }
                else
                {
                    GameObject go = GameObject.Instantiate(itemPrefab);
                    go.transform.SetParent(contentRect.transform, false);
                    go.SetActive(true);
                    photoWallTogEvent = go.GetComponent<PhotoWallTogEvent>();
                    PWAnimData temp = PWAnimStyleData.PWAnimDatas[item.Key];
                    string tumbpath = Application.streamingAssetsPath + "/" + temp.tumbpath;
                    photoWallTogEvent.raw.texture = ImageLoader.Instance.LoadTexture2D(tumbpath, false, false, false);
                    photoWallTogEvent.callback += TogClick;
                    photoWallTogEvents.Add(photoWallTogEvent);
                }
                photoWallTogEvent.calldata = new object[1] { i };
                // currenttogid follows the ShowType of the first photo wall component when there
                // is one; otherwise it keeps its previous value, which is 0 at start.
                if (_photoWallBar._photoWallComps != null && _photoWallBar._photoWallComps.Count > 0)
                {
                    //如果当前有图片墙组件相关的，就默认显示第一个的效果
                    if (item.Key == _photoWallBar._photoWallComps[0].itemDataPhotoWall.ShowType)
                    {
                        currenttogid = i;
                    }
                }
                photoWallShowTypes.Add(item.Key);
                i++;
            }
            // Needs at least one style, because the selected entry is read by index here.
            photoWallTogEvents[currenttogid].tog.isOn = true;
        }
        private void TogClick(object[] objs, bool value)
        {
            // Only one toggle stays on. Turning a new one on records it and switches the previous
            // one off, which comes back here with value false and makes it interactable again.
            int id = (int)objs[0];
            if (value)
            {
                if (currenttogid != id)
                {
                    int otherid = currenttogid;
                    currenttogid = id;
                    photoWallTogEvents[otherid].tog.isOn = false;
                }
                // The style is applied only when the entry reports IsHover. The undo record is
                // created before SwitchShowType runs on every component and closed with EndRecord
                // afterwards, so one undo step covers all of them.
                if (photoWallTogEvents[id].IsHover)
                {
                    currenttogid = id;
                    if (_photoWallBar._photoWallComps.Count > 0)
                    {
                        //撤销重做
                        UndoRedoPhotoWallActionChange undoRedoPhotoWallActionChange = new UndoRedoOperations.UndoRedoPhotoWallActionChange(_photoWallBar._photoWallComps);
                        for (int i = 0; i < _photoWallBar._photoWallComps.Count; i++)
                        {
                            _photoWallBar._photoWallComps[i].SwitchShowType(photoWallShowTypes[id]);
                        }
                        undoRedoPhotoWallActionChange.EndRecord();
                        UndoRedoManager.Instance.AddOperation(undoRedoPhotoWallActionChange);
                    }
                    // The active toggle is made non-interactable so it can't be clicked off; it is
                    // re-enabled when another toggle turns it off.
                    photoWallTogEvents[id].tog.interactable = false;
                }
            }
            else
            {
                photoWallTogEvents[id].tog.interactable = true;
            }
        }

        private void ShowMorePanel()
        {
            // Disabling the mask and enabling the background lets all rows show at once. While
            // expanded, the content jumps to the top and the paging buttons are hidden.
            isopen = true;
            _showImg.enabled = true;
            _showMask.enabled = false;
            BtnGroup.SetActive(false);
            contentRect.anchoredPosition = Vector2.zero;
        }

        private void OnMouseEvent(MouseManager.ResonseInfo temp)
        {
            // When expanded, a press outside this panel restores the mask, background and paging
            // buttons, and MoveAnim scrolls back to the row currentV held before expanding.
            if (!isopen)
                return;
            bool flag = false;
            if (temp.objTarget == null)
            {
                flag = true;
            }
            else
            {
                flag = !temp.objTarget.transform.IsChildOf(transform);
            }
            if (flag)
            {
                isopen = false;
                _showMask.enabled = true;
                _showImg.enabled = false;
                BtnGroup.SetActive(true);
                MoveAnim();
            }
        }
    }
}
