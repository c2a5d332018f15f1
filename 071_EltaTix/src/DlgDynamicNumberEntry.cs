/*
 * Shows the top-level list of dynamic-number kinds and hands the chosen entry to a callback.
 * Unlike the group dialog, it builds its items once in OnEnter from the entry config, with no
 * group filter. SetData only places, highlights and sizes the existing list before it plays the
 * show animation. Choosing an item closes the dialog and then invokes the callback, and a click
 * outside also closes it. CreateJson is a static helper that writes both config files read through
 * DynamicNumberUtility: the entry list and the full list of styles, whose group values are what
 * the group dialog filters on.
 */
using PriviZo;
using DynamicNumber = PriviZo.DynamicNumber;
using SylaTec;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgdynamicnumber.ab")]
    class DlgDynamicNumberEntry : DlgOpenAnimaiton
    {
        RectTransform _titleRT = null;
        GameObject _itemPrefab = null;
        RectTransform _itemRootRT = null;

        Action<DynamicNumberItemBaseJson> _callback = null;

        List<DynamicNumberItem> _items = new List<DynamicNumberItem>();

        protected override void OnEnter()
        {
            base.OnEnter();

            IsAutoClose = true;

            _titleRT = _containerRT.Find("Content/Title") as RectTransform;
            // Here the title stays visible, so SetData adds its height to the container.
            _itemPrefab = _containerRT.Find("Content/Items/Prefab").gameObject;
            _itemRootRT = _containerRT.Find("Content/Items") as RectTransform;

            var json = DynamicNumberUtility.GetEntryJson();
            if (json == null || json.datas == null)
            {
                LogHelper.Log("Dynamic number config data error.", LogHelper.LogType.Error);
            }
            else
            {
                for (int i = 0; i < json.datas.Count; i++)
                {
                    // Clones are made before the template is deactivated at the end of OnEnter, so
                    // each takes the template's active state from that moment and is not hidden
                    // along with it.
                    var itemGo = UnityEngine.Object.Instantiate(_itemPrefab);
                    itemGo.transform.SetParent(_itemRootRT, false);
                    DynamicNumberItem item = itemGo.AddComponent<DynamicNumberItem>();
                    item.SetData(json.datas[i]);
                    item.onSelect.AddListener(OnSelectItem);

                    _items.Add(item);
                }
            }

            _itemPrefab.SetActive(false);
        }

        public void SetData(Vector2 anchorPosition, DynamicNumber.DynamicNumberType numberType, Action<DynamicNumberItemBaseJson> callback)
        {
            // A call made while the dialog is closing is ignored, as in the group dialog.
            if (IsPlayingHideAnimation())
                return;

            _callback = callback;

            anchorPosition.x = Mathf.RoundToInt(anchorPosition.x);
            anchorPosition.y = Mathf.RoundToInt(anchorPosition.y);
            _containerRT.anchoredPosition = anchorPosition;
            // Only the items whose type equals numberType are highlighted; the rest are cleared.
            _items.ForEach(x => x.Highlight(x.numberType == numberType));

            LayoutRebuilder.ForceRebuildLayoutImmediate(_itemRootRT);
            var rectSize = _itemRootRT.rect.size;
            _containerRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rectSize.x + 2f);
            // The height includes the title, e.g. a 300×80 list under a title 30 high gives a
            // 302×112 container.
            _containerRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rectSize.y + 2f + _titleRT.rect.height);

            PlayShowAnimation();
        }

        static void CreateJson()
        {
            // The entry config lists three kinds, one for each group, and each holds only an icon
            // path, name, tip and type.
            var entryJson = new DynamicNumberEntryJson();
            entryJson.datas = new List<DynamicNumberItemBaseJson>();
            entryJson.datas.Add(new DynamicNumberItemBaseJson() { iconPath = @"ThirdPlugins/DynamicNumber/Countdown_IMAK.gif", name = "倒计时", tip = "数字以单位时间1S进行倒计时变化", numberType = DynamicNumber.DynamicNumberType.CountDown_IMAX});
            entryJson.datas.Add(new DynamicNumberItemBaseJson() { iconPath = @"ThirdPlugins/DynamicNumber/Growth_Normal.gif", name = "自然增减", tip = "数字在一定时间内递增/递减到目标数字", numberType = DynamicNumber.DynamicNumberType.Growth_Normal });
            entryJson.datas.Add(new DynamicNumberItemBaseJson() { iconPath = @"ThirdPlugins/DynamicNumber/Dislocation_Normal.gif", name = "错位滚动", tip = "数字位交错滚动变化到目标数字", numberType = DynamicNumber.DynamicNumberType.Dislocation_Normal});

            // JsonUtility writes the public fields of these [Serializable] classes. The file goes
            // under streaming assets, and any existing file is overwritten.
            string jsonStr = JsonUtility.ToJson(entryJson);
            string path = Path.Combine(Application.streamingAssetsPath, @"ThirdPlugins/DynamicNumber/DynamicNumberEntry.json");
            File.WriteAllText(path, jsonStr);

            // info1 is the deep text setup (depth 8) used by most styles. info2 below matches it
            // in size and padding but has depth 0.1 and is used only by the two clock styles.
            PriviZo.FlyingText3D.TextInfo info1 = PriviZo.FlyingText3D.TextInfo.DefaultTextInfo();
            info1.textWidth = 0;
            info1.textHeight = 0;
            info1.size = 60;
            info1.depth = 8;
            info1.padding.Horizontal = 22f;
            info1.padding.Vertical = 22f;
            // defaultPadding takes the padding just set, 22 on each axis.
            info1.defaultPadding = info1.padding;
            PriviZo.FlyingText3D.TextInfo info2 = PriviZo.FlyingText3D.TextInfo.DefaultTextInfo();
            info2.textWidth = 0;
            info2.textHeight = 0;
            info2.size = 60;
            info2.padding.Horizontal = 22f;
            info2.padding.Vertical = 22f;
            info2.defaultPadding = info2.padding;
            info2.depth = 0.1f;
            // The full config holds six styles, and all of them start with AutoPlay and end with
            // StopEnd. Three are in group CountDown and run from 10 to 1, two are in Growth and
            // run from 1 to 100 with time 1, and one is in Dislocation and runs from 0 to 999 with
            // time 2.
            var json = new DynamicNumberJson();
            json.datas = new List<DynamicNumberItemJson>();
            json.datas.Add(new DynamicNumberItemJson() { iconPath = @"ThirdPlugins/DynamicNumber/Countdown_IMAK.gif", startPlayType = DynamicNumber.DynamicNumberPlayType.AutoPlay, endPlayDo = DynamicNumber.DynamicNumberPlayOver.StopEnd,
                                                        name = "IMAX倒计时", tip = "IMAX倒计时", group = "CountDown", numberType = DynamicNumber.DynamicNumberType.CountDown_IMAX, 
                                                         data = new DynamicNumber.DynamicNumberData()
                                                         {type = DynamicNumber.DynamicNumberType.CountDown_IMAX, startValue = "10", endValue = "1", isSound = false, soundPath = @"ThirdPlugins/DynamicNumber/Sound/Countdown.wav", textInfo = info1 } });
            json.datas.Add(new DynamicNumberItemJson() { iconPath = @"ThirdPlugins/DynamicNumber/Countdown_Shock.gif", startPlayType = DynamicNumber.DynamicNumberPlayType.AutoPlay, endPlayDo = DynamicNumber.DynamicNumberPlayOver.StopEnd,
                                                        name = "震撼倒计时", tip = "震撼倒计时", group = "CountDown", numberType = DynamicNumber.DynamicNumberType.CountDown_Shock, data = new DynamicNumber.DynamicNumberData(){ type = DynamicNumber.DynamicNumberType.CountDown_Shock, startValue = "10", endValue = "1", isSound = false, soundPath = @"ThirdPlugins/DynamicNumber/Sound/Countdown.wav", textInfo = info1 } });
            json.datas.Add(new DynamicNumberItemJson() { iconPath = @"ThirdPlugins/DynamicNumber/Countdown_Clock.gif", startPlayType = DynamicNumber.DynamicNumberPlayType.AutoPlay, endPlayDo = DynamicNumber.DynamicNumberPlayOver.StopEnd,
                                                        name = "时钟翻页", tip = "时钟翻页", group = "CountDown", numberType = DynamicNumber.DynamicNumberType.CountDown_Clock ,data = new DynamicNumber.DynamicNumberData(){ type = DynamicNumber.DynamicNumberType.CountDown_Clock, startValue = "10", endValue = "1", isSound = false, soundPath = @"ThirdPlugins/DynamicNumber/Sound/Countdown.wav", textInfo = info2 }  });
            json.datas.Add(new DynamicNumberItemJson() { iconPath = @"ThirdPlugins/DynamicNumber/Growth_Normal.gif", startPlayType = DynamicNumber.DynamicNumberPlayType.AutoPlay, endPlayDo = DynamicNumber.DynamicNumberPlayOver.StopEnd,
                                                        name = "滚动", tip = "滚动", group = "Growth", numberType = DynamicNumber.DynamicNumberType.Growth_Normal, data = new DynamicNumber.DynamicNumberData(){ type = DynamicNumber.DynamicNumberType.Growth_Normal, startValue = "1", endValue = "100", time = 1, textInfo = info1 } });
            json.datas.Add(new DynamicNumberItemJson() { iconPath = @"ThirdPlugins/DynamicNumber/Growth_Clock.gif", startPlayType = DynamicNumber.DynamicNumberPlayType.AutoPlay, endPlayDo = DynamicNumber.DynamicNumberPlayOver.StopEnd,
                                                        name = "翻页", tip = "翻页", group = "Growth", numberType = DynamicNumber.DynamicNumberType.Growth_Clock, data = new DynamicNumber.DynamicNumberData(){ type = DynamicNumber.DynamicNumberType.Growth_Clock, startValue = "1", endValue = "100", time = 1, textInfo = info2 } });
            // These group strings must match the groupId passed to DlgDynamicNumber.SetData for
            // the entries to appear in that dialog.
            json.datas.Add(new DynamicNumberItemJson() { iconPath = @"ThirdPlugins/DynamicNumber/Dislocation_Normal.gif", startPlayType = DynamicNumber.DynamicNumberPlayType.AutoPlay, endPlayDo = DynamicNumber.DynamicNumberPlayOver.StopEnd,
                                                        name = "无边框", tip = "无边框", group = "Dislocation", numberType = DynamicNumber.DynamicNumberType.Dislocation_Normal, data = new DynamicNumber.DynamicNumberData(){ type = DynamicNumber.DynamicNumberType.Dislocation_Normal, startValue = "0", endValue = "999", time = 2f, textInfo = info1 } });

            // JsonUtility writes each entry's textInfo in full, so the shared info objects become
            // separate copies in the file.
            jsonStr = JsonUtility.ToJson(json);
            path = Path.Combine(Application.streamingAssetsPath, @"ThirdPlugins/DynamicNumber/DynamicNumber.json");
            File.WriteAllText(path, jsonStr);
        }

        void OnSelectItem(DynamicNumberItemBaseJson data)
        {
            // The close request is made before the callback runs, so the callback always runs
            // after it.
            UIManager.Instance.Close(this);

            _callback?.Invoke(data);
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
                // The outside-click rule matches the group dialog: only a click inside this
                // dialog's hierarchy keeps it open.
                bHideSelf = !eventinfo.objTarget.transform.IsChildOf(transform);
            }
            if (bHideSelf)
            {
                UIManager.Instance.Close(this);
            }
        }
    }
}
