/*
 * Shared helpers for dynamic numbers. The group id constants are names for the countdown, growth
 * and dislocation groups. Both JSON configurations are read from StreamingAssets on first request
 * and cached in static fields. ConvertToItemText builds an ItemText from a dynamic number item's
 * data, and GetEditDynamicNumber filters the current selection down to dynamic number items.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autofac;
using PriviZo.DynamicNumber;
using PriviZo.FlyingText3D.ItemText;
using ND3DPPTCommon;
using GalroRo;
using SylaTec;

namespace EltaTix
{
    class DynamicNumberUtility
    {
        public const string CountDownGrouId = "CountDown";
        public const string GrowthGrouId = "Growth";
        public const string DislocationGrouId = "Dislocation";

        private static DynamicNumberEntryJson _entryJson = null;
        private static DynamicNumberJson _json = null;

        public static DynamicNumberEntryJson GetEntryJson()
        {
            if (_entryJson == null)
            {
                try
                {
                    // Read synchronously with File.ReadAllText, so this relies on StreamingAssets
                    // being a plain folder on the running platform.
                    var path = Path.Combine(UnityEngine.Application.streamingAssetsPath, "ThirdPlugins/DynamicNumber/DynamicNumberEntry.json");
                    var jsonStr = File.ReadAllText(path);
                    _entryJson = UnityEngine.JsonUtility.FromJson<DynamicNumberEntryJson>(jsonStr);
                }
                catch (Exception e)
                {
                    // On failure the error is logged, the cache stays null and null is returned,
                    // so the next call tries to load the file again.
                    LogHelper.LogError(e, string.Empty);
                }
            }
            return _entryJson;
        }

        public static DynamicNumberJson GetJson()
        {
            if (_json == null)
            {
                try
                {
                    var path = Path.Combine(UnityEngine.Application.streamingAssetsPath, "ThirdPlugins/DynamicNumber/DynamicNumber.json");
                    var jsonStr = File.ReadAllText(path);
                    _json = UnityEngine.JsonUtility.FromJson<DynamicNumberJson>(jsonStr);
                }
                catch (Exception e)
                {
                    LogHelper.LogError(e, string.Empty);
                }
            }
            return _json;
        }

        public static ItemText ConvertToItemText(ItemDynamicNumber itemDN)
        {
            if (itemDN == null)
            {
                return null;
            }
            ItemText it = new ItemText();
            it.SetTextInfo(itemDN.ItemData.numberData.textInfo);
            // If there is no "EffectBack" record, TryGetValue leaves effectBackItem at its default
            // value.
            itemDN.TempRecord.TryGetValue("EffectBack", out it.effectBackItem);
            it.Width = itemDN.ItemData.Width;
            it.Height = itemDN.ItemData.Height;
            // Text and paragraph info come from the first TextObjectInfo under the root. Without
            // one, these fields of the ItemText stay unset.
            var textObj = itemDN.Root.GetComponentInChildren<PriviZo.FlyingText3D.TextObjectInfo>();
            if (textObj != null)
            {
                it.Text = textObj.text;
                it.ParagraphInfo = textObj.paragraphInfo;
            }
            return it;
        }

        public static List<ItemDynamicNumber> GetEditDynamicNumber()
        {
            // Stays null rather than empty when no selected item is an ItemDynamicNumber or
            // nothing is selected.
            List<ItemDynamicNumber> itemDNList = null;
            var items = DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
            if (items != null)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    var item = items[i] as ItemDynamicNumber;
                    if (item != null)
                    {
                        if (itemDNList == null)
                        {
                            itemDNList = new List<ItemDynamicNumber>();
                        }
                        itemDNList.Add(item);
                    }
                }
            }
            return itemDNList;
        }
    }
}
