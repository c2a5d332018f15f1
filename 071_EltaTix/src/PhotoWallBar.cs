/*
 * Drives the photo wall toolbar: it mirrors the photo wall components in the current selection and
 * turns toolbar actions into edits on them, each wrapped in an undo record. OnInitialise finds the
 * child controls, builds the image pool and wires its events; OnEnable and OnSelectedItemsChange
 * then refresh _photoWallComps, the list every handler shares. Image add, delete and reorder act
 * only on the first selected wall, while show type and play mode changes apply to each selected
 * wall. Every image edit changes the component and ItemDataPhotoWall.ResFiles together and
 * re-registers the resource list with FileManager.
 */
using GalroRo;
using EltaTix.UI.MenuBar.Format.ImageWall;
using EltaTix.UI.PhotoWall;
using EltaTix.UndoRedoOperations;
using static PriviZo.InputEvent.KeyboardManager;
using PriviZo.UndoRedo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SylaTec;
using Autofac;
using GarreLor;
using System;
using PriviZo.DataProvider.BaseData;
using _3DPPT_IMAGE;

namespace EltaTix
{
    using SylaTec;
    internal class PhotoWallBar : MenuBarBase, IFocusable
    {
        #region _parameters
        /// <summary>
        /// Current bar width; RefreshSelf sets it to the image area's width plus WIDTH_FIXED.
        /// </summary>
        private float _width = 0;
        private const float WIDTH_FIXED = 430;
        private const float HEIGHT = 100;

        bool canShowUIItemImage = true;

        UIPanelItemShowType _panelDisplayMode;
        [HideInInspector]
        public UIDivItemImage _divImageEdit;

        [HideInInspector]
        public List<PhotoWallComp> _photoWallComps;
        private Button itemAction1;
        private Transform playmodeNorImg;
        private Transform playmodeDisImg;
        private Text playmodeText;
        /// <summary>
        /// A single slot, holding the play mode action control.
        /// </summary>
        private UIItemAction[] _actionItems = new UIItemAction[1];
        #endregion

        #region UIEvents

        protected override void OnInitialise()
        {
            base.OnInitialise();
            // _photoWallComps stays null when the selection is null or empty, which is why
            // handlers test it before use.
            var itemList = DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
            if (itemList != null)
            {
                if (itemList.Count > 0)
                {
                    _photoWallComps = new List<PhotoWallComp>();
                    for (int i = 0; i < itemList.Count; i++)
                    {
                        if (itemList[i] is PhotoWallComp)
                        {
                            _photoWallComps.Add(itemList[i] as PhotoWallComp);
                        }
                    }
                }
            }

            Transform panelItemDisplay = transform.FindDeepChild("PanelItemShowType");
            Transform divImageEdit = transform.FindDeepChild("DivItemImage");
            itemAction1 = transform.FindDeepChild("ItemActionPlayMode").GetComponent<Button>();
            playmodeNorImg = itemAction1.transform.Find("norImg");
            playmodeDisImg = itemAction1.transform.Find("disImg");
            playmodeText = itemAction1.transform.Find("DropDown/TextCurrentAction").GetComponent<Text>();
            playmodeDisImg.gameObject.SetActive(false);
            playmodeText.color = Color.white;

            Transform groupItemImage = transform.FindDeepChild("GroupItemImage");
            // The image pool is created before UIItemImageManager.Instance is used below to wire
            // the close and drag events.
            UIItemImageManager.NewPoolUIItemImage(groupItemImage, this);

            _panelDisplayMode = UIPanelItemShowType.AddComponentIn(panelItemDisplay, this);
            _divImageEdit = UIDivItemImage.AddComponentIn(divImageEdit, this);
            _actionItems[0] = UIItemAction.AddComponentIn(itemAction1.transform, UIItemActionType.PhotoWallPlayMode);
            _divImageEdit.onBtnAddImageClickEvent += OnBtnAddImageClick;
            _actionItems[0].onPointerClickEvent += OnActionItemClick;
            UIItemImageManager.Instance.onBtnCloseClickEvent += OnItemImageBtnCloseClick;
            UIItemImageManager.Instance.onDragImage += OnDragUIItemImage;
            // Sizes the bar and sets the control states from the selection just gathered.
            RefreshSelf();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            var itemList = DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
            // Re-reads the selection each time the bar is enabled, so its controls match the
            // selection current at that moment.
            OnSelectedItemsChange(itemList);
            RefreshPanel();
        }

        protected override void OnDisable()
        {
            base.OnDisable();

        }


        private void OnItemImageBtnCloseClick(int id)
        {
            if (_photoWallComps != null && _photoWallComps.Count > 0)
            {
                // The undo record is opened before the deletion and closed with EndRecord after
                // it, so the whole change sits between the two calls.
                UndoRedoPhotoWallDeleteImage undoRedoPhotoWallDeleteImage = new UndoRedoPhotoWallDeleteImage(_photoWallComps, new int[] { id });

                PhotoWallComp pwComp = _photoWallComps[0];
                pwComp.DeleteItemByID(id);
                ItemDataPhotoWall itemDataPhotoWall = pwComp.itemDataPhotoWall as ItemDataPhotoWall;
                // Removes the same index from ResFiles so its positions keep matching the image
                // ids.
                itemDataPhotoWall.ResFiles.RemoveAt(id);

                // The component's resources are dropped and re-added with the shortened list, so
                // FileManager tracks the files that remain.
                FileManager.Instance.RemoveRes(pwComp);
                FileManager.Instance.AddRes(pwComp, itemDataPhotoWall.ResFiles);
                // A deletion leaves the wall below its image limit, so the add button is shown
                // again.
                _divImageEdit._panelItemImage._btnAddImage.gameObject.SetActive(true);

                undoRedoPhotoWallDeleteImage.EndRecord();
                UndoRedoManager.Instance.AddOperation(undoRedoPhotoWallDeleteImage);
            }
            _divImageEdit.RefreshSelf();
        }

        private void OnBtnAddImageClick()
        {
            // Windows-style filter: description and pattern are separated, and the whole filter
            // ended, by null characters.
            string fileFilter = "图片文件(*.jpg;*.png;*.gif;*.bmp;*.jpeg)\0*.jpg;*.png;*.gif;*.bmp;*.jpeg\0";

            var paths = FilePickerUtility.OpenMultiFilesPicker(fileFilter, "", "选择文件");

            if (paths != null && paths.Length > 0)
            {
                if (_photoWallComps != null && _photoWallComps.Count > 0)
                {
                    PhotoWallComp pwComp = _photoWallComps[0];
                    // A wall holds at most 20 images: with 18 images, picking 3 gives 21 and is
                    // refused with an alert, while picking 2 gives 20 and goes ahead.
                    if (pwComp.imageItemList.Count + paths.Length > 20)
                    {
                        DlgSimpleAlert.Open("图片总数大于20,插入失败");
                    }
                    else
                    {
                        var undoRedoPhotoWallInsertImage = new UndoRedoPhotoWallInsertImage(_photoWallComps);
                        List<string> lst = new List<string>();
                        for (int i = 0; i < paths.Length; i++)
                        {
                            lst.Add(paths[i]);
                        }
                        // A resource spot under a fresh GUID is registered before caching; the
                        // callback reads and clears it, and applies the result only if the spot
                        // still exists.
                        string resspotGuid = Guid.NewGuid().ToString();
                        ResFactorySync.Instance.AddResSpot(resspotGuid, lst, FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage);
                        ResFactory.Instance.SaveLocalResourcesToCache(lst, delegate (Dictionary<string, string> dicRes, string errMsg)
                        {
                            ResSpot spot0 = ResFactorySync.Instance.GetResSpot(resspotGuid);
                            ResFactorySync.Instance.ClearResSpot(resspotGuid);
                            if (spot0 != null)
                            {
                                List<string> lstCache = new List<string>();
                                List<string> lstOriginal = new List<string>();
                                // Keys of dicRes are the original paths and values the cached
                                // copies: originals go into ResFiles, while the component receives
                                // the cached paths.
                                foreach (var kv in dicRes)
                                {
                                    lstOriginal.Add(kv.Key);
                                    lstCache.Add(kv.Value);
                                }
                                ItemDataPhotoWall itemDataPhotoWall = pwComp.itemDataPhotoWall as ItemDataPhotoWall;
                                itemDataPhotoWall.ResFiles.AddRange(lstOriginal);
                                pwComp.AddImageList(lstCache);
                                FileManager.Instance.RemoveRes(pwComp);
                                FileManager.Instance.AddRes(pwComp, itemDataPhotoWall.ResFiles);
                            }
                        }, null);

                        // The undo record closes with the picked paths right after the caching
                        // request, not inside the callback.
                        undoRedoPhotoWallInsertImage.EndRecord(new List<string>(paths));
                        UndoRedoManager.Instance.AddOperation(undoRedoPhotoWallInsertImage);
                    }
                }
            }

            // The add button is hidden once the image manager holds exactly 20 images.
            _divImageEdit._panelItemImage._btnAddImage.gameObject.SetActive(UIItemImageManager.Instance.count != 20);
        }

        private void OnDragUIItemImage(List<int> orderList)
        {
            PhotoWallComp pwComp = _photoWallComps[0];
            List<PhotoWallImageItem> oldTransformDatas = pwComp.imageItemList;
            var undoRedoPhotoWallOrderChange = new UndoRedoPhotoWallOrderChange(_photoWallComps);
            // Reordering applies to the first wall only, and the drag's orderList is passed
            // unchanged to both the component and the undo record.
            pwComp.OnOrderChangeEnd(orderList);
            undoRedoPhotoWallOrderChange.EndRecord(orderList);
            UndoRedoManager.Instance.AddOperation(undoRedoPhotoWallOrderChange);
            RefreshPanel();
        }

        private void OnActionItemClick(UIItemActionType uIItemActionType, int idDownPanelToggle)
        {
            if (_photoWallComps != null)
            {
                var undoRedoPhotoWallActionChange = new UndoRedoPhotoWallActionChange(_photoWallComps);

                // Toggle index 0 and 1 map to real size and self-adaption for show type, and to
                // auto play and click play for play mode; any other index changes nothing, though
                // an undo record is still added.
                foreach (var pwComp in _photoWallComps)
                {
                    switch (uIItemActionType)
                    {
                        case UIItemActionType.ItemImageShowType:
                            switch (idDownPanelToggle)
                            {
                                case 0:
                                    pwComp.SetAllImageSize(ItemImageShowType.RealSize);
                                    break;
                                case 1:
                                    pwComp.SetAllImageSize(ItemImageShowType.SelfAdaption);
                                    break;
                                default:
                                    break;
                            }
                            break;
                        case UIItemActionType.PhotoWallPlayMode:
                            switch (idDownPanelToggle)
                            {
                                case 0:
                                    pwComp.SetPhotoWallPlayMode(PhotoWallPlayMode.AutoPlay);
                                    break;
                                case 1:
                                    pwComp.SetPhotoWallPlayMode(PhotoWallPlayMode.ClickPlay);
                                    break;
                                default:
                                    break;
                            }
                            break;
                        default:
                            break;
                    }
                }

                undoRedoPhotoWallActionChange.EndRecord();
                UndoRedoManager.Instance.AddOperation(undoRedoPhotoWallActionChange);

                RefreshPanel();
            }
        }

        private void OnPhotoWallFinish(System.Object sender, PhotoWallEventArgs e)
        {
            // Rebuilds the thumbnail list from the current walls before the page snapshot below.
            UIItemImageManager.Instance.SetByPhotoWallComps(_photoWallComps);
            RefreshPanel();
            //当图片上传成功之后，要进行截图操作
            SnapShot();
        }

        #endregion

        protected override void OnSelectedItemsChange(List<BaseInstance> items)
        {
            List<PhotoWallComp> lstPws = new List<PhotoWallComp>();
            if (items != null)
            {
                if (items.Count > 0)
                {
                    lstPws = new List<PhotoWallComp>();
                    for (int i = 0; i < items.Count; i++)
                    {
                        if (items[i] is PhotoWallComp)
                        {
                            var pw = items[i] as PhotoWallComp;
                            lstPws.Add(pw);
                            // Setting the event to null first drops any earlier handlers, so each
                            // wall carries this single handler no matter how often the selection
                            // changes.
                            pw.EventOnPhotoWallFinish = null;
                            pw.EventOnPhotoWallFinish += OnPhotoWallFinish;
                        }
                    }
                }
            }
            // Each wall that was selected before but is not now, and that has an animation style,
            // gets EidteRemove called on that style.
            if (_photoWallComps != null && _photoWallComps.Count > 0)
            {
                for (int i = 0; i < _photoWallComps.Count; i++)
                {
                    var item = _photoWallComps[i];
                    if (item != null && item.currentPWAnimStyle != null && !lstPws.Contains(item))
                    {
                        item.currentPWAnimStyle.EidteRemove(item);
                    }
                }
            }
            // The new list replaces the old one even when empty, so the handlers see no walls
            // after a non-wall selection.
            _photoWallComps = lstPws;

            _divImageEdit.SetByPhotoWallComps(_photoWallComps);
            UIItemImageManager.Instance.SetByPhotoWallComps(_photoWallComps);
            RefreshPanel();
            // Controls are enabled only when every selected item is a photo wall: selecting two
            // items of which one is a wall leaves them disabled. When items is null the list is
            // empty, so the count test stops evaluation before items.Count is read.
            SetItemsActive(_photoWallComps != null && _photoWallComps.Count > 0 && _photoWallComps.Count == items.Count);
            if (_photoWallComps != null && _photoWallComps.Count > 0)
            {
                for (int i = 0; i < _panelDisplayMode.photoWallTogEvents.Count; i++)
                {

                    // Turns on only the show type toggle matching the first wall's ShowType and
                    // turns the rest off.
                    if (_panelDisplayMode.photoWallShowTypes[i] == _photoWallComps[0].itemDataPhotoWall.ShowType)
                    {
                        _panelDisplayMode.photoWallTogEvents[i].tog.isOn = true;
                    }
                    else
                    {
                        _panelDisplayMode.photoWallTogEvents[i].tog.isOn = false;
                    }
                }
                // PlayMode is passed as its integer value both to the panel and to its toggles.
                _actionItems[0].RefreshPanel((int)_photoWallComps[0].itemDataPhotoWall.PlayMode);
                _actionItems[0].ReshTog((int)_photoWallComps[0].itemDataPhotoWall.PlayMode);
            }
            else
            {
                for (int i = 0; i < _panelDisplayMode.photoWallTogEvents.Count; i++)
                {
                    _panelDisplayMode.photoWallTogEvents[i].tog.isOn = false;
                }
                // With no wall selected, the play mode control falls back to index 0.
                _actionItems[0].RefreshPanel(0);
                _actionItems[0].ReshTog(0);
            }
        }

        private void RefreshSelf()
        {
            // For example, an image area 300 wide gives a bar sized 730 by 100.
            _width = _divImageEdit.width + WIDTH_FIXED;
            RectTransform rect = transform as RectTransform;
            rect.sizeDelta = new Vector2(_width, HEIGHT);
            SetItemsActive(_photoWallComps != null && _photoWallComps.Count >= 1);
        }
        private void SetItemsActive(bool b)
        {
            // Disabling greys out the add button, the play mode control, the show type toggles and
            // the up, down and more buttons.
            if (!b)
            {
                this._divImageEdit._panelItemImage._btnAddImage.interactable = false;
                this._divImageEdit._panelItemImage._btnAddText.color = new Color(1f, 1f, 1f, 0.5019608f);
                this.itemAction1.interactable = false;
                this.playmodeNorImg.gameObject.SetActive(false);
                this.playmodeDisImg.gameObject.SetActive(true);
                this.playmodeText.color = new Color(1f, 1f, 1f, 0.5019608f);
                this._panelDisplayMode._btnDown.interactable = false;
                this._panelDisplayMode._btnUp.interactable = false;
                this._panelDisplayMode._btnMore.interactable = false;
                for (int i = 0; i < _panelDisplayMode.photoWallTogEvents.Count; i++)
                {
                    this._panelDisplayMode.photoWallTogEvents[i].tog.interactable = false;
                }
            }
            else
            {
                // The enable branch leaves the add button untouched and lets ReshBtnState set the
                // up and down buttons.
                this.itemAction1.interactable = true;
                this.playmodeNorImg.gameObject.SetActive(true);
                this.playmodeDisImg.gameObject.SetActive(false);
                this.playmodeText.color = Color.white;
                for (int i = 0; i < _panelDisplayMode.photoWallTogEvents.Count; i++)
                {
                    this._panelDisplayMode.photoWallTogEvents[i].tog.interactable = true;
                }
                this._panelDisplayMode._btnMore.interactable = true;
                this._panelDisplayMode.ReshBtnState();
            }
        }

        /// <summary>
        /// Refreshing only redraws the image edit area.
        /// </summary>
        protected override void RefreshPanel()
        {
            _divImageEdit.RefreshPanel();
        }


        void SnapShot()
        {
            SnapshotHelper.SnapshotPage(FileManager.Instance.CurrentFile.CurrentPage);
        }

        #region IFocusable methode

        public void GotFocus()
        {
            // Keyboard input reaches OnKeyBoard only between GotFocus and LostFocus.
            KeyboardInputControl.Instance.AddResponseKeyboardTarget(this.gameObject, OnKeyBoard);
        }
        void OnKeyBoard(ResonseInfo resonseInfo)
        {
            if (resonseInfo != null)
            {
                // Only a single-key press is checked against the delete shortcut.
                if (resonseInfo.keys.Count == 1)
                {
                    if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(EltaTix.ShortcutKeysManager.ShortcutKeysFunctionName.Delete, resonseInfo))
                    {
                        var uiimages = UIItemImageManager.Instance.GetCurrentSelected();
                        // Deletion, like the other image edits, targets the first selected wall.
                        PhotoWallComp pwComp = _photoWallComps[0];
                        List<int> deleteIds = new List<int>();
                        for (int i = 0; i < uiimages.Count; i++)
                        {
                            var uiimage = uiimages[i];
                            deleteIds.Add(uiimage.photoWallImageItem.ItemID);
                        }
                        // Ids are sorted ascending so the loop below can trim ResFiles from the
                        // highest index down.
                        deleteIds.Sort();
                        UndoRedoPhotoWallDeleteImage undoRedoPhotoWallDeleteImage = new UndoRedoPhotoWallDeleteImage(_photoWallComps, deleteIds.ToArray());
                        pwComp.DeleteItemList(deleteIds);
                        ItemDataPhotoWall itemDataPhotoWall = pwComp.itemDataPhotoWall as ItemDataPhotoWall;
                        // With ids 1 and 3, removing 3 first leaves index 1 in place, while
                        // removing 1 first would shift the old index 3 to 2 and remove the wrong
                        // file.
                        for (int i = deleteIds.Count - 1; i >= 0; i--)
                        {
                            itemDataPhotoWall.ResFiles.RemoveAt(deleteIds[i]);
                        }
                        // The resource list is re-registered after the removals, as in the
                        // close-button path.
                        FileManager.Instance.RemoveRes(pwComp);
                        FileManager.Instance.AddRes(pwComp, itemDataPhotoWall.ResFiles);
                        undoRedoPhotoWallDeleteImage.EndRecord();
                        UndoRedoManager.Instance.AddOperation(undoRedoPhotoWallDeleteImage);
                    }
                }
            }
        }
        public void LostFocus()
        {
            KeyboardInputControl.Instance.RemoveResponseKeyboardTarget(gameObject);
        }

        #endregion
    }

}
