/*
 * Scene item that owns a root GameObject carrying one DynamicNumber component, picked from the
 * data's number type. It forwards Play/Pause/Resume/Stop/ShowStartText to that component and
 * relays its events: static callbacks shared by every item, plus per-item onPlayOver/onStopPlay.
 * SyncSize copies the root BoxCollider's width and height back into the item data. Changing to a
 * different type destroys the component at once and creates a new one.
 */
using System;
using System.Collections.Generic;
using PriviZo.DataProvider.BaseData;
using PriviZo.DataProvider.DataConvert;
using UnityEngine;

namespace PriviZo.DynamicNumber
{
    public class ItemDynamicNumber : BaseInstance
    {
        /// <summary>
        /// Static hooks shared by all items; each receives the item that raised it.
        /// </summary>
        public static Action<ItemDynamicNumber> onCreated = null;
        public static Action<ItemDynamicNumber> onSetNewItemData = null;
        public static Action<ItemDynamicNumber> onShowStartNumber = null;
        public static Action<ItemDynamicNumber> onRefreshSize = null;
        public static Action<ItemDynamicNumber> onPlayUpdate = null;
        /// <summary>
        /// Both constructors point this field and the base Data at the same object.
        /// </summary>
        [Regardless] private ItemDynamicNumberData numberItemData = null;
        [Regardless] public ItemDynamicNumberData ItemData => numberItemData;
        /// <summary>
        /// Falls back to Stop when the root has no DynamicNumber component.
        /// </summary>
        [Regardless]
        public AnimationState AniState
        {
            get
            {
                DynamicNumber dn = Root.GetComponent<DynamicNumber>();
                if (dn != null)
                {
                    return dn.aniState;
                }
                return AnimationState.Stop;
            }
        }

        [Regardless] public Action<ItemDynamicNumber> onPlayOver = null;
        [Regardless] public Action<ItemDynamicNumber> onStopPlay = null;
        [Regardless] public Dictionary<string, object> TempRecord = new Dictionary<string, object>();

        public ItemDynamicNumber()
        {
            numberItemData = new ItemDynamicNumberData();
            Data = numberItemData;
        }
        
        public ItemDynamicNumber(ItemDynamicNumberData data)
        {
            numberItemData = data;
            Data = numberItemData;
        }
        
        /// <summary>
        /// With null data it logs and returns without creating Root or invoking callback. The
        /// stored position, rotation and scale are applied only when a parent is given. The
        /// component is created before SyncSize so its collider exists when the size is read.
        /// </summary>
        public override void Create(GameObject parent, Action callback)
        {
            base.Create(parent, callback);
            if (numberItemData == null)
            {
                Debug.LogError("ItemDynamicNumberData is null.");
                return;
            }
            Root = new GameObject("DynamicNumber");
            if (parent != null)
            {
                Transform r = Root.transform;
                r.SetParent(parent.transform, false);
                r.localPosition = Data.LocalPosition;
                r.localRotation = Quaternion.Euler(Data.LocalRotation);
                r.localScale = Data.LocalScale;
            }
            
            CreateDynamicNumber();
            SyncSize();
            onCreated?.Invoke(this);
            callback?.Invoke();
        }

        /// <summary>
        /// An unmapped type logs an error and leaves the root without a number component. Listeners
        /// are attached before SetData, so events raised during setup already reach this item.
        /// </summary>
        private void CreateDynamicNumber()
        {
            Type type = null;
            switch (numberItemData.numberData.type)
            {
                case DynamicNumberType.CountDown_IMAX:
                    type = typeof(IMAXDynamicNumber);
                    break;
                case DynamicNumberType.CountDown_Shock:
                    type = typeof(ShockDynamicNumber);
                    break;
                case DynamicNumberType.CountDown_Clock:
                    type = typeof(ClockDynamicNumber);
                    break;
                case DynamicNumberType.Growth_Normal:
                    type = typeof(NormalDynamicNumber);
                    break;
                case DynamicNumberType.Growth_Clock:
                    type = typeof(GrowthClockDynamicNumber);
                    break;
                case DynamicNumberType.Dislocation_Normal:
                    type = typeof(DislocationDynamicNumber);
                    break;
            }

            if (type == null)
            {
                Debug.LogError("Can't create dynamic number. Type is " + numberItemData.numberData.type);
                return;
            }
            
            DynamicNumber newDynamicNumber = Root.AddComponent(type) as DynamicNumber;
            newDynamicNumber.onPlayOver.AddListener(OnPlayOver);
            newDynamicNumber.onPlayStop.AddListener(OnStopPlay);
            newDynamicNumber.onPlayUpdate.AddListener(OnPlayUpdate);
            newDynamicNumber.SetData(numberItemData.numberData);
            newDynamicNumber.ShowStartText();
        }

        /// <summary>
        /// The type comparison uses the current data before copying. Same type: stop if running,
        /// then re-feed the data. Different type: stop, remove the text children and the component,
        /// then rebuild.
        /// </summary>
        public void SetItemData(ItemDynamicNumberData data)
        {
            if (data == null) return;
            if (numberItemData.numberData.type == data.numberData.type)
            {
                Tools.CopyField(data, numberItemData);
                DynamicNumber dn = Root.GetComponent<DynamicNumber>();
                if (dn != null)
                {
                    if (dn.aniState != AnimationState.Stop)
                    {
                        dn.Stop();
                    }
                    dn.SetData(data.numberData);
                }
            }
            else
            {
                Tools.CopyField(data, numberItemData);
                DynamicNumber dn = Root.GetComponent<DynamicNumber>();
                if (dn != null)
                {
                    if (dn.aniState != AnimationState.Stop)
                    {
                        dn.Stop();
                    }
                    dn.DestroyDNChild();
                    // DestroyImmediate removes the old component now. Otherwise
                    // GetComponent<DynamicNumber> could still return it instead of the new one in
                    // the same frame.
                    UnityEngine.Object.DestroyImmediate(dn);
                }
               
                CreateDynamicNumber();
            }
           
            SyncSize();
            onSetNewItemData?.Invoke(this);
        }

        /// <summary>
        /// Only raises the static event; the size itself is not recomputed here.
        /// </summary>
        public void RefreshSize()
        {
            onRefreshSize?.Invoke(this);
        }

        /// <summary>
        /// These forwarders do nothing when the root or its number component is missing.
        /// </summary>
        public void Play()
        {
            Root?.GetComponent<DynamicNumber>()?.Play();
        }

        public void Pause()
        {
            Root?.GetComponent<DynamicNumber>()?.Pause();
        }

        public void Resume()
        {
            Root?.GetComponent<DynamicNumber>()?.Resume();
        }

        public void Stop()
        {
            Root?.GetComponent<DynamicNumber>()?.Stop();
        }

        public void ShowStartText()
        {
            Root?.GetComponent<DynamicNumber>()?.ShowStartText();
            SyncSize();
            onShowStartNumber?.Invoke(this);
        }

        /// <summary>
        /// Same type returns early. Unlike SetItemData, this path does not call SyncSize or raise
        /// onSetNewItemData.
        /// </summary>
        public void ChangeTo(DynamicNumberType type)
        {
            if (ItemData.numberData.type == type) return;
            ItemData.numberData.type = type;
            DynamicNumber dn = Root.GetComponent<DynamicNumber>();
            if (dn != null)
            {
                if (dn.aniState != AnimationState.Stop)
                {
                    dn.Stop();
                }
                dn.DestroyDNChild();
                UnityEngine.Object.DestroyImmediate(dn);
            }
            CreateDynamicNumber();
        }

        /// <summary>
        /// Unloads unused assets before notifying, after the text objects have been churned by the
        /// animation.
        /// </summary>
        private void OnPlayOver(DynamicNumberData data)
        {
            Resources.UnloadUnusedAssets();
            onPlayOver?.Invoke(this);
        }

        private void OnStopPlay(DynamicNumberData data)
        {
            Resources.UnloadUnusedAssets();
            onStopPlay?.Invoke(this);
        }

        private void OnPlayUpdate(DynamicNumberData data)
        {
            onPlayUpdate?.Invoke(this);
        }

        /// <summary>
        /// Writes the collider's x and y into both the item's Width/Height and the text info's
        /// size. Without a collider nothing changes.
        /// </summary>
        public void SyncSize()
        {
            BoxCollider c = Root?.GetComponent<BoxCollider>();
            if (c != null)
            {
                ItemData.numberData.textInfo.textWidth = ItemData.Width = c.size.x;
                ItemData.numberData.textInfo.textHeight = ItemData.Height = c.size.y;
            }
        }
    }
}
