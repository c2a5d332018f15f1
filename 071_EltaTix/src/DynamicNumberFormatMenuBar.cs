/*
 * Builds the property menu bar for selected dynamic number items and runs their preview playback.
 * Whenever the panel refreshes, it works out one shared kind for the selection and swaps in the
 * matching style sub-bar loaded from an asset bundle, then keeps a word-art bar at the bottom. The
 * play and pause buttons drive the edited items, and a finish counter fed by their finish and stop
 * events restores the play button once every item is done. Style changes from the style dialog are
 * wrapped in an undo record and followed by a page snapshot.
 */
using Autofac;
using GalroRo;
using SylaTec;
using PriviZo.DataProvider.BaseData;
using PriviZo.DynamicNumber;
using PriviZo.UndoRedo;
using EltaTix.UndoRedoOperations;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using AnimationState = PriviZo.DynamicNumber.AnimationState;

namespace EltaTix
{
    class DynamicNumberFormatMenuBar : MenuBarBase
    {
        /// <summary>
        /// The kind groups several concrete number types under one sub-bar; Unkow means the
        /// selection is empty, mixed, or holds a non-number item, so no style sub-bar is shown.
        /// </summary>
        public enum DynamicNumberKind { Unkow, Countdown, Growth, Dislocation }//数字表现形式(动效时没有Unkow情况)
        /// <summary>
        /// Starts as Unkow so the first refresh with a real kind always builds a sub-bar.
        /// </summary>
        DynamicNumberKind _kind = DynamicNumberKind.Unkow;
        DynamicNumberPartMenuBar _partMenuBar = null;

        WordArtMenuBar _wordArtMenubar = null;
        Button _btnPlay;
        Button _btnPause;
        Button _btnChangeStyle;

        /// <summary>
        /// Null whenever no preview is running; it is replaced on each play and cleared when all
        /// items finish, when the list empties, or when nothing is selected.
        /// </summary>
        List<ItemDynamicNumber> _playingDN = null;//记录数字样式播放中的小功能
        /// <summary>
        /// Kept equal to the number of entries in _playOverDN, so a deselected item that had
        /// already finished can be taken back out of the count.
        /// </summary>
        int _playOverNum = 0;//记录当前播放完成的个数
        List<ItemDynamicNumber> _playOverDN = new List<ItemDynamicNumber>();

        //初始化
        protected override void OnInitialise()
        {
            base.OnInitialise();
            _btnPlay = BindButton("PreviewGroup/BtnPlay", OnPreviewPlay);
            _btnPause = BindButton("PreviewGroup/BtnPause", OnPreviewPause);
            _btnChangeStyle = BindButton("PresetStyle/BtnChangeStyle", OnChangeStyle);
        }

        //当选中变化了
        protected override void OnSelectedItemsChange(List<BaseInstance> items)
        {
            // Playback for items that left the selection is stopped before the base class handles
            // the new selection.
            StopPlayWhenUnselected(items);
            base.OnSelectedItemsChange(items);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // The finish tracking is reset each time the bar is shown, so counts from an earlier
            // preview cannot end a new one early.
            RefreshPanel();
            _playOverNum = 0;
            _playOverDN.Clear();
        }

        //刷新菜单栏
        protected override void RefreshPanel()
        {
            base.RefreshPanel();
            var currentKind = CalcSelectedDynamicNumberkind();
            // The sub-bar is rebuilt only when the kind changes, so refreshing with the same kind
            // keeps the existing sub-bar and its state.
            if (currentKind != _kind)
            {
                if (_partMenuBar != null)
                {
                    Object.Destroy(_partMenuBar.gameObject);
                }
                // For Unkow the old sub-bar is destroyed and nothing replaces it.
                switch (currentKind)
                {
                    case DynamicNumberKind.Countdown:
                        _partMenuBar = BindMenuBar<DynamicNumberPartMenuBar>(transform, Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/dynamicnumbercountdown.ab"));
                        _partMenuBar.SetGroupId("CountDown");
                        _partMenuBar.onStyleChange = OnStyleChange;
                        break;
                    case DynamicNumberKind.Growth:
                        _partMenuBar = BindMenuBar<DynamicNumberPartMenuBar>(transform, Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/dynamicnumbergrowth.ab"));
                        _partMenuBar.SetGroupId("Growth");
                        _partMenuBar.onStyleChange = OnStyleChange;
                        break;
                    case DynamicNumberKind.Dislocation:
                        _partMenuBar =BindMenuBar<DynamicNumberPartMenuBar>(transform, Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/dynamicnumberdislocation.ab"));
                        _partMenuBar.SetGroupId("Dislocation");
                        _partMenuBar.onStyleChange = OnStyleChange;
                        break;
                    default:
                        break;
                }
            }
            // Stored after the switch so the next refresh compares against the kind that is now
            // shown.
            _kind = currentKind;
            //文字布局菜单栏
            if (_wordArtMenubar == null)
            {
                // Created once only; on later refreshes it is moved instead, because a newly built
                // style sub-bar would otherwise sit below it.
                _wordArtMenubar = BindMenuBar<WordArtMenuBar>(transform, Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/textwordartmenubar.ab"));
            }
            else
            {
                //把艺术字菜单栏显示在最下方
                _wordArtMenubar.transform.SetAsLastSibling();
            }
        }

        //数字样式列表中点击某一样式（刷新面板）
        void OnStyleChange()
        {
            // Picking a style restarts the preview, so the new look is played right away.
            OnPreviewPlay();
        }

        //播放数字样式
        void OnPreviewPlay()
        {
            //先返回全局变量中
            _playingDN = DynamicNumberUtility.GetEditDynamicNumber();
            // With nothing being edited the button does nothing and its state stays as it was.
            if (_playingDN != null && _playingDN.Count > 0) //选中时才可以播放
            {
                int b = _playingDN.Count;
                for (int i = 0; i < b; i++)
                {
                    // Removing the handlers before adding them keeps one subscription per item
                    // when play is pressed again, so a single finish cannot be counted twice.
                    _playingDN[i].onPlayOver -= OnPlayOver;
                    _playingDN[i].onStopPlay -= OnPlayOver;
                    _playingDN[i].onPlayOver += OnPlayOver;
                    _playingDN[i].onStopPlay += OnPlayOver;
                    // Stopped items start from the beginning and paused items continue; items
                    // already playing are left alone.
                    switch (_playingDN[i].AniState)
                    {
                        case AnimationState.Stop:
                            _playingDN[i].Play();
                            break;
                        case AnimationState.Play:
                            break;
                        case AnimationState.Pause:
                            _playingDN[i].Resume();
                            break;
                    }
                }
                // Hides play and shows pause while the preview runs.
                SetPreviewPlayState(false);
            }
        }

        //暂停数字样式
        void OnPreviewPause()
        {
            // Pausing leaves the handlers and the finish count in place, so a later play resumes
            // and keeps counting toward the same total.
            if (_playingDN != null && _playingDN.Count > 0)
            {
                int b = _playingDN.Count;
                for (int i = 0; i < b; i++)
                {
                    _playingDN[i].Pause();
                }
                SetPreviewPlayState(true);
            }
        }

        //在取消选中或更改选中时，停止播放效果
        private void StopPlayWhenUnselected(List<BaseInstance> items)
        {
            if (_playingDN != null)
            {
                // An empty or null selection stops every playing item and drops the list.
                if (items == null || items.Count == 0)
                {
                    //取消选中全部数字样式
                    int b = _playingDN.Count;
                    for (int i = 0; i < b; i++)
                    {
                        _playingDN[i].onPlayOver -= OnPlayOver;
                        _playingDN[i].onStopPlay -= OnPlayOver;
                        _playingDN[i].Stop();
                    }
                    _playingDN = null;
                    SetPreviewPlayState(true);//回复播放按钮状态
                }
                else
                {
                    //再次判断是否有数字样式被取消选中
                    for (int i = 0; i < _playingDN.Count;)
                    {
                        // The index moves on only when the item is kept, because RemoveAt shifts
                        // the next item into the same slot; with items A, B, C and B deselected, B
                        // is removed at index 1 and C is then checked at index 1.
                        if (items.Contains(_playingDN[i]) == false)
                        {
                            _playingDN[i].onPlayOver -= OnPlayOver;
                            _playingDN[i].onStopPlay -= OnPlayOver;
                            _playingDN[i].Stop();
                            // If the removed item had already finished it is taken out of the
                            // count as well, so the remaining items still need to reach the
                            // smaller total.
                            if (_playOverDN.Remove(_playingDN[i]))
                            {
                                _playOverNum--;
                            }
                            _playingDN.RemoveAt(i);
                        }
                        else
                        {
                            i++;
                        }
                    }
                    // Removing every item ends the preview just as a full deselect does.
                    if (_playingDN.Count == 0)
                    {
                        _playingDN = null;
                        SetPreviewPlayState(true);//回复播放按钮状态
                    }
                }
            }
        }

        //播放结束后的事件  ---  记录播放已经结束元素个数
        private void OnPlayOver(ItemDynamicNumber item)
        {
            // Each item is counted once because its handlers are removed on its first finish or
            // stop.
            item.onPlayOver -= OnPlayOver;
            item.onStopPlay -= OnPlayOver;
            _playOverNum++;
            _playOverDN.Add(item);
            // With three items playing, the third finish brings the count to 3, which reaches the
            // list size and ends the preview; a null list also ends it at once.
            if (_playingDN == null || _playOverNum >= _playingDN.Count)
            {
                if (_playingDN != null)
                {
                    for (int i = 0; i < _playingDN.Count; i++)
                    {
                        // Every item is put back to its starting text, so the preview leaves no
                        // final frame on the page.
                        _playingDN[i].ShowStartText();
                    }
                }
                _playOverNum = 0;
                _playOverDN.Clear();
                SetPreviewPlayState(true);
                _playingDN = null;
            }
        }

        /// <summary>
        /// True shows play and hides pause; false does the reverse.
        /// </summary>
        private void SetPreviewPlayState(bool canPlay)
        {
            _btnPlay.gameObject.SetActive(canPlay);
            _btnPause.gameObject.SetActive(!canPlay);
        }

        //选择数字样式
        void OnChangeStyle()
        {
            var dlg = UIManager.Instance.Open<DlgDynamicNumberEntry>();

            if (dlg != null)
            {
                DynamicNumberType type = DynamicNumberType.Unknow;
                //为了在二维码弹板中显示当前数字样式的类型，进行此项处理
                var selectedDynamicNumbers = DynamicNumberUtility.GetEditDynamicNumber();
                // The dialog gets a single type only if every edited item shares it; for example,
                // two items of type CountDown_IMAX give CountDown_IMAX, while one of
                // CountDown_IMAX and one of Growth_Normal give Unknow.
                if (selectedDynamicNumbers != null)
                {
                    int length = selectedDynamicNumbers.Count;
                    for (int i = 0; i < length; i++)//有个多选的过程
                    {
                        //第一次
                        if (i == 0)
                        {
                            type = selectedDynamicNumbers[i].ItemData.numberData.type;
                        }
                        //非第一次
                        else
                        {
                            //如果数字样式类型不相等
                            if (type != selectedDynamicNumbers[i].ItemData.numberData.type)
                            {
                                type = DynamicNumberType.Unknow;//置空
                                break;
                            }
                        }
                    }
                }

                // GetWorldCorners fills the corners bottom-left first, so the dialog is placed
                // against the button's bottom-left corner.
                Vector3[] corners = new Vector3[4];
                (_btnChangeStyle.transform as RectTransform).GetWorldCorners(corners);
                Vector2 point = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, corners[0]);
                // Moves the point to a y measured from the top of the screen; with a screen height
                // of 1080 and the corner at y 900, y becomes -180.
                point.y = point.y - Screen.height;
                dlg.SetData(point, type, OnChangeDynamicNumberStyle);
            }
        }

        //设置选择新的数字样式
        void OnChangeDynamicNumberStyle(DynamicNumberItemBaseJson data)
        {
            var json = DynamicNumberUtility.GetJson();

            //先检查数据正确性
            if (json == null || json.datas == null)
            {
                LogHelper.Log("Cna't get dynamic number config.", LogHelper.LogType.Error);
                return;
            }
            DynamicNumberItemJson itemJson = null;
            // Uses the first config entry whose type equals the chosen number type.
            for (int i = 0; i < json.datas.Count; i++)
            {
                if (json.datas[i].data.type == data.numberType)
                {
                    itemJson = json.datas[i];
                    break;
                }
            }
            if (itemJson == null)
            {
                LogHelper.Log($"Can't get dynamic number by id {data.numberType}", LogHelper.LogType.Error);
                return;
            }

            var sels = DynamicNumberUtility.GetEditDynamicNumber();
            if (sels != null)
            {
                bool hasChange = false;
                // The undo record is started before any item changes, so it can capture each
                // item's previous state.
                var undoRedo = StartRecord(sels);
                sels.ForEach((x) => {
                    // Items that already have the chosen type are left as they are; if none
                    // differ, no undo step, snapshot or refresh happens.
                    if (x.ItemData.numberData.type != itemJson.data.type)
                    {
                        hasChange = true;
                        //保留原来节点内容的层级属性
                        x.ItemData.numberData.textInfo.richInfo.depth = itemJson.data.textInfo.richInfo.depth;
                        x.ItemData.numberData.soundPath = itemJson.data.soundPath;
                        x.ChangeTo(itemJson.data.type);
                    }
                });
                if (hasChange)
                {
                    EndRecord(sels, undoRedo);
                    // A refresh is needed because a new type can move the selection into a
                    // different kind and so a different sub-bar.
                    RefreshPanel();
                }
            }
        }

        //获取当前选中数字样式的类型
        private DynamicNumberKind CalcSelectedDynamicNumberkind()
        {
            DynamicNumberKind res = DynamicNumberKind.Unkow;//选中类型
            //判断是否选中都是数字类型或某一数字类型
            var sels = DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
            // An empty selection leaves the result as Unkow.
            if (sels != null)
            {
                int count = sels.Count;
                bool hasSelected = false;//判断是否为第一次，second
                for (int i = 0; i < count; i++)
                {
                    var tmp = sels[i] as ItemDynamicNumber;
                    if (tmp != null)
                    {
                        //判断是否选中都是数字动效，且都属于某一类型/表现形式的数字动效
                        if (hasSelected)
                        {
                            // For example, two countdown items give Countdown, while a countdown
                            // plus a growth item ends the loop with Unkow.
                            if (GetKindBy(tmp.ItemData.numberData.type) != res)//判断是否为同种类型的数字动效
                            {
                                res = DynamicNumberKind.Unkow;
                                break;
                            }
                        }
                        //先选中第一个
                        else
                        {
                            hasSelected = true;
                            res = GetKindBy(tmp.ItemData.numberData.type);
                        }
                    }
                    //判断是否全选数字动效
                    else
                    {
                        // Any selected item that is not a dynamic number makes the whole selection
                        // Unkow.
                        res = DynamicNumberKind.Unkow;
                        break;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Maps each concrete number type to its kind; Unknow and any type not listed give Unkow.
        /// </summary>
        private DynamicNumberKind GetKindBy(DynamicNumberType type)
        {
            switch (type)
            {
                case DynamicNumberType.Unknow:
                    break;
                case DynamicNumberType.CountDown_IMAX:
                case DynamicNumberType.CountDown_Shock:
                case DynamicNumberType.CountDown_Clock:
                    return DynamicNumberKind.Countdown;
                case DynamicNumberType.Growth_Normal:
                case DynamicNumberType.Growth_Clock:
                    return DynamicNumberKind.Growth;
                case DynamicNumberType.Dislocation_Normal:
                    return DynamicNumberKind.Dislocation;
            }
            return DynamicNumberKind.Unkow;
        }


        /// <summary>
        /// 为菜单加载路径
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parent"></param>
        /// <param name="path"></param>
        private T BindMenuBar<T>(Transform parent, string path) where T : MenuBarBase
        {
            T res = null;
            // Returns null when the bundle object cannot be loaded, leaving the caller with no
            // bar.
            var obj = LoadABGameObject(path);
            if (obj != null)
            {
                // Passing false keeps the prefab's local layout instead of its world position
                // under the new parent.
                obj.transform.SetParent(parent, false);
                res = obj.AddComponent<T>();
            }
            return res;
        }
        #region 撤销还原
        private UndoRedoDynamicNumberModify StartRecord(List<ItemDynamicNumber> dynamicNumbers)
        {
            var res = new UndoRedoDynamicNumberModify();
            res.StartRecord(dynamicNumbers);
            return res;
        }
        private void EndRecord(List<ItemDynamicNumber> dynamicNumbers, UndoRedoDynamicNumberModify undoRedo)
        {
            if (undoRedo != null)
            {
                undoRedo.EndRecord();
                // Only a record that reports itself valid goes onto the undo stack, yet the page
                // snapshot is still taken whenever a record exists.
                if (undoRedo.IsVaild())
                {
                    UndoRedoManager.Instance.AddOperation(undoRedo);
                }
                OnSanpshot();
            }
        }
        private void OnSanpshot()
        {
            // Captures the current page of the current file after the style change.
            SnapshotHelper.SnapshotPage(FileManager.Instance.CurrentFile.CurrentPage);
        }
        #endregion
    }
}
