/*
 * Hooks handlers onto the static events of ItemDynamicNumber so that each dynamic number item gets
 * a background effect that follows its text info. On creation an EffectBackItem is built, stored
 * in the item's TempRecord under "EffectBack", styled, and the text size is copied into the item's
 * width and height. The data, start-number and size events all go through
 * RefreshDynamicNumberEffect, which either switches style or re-runs the current effect's
 * UpdateBack. Per-frame updates only sync the size and redraw. DynamicNumberFactory builds items
 * from JSON for the element factory registry.
 */
using Autofac;
using CalsaVoCommon;
using PriviZo.DataProvider.BaseData;
using PriviZo.DataProvider.DataConvert;
using PriviZo.DynamicNumber;
using Tomato.Modularity;
using UnityEngine;

namespace PriviZo.DynamicNumberPlugin
{
    [Module(ModuleName = "DynamicNumberPlugin", OnDemand = false)]
    class DynamicNumberModule : IModule
    {
        public void Initialize(object parameter)
        {
            // A static setting, so the value is shared by every item rather than set per instance.
            DynamicNumberSetting.ShockMoveDistance = 0.3f;
            // These are static events that pass the affected item to each handler, so one module
            // instance serves all items.
            ItemDynamicNumber.onCreated += OnCreatedDynamicNumber;
            ItemDynamicNumber.onSetNewItemData += OnSetNewItemData;
            ItemDynamicNumber.onShowStartNumber += OnShowStartNumber;
            ItemDynamicNumber.onRefreshSize += OnRefreshSize;
            ItemDynamicNumber.onPlayUpdate += OnPlayUpdate;
        }

        private void OnCreatedDynamicNumber(ItemDynamicNumber dn)
        {
            if (dn == null)
            {
                return;
            }
            // The stored type is a raw value cast to the enum, and each handler re-reads it so it
            // sees the latest data.
            EffectBackGround.EffectBackTypeEnum targetTypeEnum = (EffectBackGround.EffectBackTypeEnum)(dn.ItemData.numberData.textInfo.effectBackTypeEnum);
            var effectBackItem = new EffectBackGround.EffectBackItem();
            // Later handlers find the effect item through this key and return early if it is
            // absent.
            dn.TempRecord["EffectBack"] = effectBackItem;
            // textInfo is passed by ref so ChangeStyle can change it in place, which is why the
            // size is copied only after this call.
            effectBackItem.ChangeStyle(targetTypeEnum, effectBackItem, ref dn.ItemData.numberData.textInfo, dn.Root, () => { dn.Root?.GetComponent<PriviZo.DynamicNumber.DynamicNumber>()?.ShowStartText(); });
            CopySzieToDN(dn);
            dn.Root?.GetComponent<PriviZo.DynamicNumber.DynamicNumber>()?.UpdateCollider();
        }

        private void OnSetNewItemData(ItemDynamicNumber dn)
        {
            RefreshDynamicNumberEffect(dn);
        }

        private void OnShowStartNumber(ItemDynamicNumber dn)
        {
            RefreshDynamicNumberEffect(dn);
        }

        private void OnRefreshSize(ItemDynamicNumber dn)
        {
            RefreshDynamicNumberEffect(dn);
        }

        private void OnPlayUpdate(ItemDynamicNumber dn)
        {
            if (dn == null)
            {
                return;
            }
            // Returns when no effect item was recorded at creation.
            if (dn.TempRecord.ContainsKey("EffectBack") == false)
            {
                return;
            }
            var effectBackItem = dn.TempRecord["EffectBack"] as EffectBackGround.EffectBackItem;
            if (effectBackItem == null)
            {
                return;
            }
            EffectBackGround.EffectBackTypeEnum targetTypeEnum = (EffectBackGround.EffectBackTypeEnum)(dn.ItemData.numberData.textInfo.effectBackTypeEnum);
            // With no background type, or no current effect, there is nothing to redraw.
            if (targetTypeEnum == EffectBackGround.EffectBackTypeEnum.None)
            {
                return;
            }
            if (effectBackItem.CurrentEffectBack == null)
            {
                return;
            }
            // Syncs the size first so the background is laid out against the item's current size.
            dn.SyncSize();
            effectBackItem.CurrentEffectBack.UpdateBack(targetTypeEnum, effectBackItem, ref dn.ItemData.numberData.textInfo, dn.Root);
        }

        private static void RefreshDynamicNumberEffect(ItemDynamicNumber dn)
        {
            if (dn == null)
            {
                return;
            }
            if (dn.TempRecord.ContainsKey("EffectBack") == false)
            {
                return;
            }
            var effectBackItem = dn.TempRecord["EffectBack"] as EffectBackGround.EffectBackItem;
            if (effectBackItem == null)
            {
                return;
            }
            EffectBackGround.EffectBackTypeEnum targetTypeEnum = (EffectBackGround.EffectBackTypeEnum)(dn.ItemData.numberData.textInfo.effectBackTypeEnum);

            // The style differs from the requested one, so the effect is rebuilt instead of only
            // redrawn.
            if (effectBackItem.currentEffectBackTypeEnum != targetTypeEnum)
            {
                effectBackItem.ChangeStyle(targetTypeEnum, effectBackItem, ref dn.ItemData.numberData.textInfo, dn.Root, () => { dn.Root?.GetComponent<PriviZo.DynamicNumber.DynamicNumber>()?.ShowStartText(); });
                // If the width already matches the text, only the collider changes. Otherwise, for
                // example with Width 120 and textWidth 150, Width becomes 150 and the text, size
                // and background are refreshed.
                if (dn.ItemData.Width == dn.ItemData.numberData.textInfo.textWidth)
                {
                    dn.Root?.GetComponent<PriviZo.DynamicNumber.DynamicNumber>()?.UpdateCollider();
                }
                else
                {
                    CopySzieToDN(dn);
                    dn.Root?.GetComponent<PriviZo.DynamicNumber.DynamicNumber>()?.ShowStartText();
                    dn.SyncSize();
                    effectBackItem.CurrentEffectBack.UpdateBack(targetTypeEnum, effectBackItem, ref dn.ItemData.numberData.textInfo, dn.Root);
                }
            }
            else
            {
                // UpdateBack runs before and after SetData and SyncSize, so the final background
                // matches the size that the new data produced.
                if (effectBackItem.CurrentEffectBack != null)
                {
                    effectBackItem.CurrentEffectBack.UpdateBack(targetTypeEnum, effectBackItem, ref dn.ItemData.numberData.textInfo, dn.Root);

                    CopySzieToDN(dn);
                    dn.Root?.GetComponent<PriviZo.DynamicNumber.DynamicNumber>()?.SetData(dn.ItemData.numberData);

                    dn.SyncSize();
                    effectBackItem.CurrentEffectBack.UpdateBack(targetTypeEnum, effectBackItem, ref dn.ItemData.numberData.textInfo, dn.Root);
                }
            }

        }

        /// <summary>
        /// Overwrites both item dimensions with the text dimensions.
        /// </summary>
        private static void CopySzieToDN(ItemDynamicNumber dn)
        {
            dn.ItemData.Width = dn.ItemData.numberData.textInfo.textWidth;
            dn.ItemData.Height = dn.ItemData.numberData.textInfo.textHeight;
        }



    }


    /// <summary>
    /// Registered as a singleton under the key "ItemDynamicNumber".
    /// </summary>
    [RegisterAttribute(Singleton = true, As = typeof(IElementFactory), Key = "ItemDynamicNumber")]
    class DynamicNumberFactory : IElementFactory
    {
        public void Create(string buildParam, GameObject parent, System.Action<BaseInstance> callback)
        {
            // An empty string is rejected the same way as null.
            if (string.IsNullOrEmpty(buildParam))
            {
                throw new System.ArgumentNullException("buildParam");
            }

            if (parent == null)
            {
                throw new System.ArgumentNullException("parent");
            }

            // The JSON becomes item data, and the item attaches to parent and passes itself to the
            // callback when Create finishes. A null callback is allowed.
            var itemData = DataConvertUtility.ConvertJsonStringToInstance<ItemDynamicNumberData>(buildParam);
            ItemDynamicNumber dn = new ItemDynamicNumber(itemData);
            dn.Create(parent, () => callback?.Invoke(dn));
        }
    }
}
